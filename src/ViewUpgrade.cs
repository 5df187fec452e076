/*
 * Shows the upgrade panel for the hero HeroAgent.ID. Open builds the panel once and slides it in,
 * and initData reads that hero's HeroInfo to fill the hp, atk and score rows. The full-level
 * purchase button shows only while a stat is below level 10. A row button calls Upgrade, which
 * spends that row's coin cost and raises the stat through DataHero; the purchase button goes
 * through DataShop.Buy, whose success callback is FullSuccess. Both paths redraw by calling
 * initData again, and Close slides out and reopens ViewReady with its current type.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

//英雄强化：生命、攻击、积分三项加成，金币逐级升级或一键购买满级
public class ViewUpgrade
{
    static GameObject panel;
    static RectTransform content;
    static RectTransform btn_close;
    static GameObject btn_full;
    static float time = 0.3f;
    /// <summary>
    /// Product id looked up in DataShop both for the price label and for the Buy call.
    /// </summary>
    static string fullPid = "DDXZ.And.V1.FullADV1";

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewUpgrade");
        content = panel.transform.Find("content").GetComponent<RectTransform>();
        btn_close = panel.transform.Find("btn_close").GetComponent<RectTransform>();
        btn_close.GetComponent<Button>().onClick.AddListener(Close);
        content.Find("hp/btn_upgrade").GetComponent<Button>().onClick.AddListener(() => Upgrade(0));
        content.Find("atk/btn_upgrade").GetComponent<Button>().onClick.AddListener(() => Upgrade(1));
        content.Find("score/btn_upgrade").GetComponent<Button>().onClick.AddListener(() => Upgrade(2));
        btn_full = content.Find("btn_full").gameObject;
        // The lambda reads HeroAgent.ID when clicked, not when Init ran, so it buys for whichever
        // hero is current at that moment.
        btn_full.GetComponent<Button>().onClick.AddListener(() => DataShop.Buy(fullPid, HeroAgent.ID, FullSuccess));
        // The price is written only here, so later opens keep the first value read.
        btn_full.transform.Find("price").GetComponent<Text>().text = "¥" + DataShop.GetShopItem(fullPid).price;
    }

    public static void Open()
    {
        if (panel == null) Init();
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
        SetRow("hp", h.hpLevel, h.plusHP, h.plusHPNext, h.plusHPCast);
        SetRow("atk", h.atkLevel, h.plusATK, h.plusATKNext, h.plusATKCast);
        SetRow("score", h.scoreLevel, h.plusScoreRate, h.plusScoreRateNext, h.plusScoreRateCast);
        // 三项都满级后不再出售
        btn_full.SetActive(h.hpLevel < 10 || h.atkLevel < 10 || h.scoreLevel < 10);
    }

    // 加成最高10级，满级时不显示下一级
    static void SetRow(string row, int level, int value, int next, int cast)
    {
        Transform t = content.Find(row);
        t.Find("level").GetComponent<Text>().text = level + "/10";
        // The fill is the level's share of the cap: level 4 gives 0.4, level 10 a full bar.
        t.Find("progress").GetComponent<Image>().fillAmount = level / 10f;
        t.Find("value").GetComponent<Text>().text = "+" + value;
        t.Find("next").gameObject.SetActive(level < 10);
        // The next text is written even when the row is at level 10 and it is hidden.
        t.Find("next").GetComponent<Text>().text = "+" + next;
        t.Find("btn_upgrade/cost").GetComponent<Text>().text = level < 10 ? "" + cast : "满级";
        t.Find("btn_upgrade").GetComponent<Button>().interactable = level < 10;
    }

    // 0生命 1攻击 2积分
    static void Upgrade(int type)
    {
        HeroInfo h = DataHero.GetHero(HeroAgent.ID);
        // Any type other than 0 or 1 is treated as the score row.
        int cast = type == 0 ? h.plusHPCast : type == 1 ? h.plusATKCast : h.plusScoreRateCast;
        // 消耗为0即已满级
        if (cast == 0) return;
        // With too few coins it returns without a tip or any change.
        if (!Player.CoinEnough(cast)) return;
        // Coins are taken before the stat is raised: with 500 coins and a cost of 200, 300 remain
        // and the level goes up by one.
        Player.ModifyCoin(-cast);
        if (type == 0) DataHero.UpgradePlusHP(HeroAgent.ID);
        else if (type == 1) DataHero.UpgradePlueAtk(HeroAgent.ID);
        else DataHero.UpgradePlueScore(HeroAgent.ID);
        // Tip type 0 is the upgrade text, shown at height 100.
        ViewWidget.ShowSuccessTip(0, 100);
        initData();
    }

    // 商店已发放满级
    static void FullSuccess()
    {
        ViewWidget.ShowSuccessTip(0, 100);
        initData();
    }

    static void Close()
    {
        content.DOAnchorPosY(1280, time);
        btn_close.DOAnchorPosY(-70, time).OnComplete(() =>
        {
            panel.SetActive(false);
            ViewReady.Open(ViewReady.curType);
        });
    }
}
