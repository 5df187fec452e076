/*
 * Shows the daily sign-in reward panel. Open builds the panel once through Init, slides the
 * content down from y 1280 and the close button up, then initData fills one row per entry of
 * DataSign.SignProps. It also enables the sign button only when DataSign.CheckSignAvaible allows.
 * ClickSign signs, redraws and shows the day's prop through ViewAward. Close slides both parts
 * back, and only when the button tween ends does it open ViewHome and hide the panel.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

//七日签到：一周的奖励，已领的打勾，今天未签时可以签到
public class ViewSign
{
    static GameObject panel;
    static RectTransform content;
    static RectTransform btn_close;
    static GameObject day;
    static Button btn_sign;
    static float time = 0.3f;

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewSign");
        content = panel.transform.Find("content").GetComponent<RectTransform>();
        btn_close = panel.transform.Find("btn_close").GetComponent<RectTransform>();
        btn_close.GetComponent<Button>().onClick.AddListener(Close);
        day = content.Find("days/day").gameObject;
        btn_sign = content.Find("btn_sign").GetComponent<Button>();
        btn_sign.onClick.AddListener(ClickSign);
    }

    public static void Open()
    {
        // Init adds click listeners, so the null test keeps it to one run; a second Init would
        // stack duplicate handlers on both buttons.
        if (panel == null) Init();
        panel.SetActive(true);
        content.anchoredPosition = new Vector2(0, 1280);
        content.DOAnchorPosY(0, time);
        btn_close.anchoredPosition = new Vector2(140, -70);
        btn_close.DOAnchorPosY(90, time);
        initData();
    }

    static void initData()
    {
        Transform parent = day.transform.parent;
        for (int i = 0; i < DataSign.SignProps.Count; i++)
        {
            Prop p = DataSign.SignProps[i];
            // Rows are reused by child index, and the day template is cloned only when the parent
            // has fewer children than props. With one child and 7 props, the first open makes 6
            // clones and later opens make none; children past the prop count are left untouched.
            Transform t = i < parent.childCount ? parent.GetChild(i) : Object.Instantiate(day, parent).transform;
            t.name = "day_" + (i + 1);
            t.Find("day").GetComponent<Text>().text = "第" + (i + 1) + "天";
            t.Find("icon").GetComponent<Image>().sprite = GameRes.GetIcon(p.id);
            t.Find("num").GetComponent<Text>().text = "x" + p.num;
            // The tick shows for every index below SignDays: with SignDays 3, days 1 to 3 (i 0 to
            // 2) are ticked.
            t.Find("got").gameObject.SetActive(i < DataSign.SignDays);
        }
        bool avaible = DataSign.CheckSignAvaible();
        btn_sign.interactable = avaible;
        btn_sign.transform.Find("label").GetComponent<Text>().text = avaible ? "签到" : "已签到";
    }

    static void ClickSign()
    {
        // 签到前的天数就是今天奖励的序号
        int index = DataSign.SignDays;
        // Nothing is redrawn or awarded when Sign returns false.
        if (DataSign.Sign())
        {
            initData();
            // The index was read before Sign, because after a successful Sign, SignDays points one
            // past today's reward.
            ViewAward.Open(DataSign.SignProps[index], null);
        }
    }

    static void Close()
    {
        content.DOAnchorPosY(1280, time);
        // Both tweens share the same duration, so the button tween's completion marks the end of
        // the whole slide-out.
        btn_close.DOAnchorPosY(-70, time).OnComplete(() =>
        {
            ViewHome.Open();
            panel.SetActive(false);
        });
    }
}
