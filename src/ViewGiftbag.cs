/*
 * Gift pack panel with two parts in one prefab: a list of packs and a single-pack view. Every
 * entry point goes through OpenPack, which fills the title, price and item rows and wires the buy
 * and close buttons. It also goes through Show, which pauses the game and slides a part in. A
 * successful DataShop.Buy closes the pack first and then runs the caller's callback. lastTimeScale
 * holds the time scale from before the panel opened, and Close restores it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

//礼包界面：礼包列表和单个礼包（标题、内容、价格），购买都走DataShop
public class ViewGiftbag
{
    static GameObject panel;
    static Transform list;
    static Transform pack;
    static GameObject listItem;
    static GameObject propItem;
    static Text title;
    static Text price;
    static Text tip;
    static Button btn_buy;
    static Button btn_close;
    static float lastTimeScale = 1;
    static float time = 0.3f;

    //礼包列表里在售的礼包
    static string[] packs = {
        "DDXZ.And.V1.GiftPack3", "DDXZ.And.V1.GiftPack6", "DDXZ.And.V1.Diamond3", "DDXZ.And.V1.GiftPack4",
        "DDXZ.And.V1.GiftPack2", "DDXZ.And.V1.UniqueSkill1", "DDXZ.And.V1.Energy1" };

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewGiftbag");
        // The new instance starts hidden, so the first Show sees it as inactive and records the
        // time scale.
        panel.SetActive(false);
        list = panel.transform.Find("list");
        pack = panel.transform.Find("pack");
        listItem = list.Find("content/item").gameObject;
        propItem = pack.Find("items/item").gameObject;
        title = pack.Find("title").GetComponent<Text>();
        price = pack.Find("price").GetComponent<Text>();
        tip = pack.Find("tip").GetComponent<Text>();
        btn_buy = pack.Find("btn_buy").GetComponent<Button>();
        btn_close = pack.Find("btn_close").GetComponent<Button>();
        list.Find("btn_close").GetComponent<Button>().onClick.AddListener(Close);
    }

    public static void Open()
    {
        if (panel == null) Init();
        Show(list);
        Transform parent = listItem.transform.parent;
        for (int i = 0; i < packs.Length; i++)
        {
            ShopItem item = DataShop.GetShopItem(packs[i]);
            Transform t = i < parent.childCount ? parent.GetChild(i) : Object.Instantiate(listItem, parent).transform;
            t.name = "item_" + i;
            t.Find("name").GetComponent<Text>().text = item.name;
            t.Find("price").GetComponent<Text>().text = "¥" + item.price;
            // Every lambda shares the loop index, so the product id is copied to a local that each
            // button keeps.
            string pid = packs[i];
            Button btn = t.GetComponent<Button>();
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() => OpenPack(pid, 0, null));
        }
    }

    public static void OpenDiamondPack(UnityAction callback) { OpenPack("DDXZ.And.V1.Diamond3", 0, callback); }
    public static void OpenPassPack() { OpenPack("DDXZ.And.V1.GiftPack3", 0, null); }
    public static void OpenHotPack(UnityAction callback) { OpenPack("DDXZ.And.V1.GiftPack6", 0, callback); }
    /// <summary>
    /// The product id is built from the hero number (hero 2 gives the Role2 suffix), and the same
    /// number is passed to Buy as its id.
    /// </summary>
    public static void OpenRolePack(int hero, UnityAction callback = null) { OpenPack("DDXZ.And.V1.Role" + hero, hero, callback); }
    public static void OpenPhyPack() { OpenPack("DDXZ.And.V1.Energy1", 0, null); }
    public static void OpenPropPack(UnityAction callback) { OpenPack("DDXZ.And.V1.GiftPack4", 0, callback); }
    public static void OpenFightFreePack() { OpenPack("DDXZ.And.V1.BuildFree", 0, null); }
    public static void OpenFightPack() { OpenPack("DDXZ.And.V1.Build", 0, null); }
    public static void OpenCallMechaPack(UnityAction callback) { OpenPack("DDXZ.And.V1.GiftPack2", 0, callback); }
    public static void OpenUniqueSkillPack(UnityAction callback) { OpenPack("DDXZ.And.V1.UniqueSkill1", 0, callback); }

    //地图上的免费宝箱，价格为0，领取后更新地图
    public static void OpenPropFreePack() { OpenPack("DDXZ.And.V1.PropFree", 0, ViewMap.ReceiveFreeGift); }
    public static void OpenPropRMBPack() { OpenPack("DDXZ.And.V1.PropRMB", 0, ViewMap.ReceiveRMBGift); }

    //复活礼包：买下复活英雄，拒绝执行cancel
    public static void OpenRevivePack(int count, UnityAction cancel, string tipStr)
    {
        // OpenPack hides the tip and resets the close button, so the tip text and the cancel
        // handler must be set after it. Closing then runs ClosePack first and cancel second.
        OpenPack("DDXZ.And.V1.Revive1", 0, HeroAgent.Revive);
        tip.gameObject.SetActive(true);
        tip.text = tipStr;
        btn_close.onClick.AddListener(cancel);
    }

    static void OpenPack(string pid, int id, UnityAction callback)
    {
        if (panel == null) Init();
        Show(pack);
        ShopItem item = DataShop.GetShopItem(pid);
        title.text = item.name;
        price.text = item.price == 0 ? "免费" : "¥" + item.price;
        tip.gameObject.SetActive(false);

        Transform parent = propItem.transform.parent;
        int i = 0;
        foreach (Prop p in item.items)
        {
            Transform t = i < parent.childCount ? parent.GetChild(i) : Object.Instantiate(propItem, parent).transform;
            t.name = "item_" + i;
            t.gameObject.SetActive(true);
            t.Find("icon").GetComponent<Image>().sprite = GameRes.GetIcon(p.id);
            t.Find("num").GetComponent<Text>().text = "x" + p.num;
            i++;
        }
        // Rows beyond the pack's item count are hidden, so a smaller pack shows no leftovers from
        // a larger one.
        for (; i < parent.childCount; i++)
        {
            parent.GetChild(i).gameObject.SetActive(false);
        }

        // 购买成功先关闭礼包，再执行调用者的回调
        btn_buy.onClick.RemoveAllListeners();
        // pid, id and callback are captured per OpenPack call, and listeners are cleared first, so
        // only the most recently opened pack can be bought.
        btn_buy.onClick.AddListener(() => DataShop.Buy(pid, id, () =>
        {
            ClosePack();
            if (callback != null) callback();
        }));
        btn_close.onClick.RemoveAllListeners();
        btn_close.onClick.AddListener(ClosePack);
    }

    // 打开时暂停游戏，关闭时恢复打开前的时间缩放
    static void Show(Transform part)
    {
        if (!panel.activeSelf)
        {
            // Recorded only when the panel was closed. Otherwise, opening a pack from the list
            // would store the 0 set below and leave the game paused after Close.
            lastTimeScale = Time.timeScale;
            list.gameObject.SetActive(false);
            pack.gameObject.SetActive(false);
        }
        panel.SetActive(true);
        ViewRoot.SetTop(panel.transform);
        Time.timeScale = 0;

        part.gameObject.SetActive(true);
        RectTransform rt = part.GetComponent<RectTransform>();
        rt.anchoredPosition = new Vector2(0, 1280);
        // The slide runs in unscaled time because timeScale is 0 at this point.
        rt.DOAnchorPosY(0, time).SetUpdate(true);
    }

    // 从列表打开的礼包关闭后回到列表
    static void ClosePack()
    {
        pack.gameObject.SetActive(false);
        // If the list is showing, the panel stays open on it. A pack opened directly closes the
        // whole panel and restores time.
        if (!list.gameObject.activeSelf) Close();
    }

    static void Close()
    {
        Time.timeScale = lastTimeScale;
        panel.SetActive(false);
    }
}
