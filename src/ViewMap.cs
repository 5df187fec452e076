/*
 * Shows the level map with one clickable point per entry in DataLevel.LeveList. A gameMode below
 * 10 is a playable level with an open marker and up to three stars; any other is a gift box drawn
 * by one of three child states. Init builds everything once, and each Open recomputes the target
 * level, moves the flash ring and lock badge onto it, replays a fade-in and refreshes the left
 * gift buttons. Gift and start buttons buy through DataShop directly when NetTimeUtil.doubleBlack
 * is set and otherwise open a ViewGiftbag pack.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class ViewMap {
    private static GameObject panel;
    /// <summary>
    /// Filled by MapInit in hierarchy order, so child i of content/point stands for level i.
    /// </summary>
    private static List<Transform> pointList = new List<Transform>();
    private static RectTransform content;

    /// <summary>
    /// Count of background images map_0 to map_4 that Fade animates.
    /// </summary>
    private static int mapSize = 5;

    private static Transform right, left;
    private static Text starLabel;
    private static Image flash;
    private static GameObject levLock;
    private static int targetIndex;
    private static Level curLev;

    private static Button btn_startFight;
    private static Tweener tween;
    /// <summary>
    /// Every flash loop started by SetFlash, killed and emptied by Close.
    /// </summary>
    private static List<Tweener> tweens = new List<Tweener>();

    private static Button gift_role_zgl, gift_role_ld;

    public static void Init() {
        // Init is reachable both directly and from Open, so this guard keeps listeners and points
        // from being added twice.
        if (panel != null) {
            return;
        }
        panel = ViewRoot.GetPanel("ViewMap");
        panel.SetActive(false);
        right = panel.transform.Find("right");
        left = panel.transform.Find("left");

        Button btn_close = left.Find("btn_close").GetComponent<Button>();
        btn_close.onClick.AddListener(() => {
            BackToHome();
        });

        starLabel = right.Find("value").GetComponent<Text>();

        btn_startFight = right.Find("startFight").GetComponent<Button>();
        btn_startFight.onClick.AddListener(ClickStartFight);

        content = panel.transform.Find("scroll/viewPort/content").GetComponent<RectTransform>();
        flash = panel.transform.Find("flash").GetComponent<Image>();
        levLock = panel.transform.Find("lock").gameObject;

        Button gift_phy = left.Find("gift_phy").GetComponent<Button>();
        Button gift_prop = left.Find("gift_prop").GetComponent<Button>();
        gift_role_zgl = left.Find("gift_role_zgl").GetComponent<Button>();
        gift_role_ld = left.Find("gift_role_ld").GetComponent<Button>();
        gift_phy.onClick.AddListener(ClickGiftPhy);
        gift_prop.onClick.AddListener(ClickGiftProp);
        gift_role_zgl.onClick.AddListener(ClickGiftRoleZGL);
        gift_role_ld.onClick.AddListener(ClickGiftRoleLD);

        // These looping title punches are not stored in tweens, so Close leaves them running.
        gift_phy.transform.Find("title").DOPunchScale(new Vector3(0.1f, 0.1f, 0f), 0.5f, 3, 1f).SetLoops(-1, LoopType.Yoyo);
        gift_prop.transform.Find("title").DOPunchScale(new Vector3(0.1f, 0.1f, 0f), 0.5f, 3, 1f).SetLoops(-1, LoopType.Yoyo);
        gift_role_zgl.transform.Find("title").DOPunchScale(new Vector3(0.1f, 0.1f, 0f), 0.3f, 3, 1f).SetLoops(-1, LoopType.Yoyo);
        gift_role_ld.transform.Find("title").DOPunchScale(new Vector3(0.1f, 0.1f, 0f), 0.3f, 3, 1f).SetLoops(-1, LoopType.Yoyo);

        MapInit();
        content.anchoredPosition = new Vector3(0, 0, 0);
        // Scales the map by aspect ratio, e.g. a 1080x1920 screen gives 0.5625*1.8 ≈ 1.01.
        float scale_x = (float)Screen.width / Screen.height;
        content.localScale = new Vector3(scale_x * 1.8f, scale_x * 1.8f, 1);
    }

    private static void ClickGiftPhy() {
        // Each gift handler has this shape: with doubleBlack set the product is bought at once,
        // otherwise the matching giftbag view opens.
        if (NetTimeUtil.doubleBlack)
        {
            DataShop.Buy("DDXZ.And.V1.Energy1");
        }
        else
        {
            ViewGiftbag.OpenPhyPack();
        }
    }

    private static void ClickGiftProp() {
        if (NetTimeUtil.doubleBlack)
        {
            DataShop.Buy("DDXZ.And.V1.GiftPack4");
        }
        else
        {
            ViewGiftbag.OpenPropPack(null);
        }
    }

    private static void ClickGiftRoleZGL() {
        if (NetTimeUtil.doubleBlack)
        {
            DataShop.Buy("DDXZ.And.V1.Role1", 1);
        }
        else
        {
            ViewGiftbag.OpenRolePack(1);
        }
    }

    private static void ClickGiftRoleLD() {
        if (NetTimeUtil.doubleBlack)
        {
            DataShop.Buy("DDXZ.And.V1.Role2", 2);
        }
        else
        {
            ViewGiftbag.OpenRolePack(2);
        }
    }

    /// <summary>
    /// Returns until Init has run. Role gift buttons hide once their hero is owned, and every left
    /// child whose name lacks "close" shows its price label only when doubleBlack is set.
    /// </summary>
    public static void RefreshLeft() {
        if (gift_role_zgl == null) {
            return;
        }
        gift_role_zgl.gameObject.SetActive(!DataHero.GetHero(1).IsOwn);
        gift_role_ld.gameObject.SetActive(!DataHero.GetHero(2).IsOwn);
        foreach (Transform item in left) {
            if (item.name.Contains("close")) {
                continue;
            }
            if (NetTimeUtil.doubleBlack) {
                item.Find("price").gameObject.SetActive(true);
            } else {
                item.Find("price").gameObject.SetActive(false);
            }
        }
    }

    private static void MapInit() {
        Transform point = content.Find("point");
        foreach (Transform item in point) {
            pointList.Add(item);
        }
        List<Level> list = DataLevel.LeveList;
        for (int i = 0; i < pointList.Count; i++) {
            Transform t = pointList[i];
            t.GetComponent<Button>().onClick.AddListener(ClickLev);
            t.gameObject.AddComponent<ButtonTrigger>();
            // Indexing list by point index requires LeveList to be at least as long as the point
            // list.
            Level lev = list[i];

            if (lev.gameMode < 10) {
                t.Find("label").GetComponent<Text>().text = lev.fileID.ToString();
                t.Find("open").gameObject.SetActive(i <= DataLevel.TargetLevID);
                // Stars are cleared first and then the first star entries are lit, so a level with
                // 2 stars lights star_0 and star_1.
                for (int j = 0; j < 3; j++) {
                    t.Find("star_" + j + "/icon").gameObject.SetActive(false);
                }
                for (int j = 0; j < list[i].star; j++) {
                    t.Find("star_" + j + "/icon").gameObject.SetActive(true);
                }
            } else {
                foreach (Transform item in t) {
                    item.gameObject.SetActive(false);
                }
                // Box child choice: star 0 shows "0", star 3 shows "2", and 1 or 2 show "1";
                // ClickLev treats 1 and 2 as claimable free and paid boxes.
                if (lev.star == 0) {
                    t.Find("0").gameObject.SetActive(true);
                } else if (lev.star == 3) {
                    t.Find("2").gameObject.SetActive(true);
                } else {
                    t.Find("1").gameObject.SetActive(true);
                }
            }

        }
    }

    private static void ClickStartFight() {
        if (NetTimeUtil.doubleBlack)
        {
            btn_startFight.transform.Find("price").gameObject.SetActive(true);
            DataShop.Buy("DDXZ.And.V1.Build");
        }
        else
        {
            btn_startFight.transform.Find("price").gameObject.SetActive(false);
            ShopItem item = DataShop.GetShopItem("DDXZ.And.V1.BuildFree");
            // The free build pack is offered until its shop item has been bought once.
            if (item.buyCount < 1) {
                ViewGiftbag.OpenFightFreePack();
            } else {
                ViewGiftbag.OpenFightPack();
            }
        }
    }

    /// <summary>
    /// Only lights the first star icons of pointList[id] and never turns any off.
    /// </summary>
    public static void UpdateStar(int id, int star) {
        Transform t = pointList[id];
        for (int i = 0; i < star; i++) {
            t.Find("star_" + i + "/icon").gameObject.SetActive(true);
        }
    }

    public static void Open() {
        ViewTitle.Open();
        if (panel == null) {
            Init();
        }
        panel.SetActive(true);
        TargetLevUpdate();
        Fade();
        RefreshLeft();
    }

    public static void ReceiveFreeGift() {
        Level lev = DataLevel.ReceiveFreeBox();
        GiftBoxUpdate(lev);
        canForward = DataLevel.LevelForward();
        TargetLevUpdate();
    }

    public static void ReceiveRMBGift() {
        Level lev = DataLevel.ReceiveRMBBox();
        GiftBoxUpdate(lev);
    }

    private static bool canForward = true;
    public static void SetCanForward() {
        canForward = true;
    }

    /// <summary>
    /// SetFlash and UpdateState read targetIndex and curLev, so these must be set before them.
    /// </summary>
    private static void TargetLevUpdate() {
        targetIndex = DataLevel.TargetLevID;
        curLev = DataLevel.GetLevel(targetIndex);
        Transform point = pointList[targetIndex];
        if (curLev.gameMode < 10) {
            point.Find("open").gameObject.SetActive(true);
        } else {
            GiftBoxUpdate(curLev);
        }
        SetFlash();
        UpdateState();
        if (canForward) {
            canForward = false;
        }
    }

    private static void GiftBoxUpdate(Level level) {
        Transform t = pointList[level.id];
        foreach (Transform item in t) {
            item.gameObject.SetActive(false);
        }
        // Kills any earlier punch on this point so repeated updates do not stack loops.
        DG.Tweening.DOTween.Kill(t, false);
        if (level.star == 0) {
            t.Find("0").gameObject.SetActive(true);
        } else if (level.star == 3) {
            t.Find("2").gameObject.SetActive(true);
        } else {
            t.Find("1").gameObject.SetActive(true);
            // Boxes in state 1 or 2 pulse without end while their reward is claimable.
            t.DOPunchScale(new Vector3(0.3f, 0.3f, 0f), 2f, 6, 0f).SetLoops(-1);
        }
    }

    private static void UpdateState() {
        starLabel.text = DataLevel.Star.ToString();
        levLock.SetActive(false);
        // The lock badge is reparented under the target point, 50 units below its center, and
        // shows the stars needed.
        if (curLev.unlockStar > 0 && DataLevel.Locked) {
            levLock.SetActive(true);
            Transform point = pointList[targetIndex];
            levLock.transform.SetParent(point);
            levLock.transform.localScale = Vector3.one;
            levLock.transform.localPosition = new Vector3(0, -50);
            levLock.transform.Find("value").GetComponent<Text>().text = curLev.unlockStar.ToString();
        }
    }

    private static void Fade() {
        for (int i = 0; i < mapSize; i++) {
            content.Find("map_" + i).GetComponent<Image>().color = new Color(1, 1, 1, 0);
            content.Find("map_" + i).GetComponent<Image>().DOFade(1, 0.6f).SetUpdate(true);
        }

        Transform t = null;
        // Points from the target onward pop in 0.1 s apart, and indexes divisible by 4 are
        // skipped. With targetIndex 5, point 5 starts at once, 6 at 0.1 s, 7 at 0.2 s, and 8 is
        // left untouched. SetUpdate(true) runs them regardless of Time.timeScale.
        for (int i = targetIndex; i < pointList.Count; i++) {
            if (i % 4 != 0) {
                t = pointList[i];
                t.localScale = Vector3.zero;
                t.DOScale(1f, 0.35f).SetEase(Ease.OutBounce).SetDelay((i - targetIndex) * 0.1f).SetUpdate(true);
            }
        }
    }

    private static void SetFlash() {
        Transform lev = pointList[targetIndex];
        flash.gameObject.SetActive(true);
        flash.transform.SetParent(lev);
        if (curLev.gameMode < 10) {
            flash.transform.localPosition = new Vector2(-4, 0);
        } else {
            flash.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -15);
        }
        // Loops still playing are kept and the flash is only moved; after Close killed them, both
        // restart from scale zero and full white.
        if (tween != null && tween.IsPlaying()) {
            return;
        }
        flash.transform.localScale = Vector3.zero;
        tween = flash.transform.DOScale(new Vector3(2, 2, 1), 1f).SetLoops(-1);
        tweens.Add(tween);
        flash.color = Color.white;
        // tween ends up holding the fade loop, which is the one checked above.
        tween = flash.DOFade(0.1f, 1f).SetLoops(-1);
        tweens.Add(tween);
    }

    private static void ClickLev() {
        // The level id is the number after the first six characters of the clicked object's name.
        string name = EventSystem.current.currentSelectedGameObject.name;
        int id = int.Parse(name.Substring(6));
        Debug.Log("id:" + id);
        DataLevel.SetCurClickLev(id);

        // Clicks beyond the target level are ignored, though SetCurClickLev has already recorded
        // them.
        if (id > targetIndex) {
            return;
        }
        Level lev = DataLevel.GetLevel(id);

        if (lev.gameMode < 10) {
            // Only the target level can be locked; confirming buys the unlock, and LevUnlock then
            // hides the badge.
            if (id == targetIndex && DataLevel.Locked) {
                ViewMsg.Open("20钻石立即解锁", ConfirmUnLock, "提示");
            } else {
                GameAttribute.SetCurLevelID(id);
                Close();
                ViewReady.Open(1);
            }
        } else {
            // Box states 0 and 3 do nothing on click.
            if (lev.star == 0 || lev.star == 3) {
                return;
            }
            if (lev.star == 1) {
                ViewGiftbag.OpenPropFreePack();
            } else if (lev.star == 2) {
                ViewGiftbag.OpenPropRMBPack();
            }
        }
    }

    private static void ConfirmUnLock() {
        DataShop.Buy("DDXZ.And.V1.UnlockLevel1", 0, LevUnlock);
    }

    private static void LevUnlock() {
        levLock.SetActive(false);
    }

    private static void BackToHome() {
        Close();
        ViewHome.Open();
        Environment.Instance.Reset();
    }

    /// <summary>
    /// Kills every tracked flash loop so SetFlash restarts them on the next Open.
    /// </summary>
    private static void Close() {
        for (int i = 0; i < tweens.Count; i++) {
            tweens[i].Kill();
        }
        tweens.Clear();
        panel.SetActive(false);
    }
}
