/*
 * Static controller for the pre-run preparation panel. The panel is built lazily on the first Open
 * and reused afterward, so every handler assumes Init has already run. Open records curType,
 * chooses which side buttons show and slides the four edge groups in. Most navigation leaves
 * through CloseThisAndDo, which slides the groups out and runs the next view's opener only when
 * that slide ends. Power-up purchases each spend 1000 coins and refresh their counters, while hero
 * switching, ownership and price text go through HeroAgent and DataHero. ClickStart spends one
 * stamina point only after a fly-in effect, then hands control to the current game controller.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
//V1.28.01剧情 准备界面
public class ViewReady
{
    /// <summary>
    /// 界面
    /// </summary>
    static GameObject panel;
    /// <summary>
    /// 界面类型 0为剧情 1为无尽
    /// </summary>
    public static int curType;

    static Button btn_task;
    static Button btn_rank;
    static Button btn_redpaper_l;
    static Button btn_redpaper_s;

    //天赋
    static Button btn_rush, btn_doubleCoin;

    static Button btn_up;
    static Button btn_upgrade;

    /// <summary>
    /// Shown when DataPowerUp reports an extra plus; ClickBuyRandom fills its label child.
    /// </summary>
    static GameObject extraPlus;

    static Text nameLabel;
    static Text price;

    static Button btn_right;
    static Button btn_left;
    /// <summary>
    /// Offered only in black mode for an owned hero below level 25; ShowHeroTitle toggles it and a
    /// successful purchase hides it.
    /// </summary>
    static Button btn_black_up;
    static Button btn_start;

    /// <summary>
    /// Duration in seconds shared by the slide-in and slide-out tweens of the four edge groups.
    /// </summary>
    static float time = 0.3f;
    /// <summary>
    /// Resolves every widget by path under the panel and wires click handlers once; Open calls it
    /// only while panel is null, so listeners are not added twice.
    /// </summary>
    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewReady");
        extraPlus = panel.transform.Find("right/extraPlus").gameObject;

        Button btn_close = panel.transform.Find("left/btn_close").GetComponent<Button>();
        btn_start = panel.transform.Find("right/btn_start").GetComponent<Button>();

        #region 四个按钮
        // Closing first slides the panel out, then Back chooses home or map by curType.
        btn_close.onClick.AddListener(delegate () { CloseThisAndDo(Back); });
        btn_start.onClick.AddListener(ClickStart);
        btn_black_up = panel.transform.Find("bottom/btn_black_up").GetComponent<Button>();
        btn_black_up.onClick.AddListener(ClickFullUp);

        btn_task = panel.transform.Find("right/btn_task").GetComponent<Button>();
        btn_task.onClick.AddListener(ClickTask);
        btn_rank = panel.transform.Find("left/btn_rank").GetComponent<Button>();
        btn_rank.onClick.AddListener(ClickRank);
        btn_redpaper_l = panel.transform.Find("left/btn_redpaper_l").GetComponent<Button>();
        btn_redpaper_l.onClick.AddListener(ClickRedPaperLarge);
        btn_redpaper_s = panel.transform.Find("left/btn_redpaper_s").GetComponent<Button>();
        btn_redpaper_s.onClick.AddListener(ClickRedPaperSmall);
        #endregion

        //Top
        Transform trans_top = panel.transform.Find("top");
        Button btn_random = trans_top.Find("btn_random").GetComponent<Button>();
        nameLabel = trans_top.Find("hero_title/name").GetComponent<Text>();
        price = trans_top.Find("hero_title/price").GetComponent<Text>();

        btn_rush = trans_top.Find("btn_rush").GetComponent<Button>();
        btn_doubleCoin = trans_top.Find("btn_doubleCoin").GetComponent<Button>();

        btn_random.onClick.AddListener(ClickBuyRandom);


        btn_rush.onClick.AddListener(ClickBuyRush);
        btn_doubleCoin.onClick.AddListener(ClickBuyDoubleCoin);

        //Right
        btn_up = panel.transform.Find("right/btn_up").GetComponent<Button>();
        btn_up.onClick.AddListener(ClickUp);
        btn_upgrade = panel.transform.Find("right/btn_upgrade").GetComponent<Button>();
        btn_upgrade.onClick.AddListener(ClickUpgrade);


        // The skill button has no field; its listener slides the panel out and then opens
        // ViewProp.
        panel.transform.Find("right/btn_skill").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            CloseThisAndDo(delegate ()
            {
                ViewProp.Open();
            });
        });

        //Left
        btn_right = panel.transform.Find("right/btn_right").GetComponent<Button>();
        btn_left = panel.transform.Find("left/btn_left").GetComponent<Button>();
        btn_left.onClick.AddListener(ChangeHeroLeft);
        btn_right.onClick.AddListener(ChangeHeroRight);
    }

    static void ClickTask()
    {
        ViewLevelTask.Open(false);
    }
    static void ClickUpgrade()
    {
        // An unowned hero opens the role pack instead, so neither upgrade view opens until the
        // hero is bought.
        if (isUnlockRole())
            CloseThisAndDo(delegate ()
            {
                ViewCharacterNew.Open(false);
            });
    }
    static void ClickUp()
    {
        if (isUnlockRole())
            CloseThisAndDo(delegate ()
            {
                ViewUpgrade.Open();
            });
    }
    static void ClickRank()
    {
        CloseThisAndDo(delegate ()
        {
            ViewRank.Open();
        });
    }
    static void ClickRedPaperLarge()
    {
        ViewRedPaper.OpenLRMB();
    }
    static void ClickRedPaperSmall()
    {
        ViewRedPaper.OpenSRMB();
    }
    static bool isUnlockRole()
    {
        //先检查物品
        //V1.30.00 role.item
        if (!DataHero.GetHero(HeroAgent.ID).IsOwn)
        {
            // Passes SuccessBuyHero so a completed purchase clears the price text; returning false
            // keeps the caller from leaving the panel.
            ViewGiftbag.OpenRolePack(HeroAgent.ID, SuccessBuyHero);
            return false;
        }
        return true;
    }

    static void ClickFullUp()
    {
        // Buys the full-level item for the selected hero; the button is hidden only on success.
        DataShop.Buy("DDXZ.And.V1.FullLevel2", HeroAgent.ID, UpSuccess);
    }
    static void UpSuccess()
    {
        btn_black_up.gameObject.SetActive(false);
    }
    /// <summary>
    /// 打开ViewReady界面 0为剧情 1为无尽
    /// </summary>
    /// <param name="type"></param>
    public static void Open(int type)
    {
        // Setup happens on the first open; later opens reuse the same panel and listeners.
        if (panel == null) Init();
        panel.SetActive(true);

        curType = type;

        // Story mode (0) shows rank and hides the task and red-packet buttons; any other value is
        // treated as endless.
        if (curType == 0)
        {
            btn_task.gameObject.SetActive(false);
            btn_rank.gameObject.SetActive(true);
            btn_redpaper_l.gameObject.SetActive(false);
            btn_redpaper_s.gameObject.SetActive(false);

            // Only story mode switches the controller here; endless keeps whatever GameAttribute
            // already holds.
            GameAttribute.SetClassicController();
        }
        else
        {
            btn_task.gameObject.SetActive(true);
            btn_rank.gameObject.SetActive(false);
            // Both red-packet buttons follow the same server-time flag.
            btn_redpaper_l.gameObject.SetActive(NetTimeUtil.redpaperIconShow);
            btn_redpaper_s.gameObject.SetActive(NetTimeUtil.redpaperIconShow);
        }

        RefreshPowerUP();
        OpenAnim();
        ViewTitle.Open();
        btn_upgrade.gameObject.SetActive(DataGuide.upSysIsOpen);
        btn_up.gameObject.SetActive(DataGuide.upgradeSysIsOpen);
        Environment.Instance.Reset();
    }
    /// <summary>
    /// 打开动画
    /// </summary>
    static void OpenAnim()
    {
        // Each group is snapped off-screen first, so the tween starts from the same place even if
        // a close tween left it midway; for example, bottom starts at y -140 and rises to 140 over
        // 0.3 seconds.
        panel.transform.Find("bottom").GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -140, 0);
        panel.transform.Find("top").GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 200, 0);

        panel.transform.Find("right").GetComponent<RectTransform>().anchoredPosition = new Vector3(130, 0, 0);
        panel.transform.Find("left").GetComponent<RectTransform>().anchoredPosition = new Vector3(-130, 0, 0);

        panel.transform.Find("bottom").GetComponent<RectTransform>().DOAnchorPosY(140, time);
        panel.transform.Find("top").GetComponent<RectTransform>().DOAnchorPosY(-147, time);

        panel.transform.Find("right").GetComponent<RectTransform>().DOAnchorPosX(-60, time);
        panel.transform.Find("left").GetComponent<RectTransform>().DOAnchorPosX(60, time);
    }
    //关闭界面并且执行方法
    static void CloseThisAndDo(UnityEngine.Events.UnityAction call)
    {

        // Returns the groups to the off-screen positions that OpenAnim starts from.
        panel.transform.Find("bottom").GetComponent<RectTransform>().DOAnchorPosY(-140, time);
        panel.transform.Find("top").GetComponent<RectTransform>().DOAnchorPosY(200, time);
        panel.transform.Find("right").GetComponent<RectTransform>().DOAnchorPosX(130, time);

        // 动画中再次点击只执行最后一次的方法
        panel.transform.Find("left").GetComponent<RectTransform>().DOKill();
        // Only the left group's tween carries the callback, so the panel hides and call runs once,
        // about 0.3 seconds after the click.
        panel.transform.Find("left").GetComponent<RectTransform>().DOAnchorPosX(-130, time).OnComplete(delegate ()
        {
            panel.SetActive(false);
            call();
        });
    }

    static void ClickStart()
    {
        int hId = HeroAgent.ID;
        // Ownership is checked before stamina, so an unowned hero opens the role pack even when
        // stamina is available.
        if (!DataHero.GetHero(hId).IsOwn)
        {
            ViewGiftbag.OpenRolePack(hId, SuccessBuyHero);
            return;
        }

        // Requires one stamina point; a shortfall opens the stamina pack and nothing else happens.
        if (!Player.PhyEnough(1))
        {
            ViewGiftbag.OpenPhyPack();
            return;
        }
        // Input is blocked for the whole fly animation so a second tap cannot start a second run;
        // the completion callback re-enables it.
        ViewRoot.SetUIEventEnable(false);

        GameObject go = Effect.GetEffectObj("UI_FlyPhy");
        go.transform.position = ViewTitle.PhyPos();
        go.GetComponent<ParticleSystem>().Play();
        // The effect jumps from the stamina counter to just left of the start button in 0.7
        // seconds.
        go.transform.DOJump(btn_start.transform.position - new Vector3(0.15f, 0, 0), 0.35f, 1, 0.7f);
        // The scale-up is delayed until the jump ends, so the callback fires at about 0.9 seconds.
        go.transform.DOScale(new Vector3(2, 1, 2), 0.2f).SetDelay(0.7f).OnComplete(delegate ()
        {
            Close();
            GameAttribute.curController.GameLoad();
            // Stamina is deducted only after the controller has been told to load.
            Player.ModifyPhy(-1);
            ViewRoot.SetUIEventEnable(true);
            //V1.23.00 体力飞入-体力减少1
        });
    }
    /// <summary>
    /// 刷新诅咒数量
    /// </summary>
    static void RefreshPowerUP()
    {
        // Counts come from power-up ids 202 (rush) and 303 (double coin), the same ids the buy
        // handlers add to.
        btn_rush.transform.Find("num").GetComponent<Text>().text = DataPowerUp.GetPowerUp(202).num.ToString();
        btn_doubleCoin.transform.Find("num").GetComponent<Text>().text = DataPowerUp.GetPowerUp(303).num.ToString();

        extraPlus.SetActive(DataPowerUp.isHasExtraPlus);
    }
    /// <summary>
    /// 全局增幅购买
    /// </summary>
    static void ClickBuyRandom()
    {
        // Each buy checks and spends a fixed 1000 coins; with fewer coins it returns without
        // feedback.
        if (!Player.CoinEnough(1000)) return;
        Player.ModifyCoin(-1000);

        // The key holds type and value joined by '&'; for example, 0&10 gives type 0, the attack
        // label and a value of 10, producing the attack text followed by 10%.
        string key = DataPowerUp.RandomExtraPlus();
        //0&10
        string[] str = key.Split('&');

        string type = str[0];
        string value = str[1];

        extraPlus.SetActive(true);

        string label = string.Empty;
        // Any type other than 0 is labelled as a score increase.
        if (type.Equals("0")) label = "攻击增加";
        else label = "积分增加";

        label = label + value + "%";

        extraPlus.transform.Find("label").GetComponent<Text>().text = label;
        //飘字提示
        Effect.Play("UI_Shine", new Vector3(0, -0.5f, -30));

        ViewWidget.ShowSuccessTip(3, 300);
    }
    /// <summary>
    /// 火币加成
    /// </summary>
    static void ClickBuyDoubleCoin()
    {
        if (!Player.CoinEnough(1000)) return;
        Player.ModifyCoin(-1000);

        // Adds one double-coin charge under id 303 and refreshes the counters so the new count
        // shows at once.
        DataPowerUp.Add(303, 1);

        RefreshPowerUP();
        ViewWidget.ShowSuccessTip(3, 300);
    }
    /// <summary>
    /// 重能加速
    /// </summary>
    static void ClickBuyRush()
    {
        if (!Player.CoinEnough(1000)) return;
        Player.ModifyCoin(-1000);

        // Adds one rush charge under id 202, mirroring the double-coin purchase.
        DataPowerUp.Add(202, 1);

        RefreshPowerUP();
        ViewWidget.ShowSuccessTip(3, 300);
    }
    /// <summary>
    /// 将英雄向右切换
    /// </summary>
    static void ChangeHeroRight()
    {
        // Moves the selection one step right; HideChange then hides both arrows briefly.
        HeroAgent.SelectHeroByDir(1);

        CoroutineRunner.StartCoroutineRunner(HideChange());
    }
    /// <summary>
    /// 将英雄向左切换
    /// </summary>
    static void ChangeHeroLeft()
    {
        HeroAgent.SelectHeroByDir(-1);
        CoroutineRunner.StartCoroutineRunner(HideChange());
    }
    /// <summary>
    /// 展示英雄信息
    /// </summary>
    /// <param name="id"></param>
    public static void ShowHeroTitle(sbyte id)
    {
        // Does nothing until the panel has been built and is visible.
        if (panel == null) return;
        if (panel.activeSelf == false) return;

        // Price and ownership come from the id argument, while the name is always read from
        // HeroAgent.ID.
        HeroInfo h = DataHero.GetHero(id);
        nameLabel.text = DataHero.GetHero(HeroAgent.ID).name;

        // Owned heroes show no price; otherwise the price is chosen by id: 1 shows 15, 2 shows 25
        // and any other id shows 30.
        if (h.IsOwn)
        {
            price.text = string.Empty;
        }
        else
        {
            //V1.30.00 堕天
            if (h.id == 1)
            {
                price.text = "15元";
            }
            else if (h.id == 2)
            {
                price.text = "25元";
            }
            else
            {
                price.text = "30元";
            }
            if (NetTimeUtil.isBlack)
            {
                // In black mode the price text is drawn at 20% opacity.
                price.color = new Color(1, 1, 1, 0.2f);
            }
            else
            {
                price.color = Color.white;
            }
        }

        //如果是大黑周
        if (NetTimeUtil.isBlack)
        {
            // The button needs black mode, ownership and a level under 25; an owned level 24 hero
            // shows it, while a level 25 hero hides it.
            if (h.IsOwn && h.level < 25)
            {
                btn_black_up.gameObject.SetActive(true);
            }
            else
            {
                btn_black_up.gameObject.SetActive(false);
            }
        }
        else
        {
            btn_black_up.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// 成功购买英雄
    /// </summary>
    public static void SuccessBuyHero()
    {
        // Only clears the price text on the panel.
        price.text = string.Empty;
    }

    static IEnumerator HideChange()
    {
        btn_right.gameObject.SetActive(false);
        btn_left.gameObject.SetActive(false);
        // The arrows stay hidden for 0.5 seconds, so repeated taps cannot switch heroes faster
        // than that.
        yield return new WaitForSeconds(0.5f);
        btn_right.gameObject.SetActive(true);
        btn_left.gameObject.SetActive(true);
    }

    static void Back()
    {
        Close();

        // Story mode returns home and resets the environment; endless returns to the map.
        if (curType == 0)
        {
            ViewHome.Open();
            Environment.Instance.Reset();
        }
        else
        {
            ViewMap.Open();
        }
    }
    static void Close()
    {
        panel.SetActive(false);
        // Also hides the environment, which Open resets when the panel next shows.
        Environment.Instance.Hide();
    }
}
