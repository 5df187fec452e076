/*
 * Lists the power-ups of type 1 as rows, each with a level bar, a description and coin or paid
 * upgrade buttons. initData reuses the children under the template's parent, cloning the template
 * when there are too few and destroying extras. It names each row item_<id> so that Click can read
 * the id back from the pressed button's parent. Upgrades rerun initData. Open slides the panel in
 * and starts icon spins, which Close kills before sliding out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class ViewProp
{
    private static GameObject panel;
    private static GameObject item;
    private static Transform itemParent;
    private static Dictionary<string, int> dr;

    private static int origin_y = 1100;
    private static bool firstTime = true;

    private static TweenCallback ds;
    /// <summary>
    /// Holds the looping spins started by UIAni. Close kills and clears them, because each Open
    /// starts one more per row.
    /// </summary>
    private static List<Tweener> tweens = new List<Tweener>();
    private static float time = 0.3f;

    public static void Init()
    {
        panel = ViewRoot.GetPanel("ViewProp");
        Button btn_close = panel.transform.Find("btn_close").GetComponent<Button>();
        btn_close.onClick.AddListener(Close);
        item = panel.transform.Find("prop_panel/scroll/viewPort/content/item").gameObject;
        itemParent = item.transform.parent;
        // The style is picked on the template before initData clones it, so clones made from it
        // carry the same choice.
        if (AndroidInterface.Instance.simType == AndroidInterface.SimType.ChinaUnicom)
        {
            item.transform.Find("btn_rmb_upgrade/style_b").gameObject.SetActive(false);
            item.transform.Find("btn_rmb_upgrade/style_a").gameObject.SetActive(true);
        }
        else
        {
            item.transform.Find("btn_rmb_upgrade/style_b").gameObject.SetActive(true);
            item.transform.Find("btn_rmb_upgrade/style_a").gameObject.SetActive(false);
        }
        initData();
        firstTime = false;
    }

    static void UIAni()
    {
        for (int i = 0; i < itemParent.childCount; i++)
        {
            Transform icon = itemParent.GetChild(i).Find("icon_bg");
            // Rotates the icon background by 360 degrees every 3 seconds with no loop limit, so
            // the spin never ends by itself and must be killed in Close.
            Tweener tweenUIAni = icon.DOLocalRotate(new Vector3(0, 0, 360), 3, RotateMode.LocalAxisAdd).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);
            tweens.Add(tweenUIAni);
        }
    }

    static void initData()
    {
        GameObject go;
        Transform parentT = panel.transform.Find("prop_panel/scroll/viewPort/content");
        PowerUp powerUp;
        int i = 0;
        foreach (var value in DataPowerUp.PowerUpDic)
        {
            powerUp = value.Value;
            if (powerUp.type != 1)
                continue;
            // i counts matching entries, so entry i goes to child i-1, and the template, as child
            // 0, shows the first entry. With 3 type-1 entries and one child, the template is
            // reused and two clones are made.
            ++i;
            if (itemParent.childCount < i)
            {
                go = Object.Instantiate<GameObject>(item);
                go.transform.SetParent(itemParent);
                go.transform.localScale = new Vector3(1, 1, 1);
                go.transform.localRotation = Quaternion.identity;
                go.transform.localPosition = Vector3.zero;
            }
            else
            {
                go = itemParent.GetChild(i - 1).gameObject;
            }
            // Levels are shown out of 10: level 4 gives "4/10" and a fill of 0.4.
            go.transform.Find("progress_bg/value").GetComponent<Text>().text = powerUp.level + "/10";
            go.transform.Find("progress_bg/progress").GetComponent<Image>().fillAmount = powerUp.level / 10f;
            go.transform.Find("desc").GetComponent<Text>().text = powerUp.des;
            go.transform.Find("btn_coin_upgrade/cost").GetComponent<Text>().text = powerUp.Value == powerUp.MaxValue ? "满级" : "" + powerUp.CoinCast;

            // Rows are reused on every refresh, so old listeners are removed before Click is added
            // again. Rows at max value get no listener.
            go.transform.Find("btn_coin_upgrade").GetComponent<Button>().onClick.RemoveAllListeners();
            go.transform.Find("btn_rmb_upgrade").gameObject.SetActive(powerUp.Value == powerUp.MaxValue ? false : true);
            go.transform.Find("btn_rmb_upgrade").GetComponent<Button>().onClick.RemoveAllListeners();
            go.transform.Find("icon").GetComponent<Image>().sprite = GameRes.GetIcon(powerUp.id);
            if (powerUp.Value != powerUp.MaxValue) {
                go.transform.Find("btn_rmb_upgrade").GetComponent<Button>().onClick.AddListener(Click);

                go.transform.Find("btn_coin_upgrade").GetComponent<Button>().onClick.AddListener(Click);
            }

            go.name = "item_" + powerUp.id;
            go.SetActive(true);
        }

        // DestroyImmediate lowers childCount at once, and index i always holds the next extra row.
        // With Destroy, which waits for the end of the frame, this loop would not end.
        while (i < itemParent.childCount)
        {
            Object.DestroyImmediate(itemParent.GetChild(i).gameObject);
        }
    }

    static void Click()
    {
        Transform currentTransform = EventSystem.current.currentSelectedGameObject.transform;
        string parentName = currentTransform.parent.gameObject.name;
        string typeName = EventSystem.current.currentSelectedGameObject.name;
        Debug.Log("name="+parentName+",type="+typeName);
        // Drops the 5-letter prefix "item_" from the row name of the pressed button's parent, so
        // "item_12" gives 12.
        int id = int.Parse(parentName.Substring(5, parentName.Length - 5));
        if (DataPowerUp.GetPowerUp(id).Value == DataPowerUp.GetPowerUp(id).MaxValue)
            return;
        switch (typeName)
        {
            case "btn_rmb_upgrade":
                if (AndroidInterface.Instance.simType == AndroidInterface.SimType.ChinaUnicom)
                {
                    DataShop.Buy("DDXZ.And.V1.FullPropDiamond", id, UpSuccess);
                }
                else
                {
                    DataShop.Buy("DDXZ.And.V1.FullProp1", id, UpSuccess);
                }
                break;
            case "btn_coin_upgrade":
                // Coins are taken only when there are enough; then the power-up is upgraded and
                // the rows are refreshed.
                if (Player.CoinEnough(DataPowerUp.GetPowerUp(id).CoinCast))
                {
                    Player.ModifyCoin(-DataPowerUp.GetPowerUp(id).CoinCast);
                    DataPowerUp.Upgrade(id);
                    UpSuccess();
                }
                break;
        }

    }

    static void UpSuccess()
    {
        ViewWidget.ShowSuccessTip(0, 100);
        initData();
    }

    public static void Open()
    {
        if (panel == null)
        {
            Init();
        }
        panel.SetActive(true);

        // Starts the panel 1280 units up and the close button at -70, then slides them to 0 and 90
        // over 0.3 seconds.
        panel.transform.Find("prop_panel").GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 1280, 0);
        panel.transform.Find("prop_panel").GetComponent<RectTransform>().DOAnchorPosY(0,time);

        panel.transform.Find("btn_close").GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -70, 0);
        panel.transform.Find("btn_close").GetComponent<RectTransform>().DOAnchorPosY(90, time);
        UIAni();
    }

    public static void Close()
    {
        foreach (Tweener t in tweens)
        {
            t.Kill();
        }
        tweens.Clear();
        panel.transform.Find("prop_panel").GetComponent<RectTransform>().DOAnchorPosY(1280, time);

        // Hiding the panel and opening ViewReady wait for the close button's slide, which lasts as
        // long as the panel's slide.
        panel.transform.Find("btn_close").GetComponent<RectTransform>().DOAnchorPosY(-70, time).OnComplete(()=>{
            ViewReady.Open(ViewReady.curType);
            panel.SetActive(false);
        }
        );
    }
}
