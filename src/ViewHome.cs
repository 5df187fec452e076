/*
 * Drives the home screen: its panel is built lazily on the first Open, which wires the buttons,
 * then slides the left and right button columns in and refreshes badges and pack-button visibility
 * from shop, level and date flags. Most buttons leave through CloseThisAndDo, which slides both
 * columns out, hides the panel and only then opens the next view. The gift and pass-mode buttons
 * skip that slide. The pass-mode button instead runs a coroutine that fades to the map, unless
 * SetSkipMap set a one-shot flag first. All state is static and shared across calls.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public class ViewHome
{
    static GameObject panel;
    /// <summary>
    /// Duration in seconds of every slide tween here. FadeToMap waits a fixed 0.2 seconds, so the
    /// two must be changed together.
    /// </summary>
    static float time = 0.2f;
    static Button btn_achv;
    static Button btn_pass_pack;
    static Button btn_discount_pack;
    static Button btn_spring_pack;
    static Button btn_enter_classic;

    static void Init()
    {
        // Init only runs from Open while panel is null, so listeners are added once; calling it
        // again would stack duplicate listeners.
        panel = (ViewRoot.GetPanel ("ViewHome"));
        //商店
        Button btnStore = panel.transform.Find ("right/btn_store").GetComponent<Button>();
        btnStore.onClick.AddListener (() => CloseThisAndDo (ClickStore));
        //抽卡
        Button btnDraw = panel.transform.Find ("left/btn_draw").GetComponent<Button>();
        btnDraw.onClick.AddListener (() => CloseThisAndDo (ClickDraw));
        //礼包
        Button btnGift = panel.transform.Find ("right/btn_gift").GetComponent<Button>();
        // Gift and pass-mode handlers are added directly, so their targets open while the home
        // columns stay on screen.
        btnGift.onClick.AddListener (ClickGift);
        //传奇
        Button btnLegendary = panel.transform.Find ("right/btn_legendary").GetComponent<Button>();
        btnLegendary.onClick.AddListener (() => CloseThisAndDo (ClickLegent));
        //通行证模式
        Button btnEnterPass = panel.transform.Find("right/btn_enter_pass").GetComponent<Button>();
        btnEnterPass.onClick.AddListener(ClickPassModel);
        //圣诞礼包
        btn_spring_pack = panel.transform.Find("right/btn_spring_pack").GetComponent<Button>();
        btn_spring_pack.onClick.AddListener(ClickSpringPack);
        //设置
        Button btnOption = panel.transform.Find ("left/btn_option").GetComponent<Button>();
        btnOption.onClick.AddListener (() => CloseThisAndDo (ClickOption));
        //任务
        Button btnTask = panel.transform.Find ("left/btn_task").GetComponent<Button>();
        btnTask.onClick.AddListener (() => CloseThisAndDo (ClickTask));
        //成就
        btn_achv = panel.transform.Find("left/btn_achv").GetComponent<Button>();
        btn_achv.onClick.AddListener(() => CloseThisAndDo(ClickAchv));
        //传统模式
        btn_enter_classic = panel.transform.Find("left/btn_enter_classic").GetComponent<Button>();
        //限时折扣
        btn_discount_pack = panel.transform.Find("left/btn_discount_pack").GetComponent<Button>();
        //通行证
        btn_pass_pack = panel.transform.Find("left/btn_pass_pack").GetComponent<Button>();

        btn_enter_classic.onClick.AddListener(ClickClassicModel);
        btn_discount_pack.onClick.AddListener(ClickDiscountPack);
        btn_pass_pack.onClick.AddListener(ClickPassPack);
        //晃动动画
        btn_pass_pack.gameObject.AddComponent<ShakeEffect>();
    }

    static void ClickPassPack()
    {
        // With this flag set, the pass pack is bought straight away with no callback instead of
        // opening the pack view. Open shows the price label under the same flag.
        if (NetTimeUtil.doubleBlack)
        {
            DataShop.Buy("DDXZ.And.V1.GiftPack3", 0, null);
            return;
        }

        ViewGiftbag.OpenPassPack();
    }

    /// <summary>
    /// 折扣商城
    /// </summary>
    static void ClickDiscountPack()
    {
        // HideDiscountPack goes in as the callback, so the button is hidden when that view invokes
        // it. Open shows it again while the pack's buyCount is still below 1.
        ViewGiftbag.OpenHotPack(HideDiscountPack);
    }

    static void HideDiscountPack()
    {
        btn_discount_pack.gameObject.SetActive(false);
    }

    static void ClickSpringPack()
    {
        ViewGiftbag.OpenDiamondPack(BuySpringPackSuccess);
    }

    static void BuySpringPackSuccess()
    {
        btn_spring_pack.gameObject.SetActive(false);
    }

    /// <summary>
    /// 任务状态图标修改
    /// </summary>
    static void CheckTaskNew()
    {
        panel.transform.Find("left/btn_task/new_bg").gameObject.SetActive(ViewDailyTask.CheckNew());
    }

    static void CheckAchvNew()
    {
        panel.transform.Find("left/btn_achv/new_bg").gameObject.SetActive(ViewAchv.CheckNew());
    }

    static void CheckDrawNew()
    {
        panel.transform.Find("left/btn_draw").GetChild(0).gameObject.SetActive(ViewLuckDraw.CheckNew());
    }

    public static void  CheckSpringPack()
    {
        // This method is public and can be called before the first Open, so it returns quietly
        // while the button has not been found yet.
        if (btn_spring_pack == null) return;
        ShopItem item = DataShop.GetShopItem("DDXZ.And.V1.Diamond3");

        // The button shows only while the sale flag is on and the pack has never been bought:
        // buyCount 0 shows it, buyCount 1 hides it.
        if (NetTimeUtil.springSale && item.buyCount < 1)
        {
            btn_spring_pack.gameObject.SetActive(true);
        }
        else
        {
            btn_spring_pack.gameObject.SetActive(false);
        }
    }

    public static void Open()
    {
        if (panel == null) Init();
        ViewTitle.Open();
        OpenInAnim();

        //显示引导
        ViewGuide.CheckViewGuide();
        //每日活动引导
        NetTimeUtil.CheckNewDay();
        //每日检查任务新状态
        CheckTaskNew();

        CheckAchvNew();

        //检查是否有抽奖
        CheckDrawNew();

        //检查成就系统
        btn_achv.gameObject.SetActive( DataGuide.achvSysIsOpen);

        //通行证/终身通行证
        panel.transform.Find("left/btn_pass_pack/price").gameObject.SetActive(NetTimeUtil.doubleBlack);

        //折扣
        ShopItem item = DataShop.GetShopItem("DDXZ.And.V1.GiftPack6");
        btn_discount_pack.gameObject.SetActive(item.buyCount < 1);

        //圣诞礼包
        CheckSpringPack();

        // TargetLevID below 10 keeps the classic-mode marker hidden, matching the lock that
        // ClickClassicModel applies. At 10 or above the marker shows.
        if (DataLevel.TargetLevID < 10)
        {
            btn_enter_classic.transform.Find("open").gameObject.SetActive(false);
        }
        else
        {
            btn_enter_classic.transform.Find("open").gameObject.SetActive(true);
        }
    }

    static void OpenInAnim()
    {
        panel.SetActive (true);
        panel.transform.Find("right").GetComponent<RectTransform>().DOAnchorPosX(-45, time);
        // Only the left tween's completion triggers the pop-up check. Both tweens share the same
        // duration, so they end together.
        panel.transform.Find("left").GetComponent<RectTransform>().DOAnchorPosX(45, time, false).OnComplete(() => CheckPopUp());
    }

    static void CheckPopUp()
    {
        //关卡进度足够且可以签到时，弹出签到界面
        if (DataLevel.TargetLevID > 4 && DataSign.CheckSignAvaible())
        {
            CloseThisAndDo(() =>
            {
                ViewSign.Open();
            });
        }
    }

    static bool skipMap = false;

    /// <summary>
    /// 是否需要跳过地图界面动画
    /// </summary>
    public static void SetSkipMap()
    {
        skipMap = true;
    }

    static void ClickPassModel()
    {
        if (skipMap)
        {
            // The flag is cleared before use, so it skips only one map transition. The panel then
            // closes with no follow-up view.
            skipMap = false;
            CloseThisAndDo(null);
            return;
        }

		CoroutineRunner.StartCoroutineRunner(FadeToMap());
    }

    static void ClickClassicModel()
    {
        if (DataLevel.TargetLevID < 10)
        {
            ViewMsg.Open("过关第七关后开放", "提示");
        }
        else
        {
			CloseThisAndDo(()=>ViewReady.Open(0));
        }
    }

    static void ClickStore() { ViewShop.Open(false, ShopType.power); }
    static void ClickDraw() { ViewLuckDraw.Open(); }
    static void ClickGift() { ViewGiftbag.Open(); }
    static void ClickOption() { ViewSetting.Open(); }
    static void ClickTask() { ViewDailyTask.Open(); }
    static void ClickAchv() { ViewAchv.Open(); }
    static void ClickLegent() { ViewLegendary.Open(); }

    static void CloseThisAndDo(UnityEngine.Events.UnityAction call)
    {
        panel.transform.Find("right").GetComponent<RectTransform>().DOAnchorPosX(100, time);
        // The callback runs only after the slide finishes and the panel is hidden. A null call
        // just closes the panel.
        panel.transform.Find("left").GetComponent<RectTransform>().DOAnchorPosX(-100, time).OnComplete(() =>
        {
            panel.SetActive(false);
            if (call != null) call();
        });
    }

    static IEnumerator FadeToMap()
    {
        // The map is prepared before the 0.2 second slide-out. The environment fade then gets 0.6
        // seconds before the map view opens.
        ViewMap.Init();
        panel.transform.Find("right").GetComponent<RectTransform>().DOAnchorPosX(100, time);
        panel.transform.Find("left").GetComponent<RectTransform>().DOAnchorPosX(-100, time);
        yield return new WaitForSeconds(0.2f);
        panel.SetActive(false);
        Environment.Instance.FadeToMap();
        yield return new WaitForSeconds(0.6f);
        ViewMap.Open();
    }
}
