/*
 * Shows a red-packet offer panel in three variants: free, small and large. Each opener first calls
 * Open, which builds the panel lazily and plays a pop-in plus a looping pulse on the buy button,
 * then fills in the title, price and reward text and records curType. OpenGamePass and
 * OpenGameFail roll a random number to decide whether a variant appears and which one. Receive
 * passes the shop key matching curType to DataShop.Buy, and a successful purchase closes the
 * panel, which stops the pulse and resets the button scale.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
//V1.26.02 红包界面
public class ViewRedPaper
{
    static GameObject panel;

    static Transform redPaper;
    static Transform btn_buy;

    static Text title;
    static Text price;
    static GameObject diamond;
    static Text diamondValue;
    /// <summary>
    /// 当前展示的類型 0为免费 1为小额红包 2为大额红包
    /// </summary>
    static int curType;
    /// <summary>
    /// 打开免费红包
    /// </summary>
    public static void OpenFree()
    {
        // A redpaperType below 1 disables the free packet entirely.
        if (NetTimeUtil.redpaperType < 1)
            return;

        // Open must run first because it creates the text fields on the first call.
        Open();
        curType = 0;
        title.text = "免费";
        price.text = "免费领取";
        price.color = Color.white;
        diamondValue.text = "+5";
        // When redpaperType is 1 the diamond reward is hidden.
        if (NetTimeUtil.redpaperType == 1)
        {
            diamond.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// 打开2RMB
    /// </summary>
    public static void OpenSRMB()
    {
        Open();
        curType = 1;
        title.text = "春节2元红包";
        price.text = "2元购买";
        price.color = Color.white;
        diamondValue.text = "+25";
        if (NetTimeUtil.isBlack)
        {
            // Black mode drops the price text to 7% opacity.
            price.color = new Color(1, 1, 1, 0.07f);
        }

        if (NetTimeUtil.redpaperType == 1)
        {
            diamond.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// 打开20RMB
    /// </summary>
    public static void OpenLRMB()
    {
        Open();
        curType = 2;
        title.text = "春节红包";
        price.text = "20元购买";
        price.color = Color.white;
        diamondValue.text = "+400";
        if (NetTimeUtil.isBlack)
        {
            price.color = new Color(1, 1, 1, 0.07f);
        }

        if (NetTimeUtil.redpaperType == 1)
        {
            diamond.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// 打开过关获得的红包 星级
    /// </summary>
    /// <param name="star"></param>
    public static void OpenGamePass(int star)
    {
        Debug.Log("star:" + star);

        if (NetTimeUtil.redpaperType < 1)
        {
            return;
        }

        // rate runs from 0 to 99; with three stars, 51 to 75 opens the small packet and 76 to 99
        // the free one, so about half of results show nothing.
        int rate = Random.Range(0, 100);
        //星级3 50%
        if (star == 3)
        {
            if (rate > 50)
            {
                if (rate > 75)
                    OpenFree();
                else
                    OpenSRMB();
            }
        }
        else if (star == 2)
        {
            // With two stars, 41 to 49 opens the large packet, 50 to 80 the small one, 81 to 99
            // the free one, and 0 to 40 shows nothing.
            if (rate > 40)
            {
                if (rate > 80)
                {
                    OpenFree();
                }
                else if (rate < 50)
                {
                    OpenLRMB();
                }
                else
                {
                    OpenSRMB();
                }
            }
        }
        else
        {
            // Any other star count: 31 to 49 opens the large packet, 50 to 90 the small one, 91 to
            // 99 the free one, and 0 to 30 shows nothing.
            if (rate > 30)
            {
                if (rate > 90)
                {
                    OpenFree();
                }
                else if (rate < 50)
                {
                    OpenLRMB();
                }
                else
                {
                    OpenSRMB();
                }
            }
        }
    }
    /// <summary>
    /// 遊戲失敗 50%出現
    /// </summary>
    public static void OpenGameFail()
    {
        if (NetTimeUtil.redpaperType < 1)
        {
            return;
        }

        int rate = Random.Range(0, 100);
        // Values 51 to 99 open the large packet, which is 49 of the 100 outcomes.
        if (rate > 50)
        {
            OpenLRMB();
        }
    }
    /// <summary>
    /// 买钻石红包
    /// </summary>
    static void Open()
    {
        // Widgets are looked up and listeners wired only on the first call.
        if (panel == null)
        {
            panel = ViewRoot.GetPanel("ViewRedPaper");
            redPaper = panel.transform.Find("redPaper");

            Button btn_close = panel.transform.Find("btn_close").GetComponent<Button>();
            btn_close.onClick.AddListener(Close);
            btn_buy = redPaper.Find("btn_buy");
            btn_buy.GetComponent<Button>().onClick.AddListener(Receive);

            price = redPaper.Find("price").GetComponent<Text>();
            title = redPaper.Find("title").GetComponent<Text>();
            diamond = redPaper.Find("diamond").gameObject;
            diamondValue = diamond.transform.Find("value").GetComponent<Text>();
        }

        panel.SetActive(true);
        // Scale is zeroed so every open pops in with an overshoot ease.
        redPaper.localScale = Vector3.zero;
        redPaper.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
        // The punch loops until Close kills it.
        btn_buy.DOPunchScale(new Vector3(0.1f, 0.1f, 0), 0.3f, 3, 1).SetLoops(-1, LoopType.Restart);
    }

    static void Receive()
    {
        // curType selects the shop key; any value other than 0 or 1 buys the third item.
        if (curType == 0)
        {
            // The panel closes only through the success callback, so a purchase that does not
            // complete leaves it open.
            DataShop.Buy("DDXZ.And.V1.RedPaper1", 0, ReceiveSuccess);
        }
        else if (curType == 1)
        {
            DataShop.Buy("DDXZ.And.V1.RedPaper2", 0, ReceiveSuccess);
        }
        else
        {
            DataShop.Buy("DDXZ.And.V1.RedPaper3", 0, ReceiveSuccess);
        }
    }
    static void ReceiveSuccess()
    {
        Close();
    }

    static void Close()
    {
        panel.SetActive(false);
        // Stops the looping punch, then sets the button to a fixed 1.2 scale so the next punch
        // starts from there.
        btn_buy.DOKill(false);
        btn_buy.localScale = new Vector3(1.2f, 1.2f, 1);
    }
}
