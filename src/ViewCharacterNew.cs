/*
 * Upgrade panel for the hero selected in HeroAgent. initData reads that hero from DataHero and
 * fills in the name, descriptions, level and current and next stats. ClickUpgrade spends coins,
 * raises the level and redraws through the same method. Close returns to the ready view unless
 * Open was told the panel sits over another view.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

//英雄升级：当前英雄的名字、天赋、技能、等级和属性，金币升级，25级满级
public class ViewCharacterNew
{
    static GameObject panel;
    static RectTransform content;
    static RectTransform btn_close;
    static Button btn_upgrade;
    static bool overOther;
    static float time = 0.3f;

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewCharacterNew");
        content = panel.transform.Find("content").GetComponent<RectTransform>();
        btn_close = panel.transform.Find("btn_close").GetComponent<RectTransform>();
        btn_close.GetComponent<Button>().onClick.AddListener(Close);
        btn_upgrade = content.Find("btn_upgrade").GetComponent<Button>();
        btn_upgrade.onClick.AddListener(ClickUpgrade);
    }

    /// <summary>
    /// overOtherView为true时关闭只隐藏自己，否则回到准备界面
    /// </summary>
    public static void Open(bool overOtherView)
    {
        if (panel == null) Init();
        overOther = overOtherView;
        panel.SetActive(true);
        content.anchoredPosition = new Vector2(0, 1280);
        content.DOAnchorPosY(0, time);
        btn_close.anchoredPosition = new Vector2(0, -70);
        btn_close.DOAnchorPosY(90, time);
        initData();
    }

    static void initData()
    {
        HeroInfo h = DataHero.GetHero(HeroAgent.ID);
        // Level 25 is the cap. At the cap every next value is hidden, the cost shows the max label
        // and the upgrade button is disabled.
        bool max = h.level >= 25;
        SetText("name", h.name);
        SetText("talent", h.talentDes);
        SetText("skill", h.skillDes);
        SetText("level", "Lv." + h.level);
        SetRow("hp", h.baseHP, h.baseHPNext, max);
        SetRow("atk", h.baseATK, h.baseATKNext, max);
        SetRow("score", h.baseScoreRate, h.baseScoreRateNext, max);
        SetText("btn_upgrade/cost", max ? "满级" : "" + h.levCast);
        btn_upgrade.interactable = !max;
    }

    static void SetText(string path, string str)
    {
        content.Find(path).GetComponent<Text>().text = str;
    }

    // 满级时不显示下一级
    static void SetRow(string row, int value, int next, bool max)
    {
        SetText(row + "/value", "" + value);
        content.Find(row + "/next").gameObject.SetActive(!max);
        SetText(row + "/next", "" + next);
    }

    static void ClickUpgrade()
    {
        HeroInfo h = DataHero.GetHero(HeroAgent.ID);
        // The level is read again here rather than relying on the button state, so a hero at level
        // 25 is never charged.
        if (h.level >= 25) return;
        // Nothing is spent unless the cost is covered. Coins are deducted before the level rises.
        if (!Player.CoinEnough(h.levCast)) return;
        Player.ModifyCoin(-h.levCast);
        DataHero.Upgrade(HeroAgent.ID);
        ViewWidget.ShowSuccessTip(0, 100);
        initData();
    }

    static void Close()
    {
        content.DOAnchorPosY(1280, time);
        btn_close.DOAnchorPosY(-70, time).OnComplete(() =>
        {
            panel.SetActive(false);
            // overOther is read when the panel closes, so the latest Open call decides where
            // closing leads.
            if (!overOther) ViewReady.Open(ViewReady.curType);
        });
    }
}
