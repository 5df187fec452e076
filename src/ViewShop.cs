/*
 * Diamond shop for power-ups. initData lists every power-up in DataPowerUp.PowerUpDic that has a
 * nonzero price, showing its owned count and price, and each buy button calls Buy with its id. Buy
 * charges diamonds, adds one item and redraws the list. Close returns home unless Open was told
 * the shop sits over another view.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public enum ShopType
{
    power,
}

//商店：有价格的道具，用钻石购买
public class ViewShop
{
    static GameObject panel;
    static RectTransform content;
    static RectTransform btn_close;
    static GameObject item;
    static bool overOther;
    static float time = 0.3f;

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewShop");
        content = panel.transform.Find("content").GetComponent<RectTransform>();
        btn_close = panel.transform.Find("btn_close").GetComponent<RectTransform>();
        btn_close.GetComponent<Button>().onClick.AddListener(Close);
        item = content.Find("list/item").gameObject;
    }

    /// <summary>
    /// overOtherView为true时盖在其他界面上，关闭只隐藏自己
    /// </summary>
    public static void Open(bool overOtherView, ShopType type)
    {
        if (panel == null) Init();
        overOther = overOtherView;
        panel.SetActive(true);
        // SetTop runs on every open, so the shop appears above the view it was opened from.
        ViewRoot.SetTop(panel.transform);
        content.anchoredPosition = new Vector2(0, 1280);
        content.DOAnchorPosY(0, time);
        btn_close.anchoredPosition = new Vector2(0, -70);
        btn_close.DOAnchorPosY(90, time);
        initData();
    }

    static void initData()
    {
        Transform parent = item.transform.parent;
        int i = 0;
        foreach (var kv in DataPowerUp.PowerUpDic)
        {
            PowerUp p = kv.Value;
            // Free entries are skipped without advancing i, so the shown rows stay packed from the
            // first child.
            if (p.price == 0) continue;
            Transform t = i < parent.childCount ? parent.GetChild(i) : Object.Instantiate(item, parent).transform;
            t.name = "item_" + p.id;
            t.Find("icon").GetComponent<Image>().sprite = GameRes.GetIcon(p.id);
            t.Find("desc").GetComponent<Text>().text = p.des;
            t.Find("num").GetComponent<Text>().text = "拥有:" + p.num;
            t.Find("btn_buy/price").GetComponent<Text>().text = "" + p.price;
            Button btn = t.Find("btn_buy").GetComponent<Button>();
            btn.onClick.RemoveAllListeners();
            // Copied to a local so each button keeps its own id.
            int id = p.id;
            btn.onClick.AddListener(() => Buy(id));
            i++;
        }
    }

    static void Buy(int id)
    {
        // The price is read again from DataPowerUp at click time rather than taken from the row
        // text.
        int price = DataPowerUp.GetPowerUp(id).price;
        // 钻石不够时DiamondEnough会弹出钻石礼包
        if (!Player.DiamondEnough(price)) return;
        Player.ModifyDiamond(-price);
        // Each click adds one item, and initData then redraws the owned count.
        DataPowerUp.Add(id, 1);
        ViewWidget.ShowSuccessTip(3, 300);
        initData();
    }

    static void Close()
    {
        content.DOAnchorPosY(1280, time);
        btn_close.DOAnchorPosY(-70, time).OnComplete(() =>
        {
            panel.SetActive(false);
            if (!overOther) ViewHome.Open();
        });
    }
}
