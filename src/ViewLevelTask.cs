/*
 * Shows the current level's three task rewards and two goal targets as a modal that freezes the
 * game by setting the time scale to zero. Close restores normal time, while SimpleClose only hides
 * the panel.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

//关卡任务,在关卡内弹出，用于关卡外游戏暂停
public class ViewLevelTask
{
    static GameObject panel;
    static Transform content;
    static GameObject[] task = new GameObject[3];
    static Text title;
    static RectTransform continueLabel;
    static GameObject btn_buy;
    static GameObject price;

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewLevelTask");
        content = panel.transform.Find("content");
        title = content.Find("title/label").GetComponent<Text>();
        Button bt_close = panel.transform.Find("bg").GetComponent<Button>();
        bt_close.onClick.AddListener(Close);
        for (int i = 0; i < 3; i++)
        {
            task[i] = content.Find("panel/task_" + i).gameObject;
        }

        continueLabel = content.Find("continue").GetComponent<RectTransform>();
        btn_buy = content.Find("buy").gameObject;
        btn_buy.GetComponent<Button>().onClick.AddListener(BuyPack);
        price = content.Find("price").gameObject;
    }

    static void BuyPack()
    {
        // A successful purchase closes the panel like a tap, so the run goes on.
        DataShop.Buy("DDXZ.And.V1.GiftPack3", 0, Close);
    }

    public static void Open(bool isInGame = true)
    {
        if (panel == null) Init();

        panel.SetActive(true);
        content.localPosition = new Vector3(0, 900, 0);
        // SetUpdate(true) runs the slide on unscaled time; otherwise it would freeze once the time
        // scale is set to 0 below.
        content.DOLocalMoveY(0, 0.3f).SetUpdate(true);

        Level level = DataLevel.GetLevel(GameAttribute.CurLevelID);
        title.text = "第" + level.fileID + "关关卡任务";
        // Only tasks 1 and 2 get a goal text, fed from goal[0] and goal[1], while all three tasks
        // get rewards.
        task[1].transform.Find("goal").GetComponent<Text>().text = "获得" + level.goal[0] + "积分";
        task[2].transform.Find("goal").GetComponent<Text>().text = "消灭怪物" + level.goal[1] + "个";

        task[0].transform.Find("reward").GetComponent<Text>().text = "x" + level.reward[0];
        task[1].transform.Find("reward").GetComponent<Text>().text = "x" + level.reward[1];
        task[2].transform.Find("reward").GetComponent<Text>().text = "x" + level.reward[2];

        Time.timeScale = 0;

        // Outside a game the buy offer is always hidden. In a game it shows only under the isBlack
        // flag, which also pushes the continue hint down to -590 and fades it to 30 percent alpha.
        if (!isInGame)
        {
            continueLabel.anchoredPosition = new Vector2(0, -220);
            continueLabel.GetComponent<Text>().color = Color.white;
            btn_buy.SetActive(false);
            price.SetActive(false);
        }
        else if (NetTimeUtil.isBlack)
        {
            continueLabel.anchoredPosition = new Vector2(0, -590);
            continueLabel.GetComponent<Text>().color = new Color(1f, 1f, 1f, 0.3f);

            btn_buy.SetActive(true);
            // Earlier tweens are killed first, so repeated opens don't stack endless pulses.
            // Unscaled time keeps the pulse moving while the game is paused.
            btn_buy.transform.DOKill();
            btn_buy.transform.DOPunchScale(new Vector3(0.1f, 0.1f, 0), 0.35f, 2).SetLoops(-1).SetUpdate(true);
            price.SetActive(true);
        }
        else
        {
            continueLabel.anchoredPosition = new Vector2(0, -220);
            continueLabel.GetComponent<Text>().color = Color.white;

            btn_buy.SetActive(false);
            price.SetActive(false);
        }
    }

    public static void SimpleClose()
    {
        // This leaves the time scale unchanged, so a caller that uses it after Open must restore
        // the time scale itself.
        panel.SetActive(false);
    }

    public static void Close()
    {
        Time.timeScale = 1;
        panel.SetActive(false);
    }
}
