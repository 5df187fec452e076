/*
 * Purchase tests in two groups. ShopTests plays fresh start-program runs through GameRun, where
 * every payment comes back unpaid, and checks that packs and products show the right content and
 * price but give nothing. ShopPaidTests works on the shared GameFixture of the "Game" collection.
 * It sets ChannelSdk.paid and NetTimeUtil flags, drives the live game with game.Play scripts or
 * direct calls such as DataShop.Buy, and checks counts, levels and diamonds. Because that game
 * carries on between tests, each test saves the values it changes and writes them back in its
 * finally block, closing the views it opened.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Purchases and packs from the start program, where every payment answers unpaid.</summary>
public class ShopTests
{
    /// <summary>
    /// Sms taps the pay box's sms button and waits 0.5 seconds for the answer; Buy taps the open
    /// pack's buy button. Both are shared with ShopPaidTests.
    /// </summary>
    internal const string Sms = "tap ViewPayBox/content/btn_sms\nwait 0.5\n", Buy = "tap ViewGiftbag/pack/btn_buy\nwait 0.5\n";
    /// <summary>
    /// Pt ends with "point_", so appending a level number to it names that map point.
    /// </summary>
    internal const string Map = "tap ViewHome/right/btn_enter_pass\nwait 2\n", Pt = "ViewMap/scroll/viewPort/content/point/point_";
    /// <summary>
    /// Ready opens level 1's ready screen from home. Pay is the start of each payment log line,
    /// which then gives the product name, price, route and result, as in the "GiftPack4 6元 sms:
    /// paid" line checked below.
    /// </summary>
    internal const string Ready = Map + "tap " + Pt + "1\nwait 2\n", Pay = "ChannelSdk.Pay DDXZ.And.V1.";
    /// <summary>
    /// Closes the unpaid message, then the pay box by its background, then the pack, in the order
    /// they are stacked.
    /// </summary>
    const string Dismiss = "tap ViewMsg/content/btn_confirm\ntap ViewPayBox/bg\ntap ViewGiftbag/pack/btn_close\nwait 1\n";

    /// <summary>
    /// Passes only when every part occurs somewhere in the output, in any order.
    /// </summary>
    internal static void Has(string output, params string[] parts) { foreach (string part in parts) Assert.Contains(part, output); }

    /// <summary>
    /// A gift list pack is bought through both pay routes, and each route is answered with an
    /// unpaid message. The pay box is then closed by a tap outside it. The pack is reopened and
    /// bought again, and the canvas is shown to check the order of its views.
    /// </summary>
    [Fact]
    public void PayBoxAnswersUnpaidOnBothButtonsAndClosesOnOutsideTap()
    {
        string output = GameRun.Play(GameRun.Start + "tap ViewHome/right/btn_gift\nwait 1\ntap ViewGiftbag/list/content/item_0\nwait 1\n" + Buy
            + "show ViewPayBox/content\n" + Sms + "show ViewMsg/content/msg\ntap ViewMsg/content/btn_confirm\ntap ViewPayBox/content/btn_channel\n"
            + "wait 0.5\nshow ViewMsg/content/msg\ntap ViewMsg/content/btn_confirm\ntap ViewPayBox/bg\nwait 0.5\nshow ViewPayBox\nshow ViewTitle\n"
            + "tap ViewGiftbag/pack/btn_close\nwait 1\ntap ViewGiftbag/list/content/item_0\nwait 1\n" + Buy + Sms + "show Canvas\n");
        Assert.Contains("content/btn_channel", GameRun.Shown(output, "ViewPayBox/content"));
        Assert.Contains("msg \"支付未成功\"", GameRun.Shown(output, "ViewMsg/content/msg"));
        Assert.Contains("msg \"支付未成功\"", GameRun.Shown(output, "ViewMsg/content/msg", 1));
        Assert.Contains("show: inactive ViewPayBox", GameRun.Shown(output, "ViewPayBox"));
        // Nothing given: the pass pack's 200 diamonds stay out.
        Assert.Contains("diamond/value \"5\"", GameRun.Shown(output, "ViewTitle"));
        // Opened again, the pack stays under its pay box, the message and the tips.
        string[] views = GameRun.Shown(output, "Canvas").Split('\n').Where(l => l.StartsWith("  Canvas/") && !l.Substring(9).Contains('/'))
            .Select(l => l.Trim()).ToArray();
        // Only the last four children are compared, in sibling order.
        Assert.Equal(new[] { "Canvas/ViewGiftbag", "Canvas/ViewPayBox", "Canvas/ViewMsg", "Canvas/ViewWidget" }, views.TakeLast(4));
    }

    /// <summary>
    /// Unpaid purchases of the pass, discount, role, hero and mech packs. Each pack is bought via
    /// sms and dismissed. The test then checks that what offered the pack is still there: the
    /// discount button on home, the unowned hero's price and the mech's stock of 0.
    /// </summary>
    [Fact]
    public void PacksShowContentsAndPriceAndGiveNothingUnpaid()
    {
        string output = GameRun.Play(GameRun.Start + "tap ViewHome/left/btn_pass_pack\nwait 1\nshow ViewGiftbag/pack\ntap ViewGiftbag/pack/btn_close\nwait 1\n"
            + "show ViewGiftbag\ntap ViewHome/left/btn_discount_pack\nwait 1\n" + Buy + Sms + Dismiss + "show ViewHome/left\n" + Map
            + "tap ViewMap/left/gift_role_ld\nwait 1\nshow ViewGiftbag/pack/price\ntap ViewGiftbag/pack/btn_close\nwait 1\n"
            + "tap " + Pt + "1\nwait 2\nshow ViewReady/left\ntap ViewReady/left/btn_left\nwait 1\nshow ViewReady/top/hero_title/price\n"
            + "tap ViewReady/right/btn_start\nwait 1\n" + Buy + Sms + Dismiss + "show ViewReady/top/hero_title/price\ntap ViewReady/right/btn_right\nwait 1\n"
            + "tap ViewReady/right/btn_start\nwait 3\ntap ViewLevelTask/bg\nwait 1\ntap ViewGame/left/powerUp_204\nwait 1\n"
            + "show ViewGiftbag/pack/title\n" + Buy + Sms + Dismiss + "show ViewGame/left\n", GameRun.Save());
        string pass = GameRun.Shown(output, "ViewGiftbag/pack");
        Assert.Contains("item_1/num \"x20000\"", pass);
        Assert.Contains("pack/price \"¥20\"", pass);
        // A pack opened alone closes the whole panel, with no empty list left behind.
        Assert.Contains("show: inactive ViewGiftbag", GameRun.Shown(output, "ViewGiftbag"));
        // The discount button is still on home after the unpaid purchase.
        Assert.Contains("left/btn_discount_pack", GameRun.Shown(output, "ViewHome/left"));
        Assert.Contains("price \"¥25\"", GameRun.Shown(output, "ViewGiftbag/pack/price"));
        // The red paper buttons stay off the ready screen here.
        Assert.DoesNotContain("btn_redpaper", GameRun.Shown(output, "ViewReady/left"));
        // btn_left wrapped to the last, unowned hero. After the unpaid pack its price is still
        // shown, at show index 1.
        Assert.Contains("price \"30元\"", GameRun.Shown(output, "ViewReady/top/hero_title/price", 1));
        Assert.Contains("title \"机甲召唤礼包\"", GameRun.Shown(output, "ViewGiftbag/pack/title"));
        string hud = GameRun.Shown(output, "ViewGame/left");
        // With a stock of 0 and doubleBlack off, the mech power-up shows no price tag, only its
        // count.
        Assert.DoesNotContain("powerUp_204/price", hud);
        Assert.Contains("powerUp_204/value \"0\"", hud);
    }

    /// <summary>
    /// The legendary panel's rmb upgrade for item 100 asks for payment, and the unpaid answer
    /// leaves its progress at 0 of 10.
    /// </summary>
    [Fact]
    public void TargetedProductsStayUnboughtUnpaid()
    {
        string item = "ViewLegendary/panel/scroll/viewPort/content/item_100";
        string output = GameRun.Play(GameRun.Start + "tap ViewHome/right/btn_legendary\nwait 1\ntap " + item + "/btn_rmb_upgrade\nwait 0.5\n"
            + Sms + Dismiss + "show " + item + "/progress_bg\n");
        Assert.Contains(Pay + "FullProp1 6元 sms: unpaid", output);
        Assert.Contains("value \"0/10\"", GameRun.Shown(output, item + "/progress_bg"));
    }

    /// <summary>
    /// The save records one purchase of GiftPack6, so home hides the discount button and the fight
    /// pack opens in its free form. Buying it logs no payment. The next run on the same save offers
    /// the paid version at ¥6, so the free take was written to the save.
    /// </summary>
    [Fact]
    public void FreeProductIsGivenWithoutPayingAndItsBuyCountIsSaved()
    {
        string save = GameRun.Save(("localDataShop", "{\"DDXZ.And.V1.GiftPack6\":1}"));
        // startFight on the map opens the fight pack directly.
        string fight = Map + "tap ViewMap/right/startFight\nwait 1\nshow ViewGiftbag/pack\n";
        string first = GameRun.Play(GameRun.Start + "show ViewHome/left\n" + fight + Buy, save);
        Assert.DoesNotContain("btn_discount_pack", first);
        Assert.DoesNotContain("ChannelSdk.Pay", first);
        Assert.Contains("title \"免费出战礼包\"", first);
        string second = GameRun.Play(GameRun.Start + fight, save);
        Has(second, "title \"出战礼包\"", "price \"¥6\"");
    }
}

/// <summary>Paid purchases and operator switches in the shared game; each test puts back what it changed.</summary>
[Collection("Game")]
public class ShopPaidTests
{
    /// <summary>
    /// The shared game from the "Game" collection keeps its state between tests, so each test
    /// restores what it changes.
    /// </summary>
    readonly GameFixture game;
    public ShopPaidTests(GameFixture game) { this.game = game; }

    /// <summary>
    /// The same script steps as in ShopTests; log lines are matched by the product name appended to
    /// Pay.
    /// </summary>
    const string Sms = ShopTests.Sms, Buy = ShopTests.Buy, Pay = ShopTests.Pay;
    static void Has(string output, params string[] parts) => ShopTests.Has(output, parts);
    /// <summary>
    /// Looks up a shop item by the part of its id after the common prefix.
    /// </summary>
    static ShopItem Item(string name) => DataShop.GetShopItem("DDXZ.And.V1." + name);
    static GameObject Find(string path) => Engine.Find(path);
    /// <summary>
    /// Writes 1 or 0 into DataLevel's non-public static field "locked", which is read back through
    /// DataLevel.Locked. If the field does not exist, GetField returns null and the call throws.
    /// </summary>
    static void SetLocked(bool value) => typeof(DataLevel).GetField("locked", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value ? 1 : 0);

    /// <summary>
    /// With payments answered paid and the spring sale on, three home packs are bought: a gift list
    /// pack via sms, the discount pack via channel and the spring pack via sms. The test checks
    /// power-up 203's count, the buy count and its saved JSON, the diamonds, and that both one-off
    /// pack buttons have left home.
    /// </summary>
    [Fact]
    public void PaidHomePacksGiveCountAndRunTheCallback()
    {
        ShopItem pack = Item("GiftPack4"), hot = Item("GiftPack6"), spring = Item("Diamond3");
        int count = pack.buyCount, hotCount = hot.buyCount, springCount = spring.buyCount;
        int magnets = DataPowerUp.GetPowerUp(203).num, diamond = Player.Diamond;
        // CheckSpringPack reads springSale, so the flag must be set before the call that shows the
        // spring pack button.
        ChannelSdk.paid = NetTimeUtil.springSale = true;
        try
        {
            ViewHome.CheckSpringPack();
            string output = game.Play("tap ViewHome/right/btn_gift\nwait 1\ntap ViewGiftbag/list/content/item_3\nwait 1\n" + Buy + Sms
                + "tap ViewGiftbag/list/btn_close\nwait 1\ntap ViewHome/left/btn_discount_pack\nwait 1\n" + Buy
                + "tap ViewPayBox/content/btn_channel\nwait 0.5\ntap ViewHome/right/btn_spring_pack\nwait 1\n" + Buy + Sms + "show ViewHome\nshow ViewPayBox\n");
            Has(output, Pay + "GiftPack4 6元 sms: paid", Pay + "Diamond3 10元 sms: paid");
            // Two of the packs each add 5 of power-up 203.
            Assert.Equal(magnets + 5 + 5, DataPowerUp.GetPowerUp(203).num);
            Assert.Equal(count + 1, pack.buyCount);
            // The buy count is saved in the localDataShop JSON, keyed by the full product id.
            Assert.Contains("\"DDXZ.And.V1.GiftPack4\":" + (count + 1), PlayerPrefs.GetString("localDataShop"));
            // The packs add 60 and 120 diamonds.
            Assert.Equal(diamond + 60 + 120, Player.Diamond);
            // After keeps only the log that follows the final home show, so earlier home blocks
            // are not checked.
            string home = GameRun.After(output, "> show ViewHome");
            Assert.DoesNotContain("btn_discount_pack", home);
            Assert.DoesNotContain("btn_spring_pack", home);
            Assert.Contains("show: inactive ViewPayBox", home);
        }
        finally
        {
            ChannelSdk.paid = NetTimeUtil.springSale = false;
            hot.buyCount = hotCount;
            spring.buyCount = springCount;
            // The discount button comes back only if the pack had no purchases before the test,
            // matching the free product test, where a count of 1 hides it.
            Find("ViewHome/left/btn_discount_pack").SetActive(hotCount < 1);
            // Called again with springSale cleared, so the spring pack button follows the restored
            // flag.
            ViewHome.CheckSpringPack();
        }
    }

    /// <summary>
    /// With payments answered paid and black week on, hero 1's role pack is bought from the ready
    /// screen. The run on hero 0 then buys the pass pack from the level task box and a mech pack
    /// from the HUD. Next, doubleBlack lets power-up 302 be bought straight from the HUD. Finally
    /// the mech is used, a revive is bought, and the hp bar widths are compared with those taken
    /// before the mech.
    /// </summary>
    [Fact]
    public void PaidRolePackHudPacksAndReviveTakeEffect()
    {
        HeroInfo hero = DataHero.GetHero(1);
        PowerUp mecha = DataPowerUp.GetPowerUp(204), skill = DataPowerUp.GetPowerUp(302);
        int mechaNum = mecha.num, skillNum = skill.num, diamond = Player.Diamond, phy = Player.Phy;
        // Both stocks start at 0, so the HUD offers packs for them.
        mecha.num = skill.num = 0;
        ChannelSdk.paid = NetTimeUtil.isBlack = true;
        try
        {
            string output = game.Play(ShopTests.Ready + "tap ViewReady/right/btn_right\nwait 1\ntap ViewReady/right/btn_start\nwait 1\n" + Buy + Sms
                + "show ViewReady/top/hero_title\ntap ViewReady/left/btn_left\nwait 1\ntap ViewReady/right/btn_start\nwait 3\n"
                + "tap ViewLevelTask/content/buy\nwait 0.5\n" + Sms + "tap ViewGame/left/powerUp_204\nwait 1\n" + Buy + Sms + "show ViewGame/left\n");
            Assert.True(hero.IsOwn);
            // The bought hero now shows an empty price.
            Assert.Contains("hero_title/price \"\"", output);
            // Black week: the level task sells the pass pack, and the run goes on after it.
            Assert.Contains(Pay + "GiftPack3 20元 sms: paid", output);
            Assert.Equal(diamond + 200, Player.Diamond);
            // A timeScale of 1 means the pack did not leave the run paused.
            Assert.Equal(1f, Time.timeScale);
            Assert.Contains("powerUp_204/value \"5\"", output);

            // doubleBlack: zero stock shows the price tag and buys directly.
            NetTimeUtil.doubleBlack = true;
            output = game.Play("tap ViewGame/left/powerUp_302\nwait 0.5\nshow ViewGiftbag\n" + Sms + "show ViewGame/left\n");
            Has(output, "show: inactive ViewGiftbag", Pay + "UniqueSkill1 2元 sms: paid", "powerUp_302/value \"5\"");

            // After the mech, a revive gives the hp of the hero's own form.
            static float Width(string path) => Find("ViewGame/top_left/" + path).GetComponent<RectTransform>().sizeDelta.x;
            // Width reads the width of a part of the hp bar; the whole bar and its fill are taken
            // before the mech as reference.
            float full = Width("hp/value"), max = Width("hp");
            game.Play("tap ViewGame/left/powerUp_204\nwait 8.5\n");
            // Raised directly, with the tip text that the pack then shows.
            ViewGame.ShowReviveDialog("还差10米");
            output = game.Play("wait 1.5\nshow ViewGiftbag/pack/tip\n" + Buy + Sms + "show ViewGiftbag\n");
            Has(output, "tip \"还差10米\"", Pay + "Revive1 2元 sms: paid");
            // Both widths equal their pre-mech values, so the revive restored the hero's own hp
            // bar.
            Assert.Equal(max, Width("hp"));
            Assert.Equal(full, Width("hp/value"));
            Assert.Contains("show: inactive ViewGiftbag", output);
            Assert.Equal(1f, Time.timeScale);
        }
        finally
        {
            ChannelSdk.paid = NetTimeUtil.isBlack = NetTimeUtil.doubleBlack = false;
            // Leaves the run through the pause dialog before the values below are written back.
            game.Play("tap ViewGame/top_left/btn_pause\nwait 0.5\ntap ViewGame/dialogs/pause_dialog/btn_quit\nwait 2\n");
            hero.isOwn = 0;
            mecha.num = mechaNum;
            skill.num = skillNum;
            // ModifyPhy takes a change rather than a value, so the difference is passed: a phy of
            // 8 before and 7 now gives +1.
            Player.ModifyPhy(phy - Player.Phy);
        }
    }

    /// <summary>
    /// Calls DataShop.Buy directly, first unpaid and then paid for three products. The third
    /// argument chooses the target: power-up 203 for FullProp1, hero 0 for FullADV1 and hero 2 for
    /// Role2. The callback counts the purchases that went through.
    /// </summary>
    [Fact]
    public void EachProductActsOnItsTargetOnlyWhenPaid()
    {
        PowerUp magnet = DataPowerUp.GetPowerUp(203), hp = DataPowerUp.GetPowerUp(100);
        HeroInfo h0 = DataHero.GetHero(0), h2 = DataHero.GetHero(2);
        int magnetLv = magnet.level, hpLv = hp.level, calls = 0;
        // Hero 0's levels are bytes; lv only serves the check that FullADV1 leaves the hero level
        // alone.
        byte lv = h0.level, hpl = h0.hpLevel, atk = h0.atkLevel, sc = h0.scoreLevel;
        try
        {
            DataShop.Buy("DDXZ.And.V1.FullProp1", false, 203, () => calls++);
            Assert.Equal(magnetLv, magnet.level);
            // The unpaid answer leaves a message box, which this script shows and closes.
            Assert.Contains("msg \"支付未成功\"", game.Play("show ViewMsg/content/msg\ntap ViewMsg/content/btn_confirm\n"));

            ChannelSdk.paid = true;
            DataShop.Buy("DDXZ.And.V1.FullProp1", true, 203, () => calls++);
            Assert.Equal(10, magnet.level);
            // Only the targeted power-up moves to level 10; power-up 100 keeps its level.
            Assert.Equal(hpLv, hp.level);
            DataShop.Buy("DDXZ.And.V1.FullADV1", false, 0, () => calls++);
            // FullADV1 raises the hp, attack and score levels to 10 but not the hero level.
            Assert.Equal(new byte[] { 10, 10, 10, lv }, new[] { h0.hpLevel, h0.atkLevel, h0.scoreLevel, h0.level });
            DataShop.Buy("DDXZ.And.V1.Role2", true, 2, () => calls++);
            Assert.True(h2.IsOwn);
            // The three paid purchases ran the callback; the unpaid one did not.
            Assert.Equal(3, calls);
        }
        finally
        {
            ChannelSdk.paid = false;
            magnet.level = magnetLv;
            h0.hpLevel = hpl; h0.atkLevel = atk; h0.scoreLevel = sc;
            h2.isOwn = 0;
        }
    }

    /// <summary>
    /// With payments answered paid, black week on and ChannelSdk.simType at 1, the test buys a
    /// legendary upgrade, the unlock of a locked target level and a map box's star pack. It then
    /// checks the hero price styling and the black-week full-level product on the ready screen.
    /// </summary>
    [Fact]
    public void TargetedProductsAndMapBoxFromTheirViews()
    {
        HeroInfo h0 = DataHero.GetHero(0);
        PowerUp atk = DataPowerUp.GetPowerUp(101);
        Level box = DataLevel.GetLevel(4);
        int atkLv = atk.level, diamond = Player.Diamond, star = box.star;
        byte lv = h0.level;
        bool locked = DataLevel.Locked;
        ChannelSdk.paid = NetTimeUtil.isBlack = true;
        ChannelSdk.simType = 1;
        try
        {
            string output = game.Play("tap ViewHome/right/btn_legendary\nwait 1\ntap ViewLegendary/panel/scroll/viewPort/content/item_101/btn_rmb_upgrade\n"
                + "wait 0.5\n" + Sms + "tap ViewLegendary/btn_close\nwait 1\n");
            Assert.Contains(Pay + "FullPropDiamond 8元 sms: paid", output);
            Assert.Equal(10, atk.level);
            // The upgrade raised power-up 101 to 10 and also added 20 diamonds.
            Assert.Equal(diamond + 20, Player.Diamond);

            // Forces the level lock so the target point asks for the unlock payment.
            SetLocked(true);
            output = game.Play(ShopTests.Map + $"tap {ShopTests.Pt}{DataLevel.TargetLevID}\nwait 1\nshow ViewMsg/content/msg\ntap ViewMsg/content/btn_confirm\nwait 0.5\n"
                + Sms);
            Has(output, "msg \"20钻石立即解锁\"", Pay + "UnlockLevel1 2元 sms: paid");
            Assert.False(DataLevel.Locked);
            // The clicked level and a star count of 2 set up box 4 before OpenPropRMBPack opens
            // its pack directly; the paid pack raises it to 3.
            DataLevel.SetCurClickLev(4);
            box.star = 2;
            ViewGiftbag.OpenPropRMBPack();
            Assert.Contains("point_4/2", game.Play("wait 1\n" + Buy + Sms + $"show {ShopTests.Pt}4\ntap {ShopTests.Pt}1\nwait 2\ntap ViewReady/right/btn_right\nwait 1\n"));
            Assert.Equal(3, box.star);
            // Black week: the unowned hero's price is faint; the owned hero below level 25 sells its full level.
            Assert.Equal(0.2f, Find("ViewReady/top/hero_title/price").GetComponent<Text>().color.a, 3);
            // btn_left moves back to the owned hero 0, whose bottom bar lists btn_black_up.
            output = game.Play("tap ViewReady/left/btn_left\nwait 1\nshow ViewReady/bottom\ntap ViewReady/bottom/btn_black_up\nwait 0.5\n" + Sms + "show ViewReady/bottom\n");
            Assert.Contains("bottom/btn_black_up", GameRun.Shown(output, "ViewReady/bottom"));
            Assert.Contains(Pay + "FullLevel2 20元 sms: paid", output);
            Assert.Equal(25, h0.level);
            // After the paid FullLevel2, the last bottom show no longer lists btn_black_up.
            Assert.DoesNotContain("btn_black_up", GameRun.After(output, "> show ViewReady/bottom"));
        }
        finally
        {
            ChannelSdk.paid = NetTimeUtil.isBlack = false;
            ChannelSdk.simType = 0;
            atk.level = atkLv;
            h0.level = lv;
            box.star = star;
            SetLocked(locked);
            // Closes the ready screen and the map that the test opened.
            game.Play("tap ViewReady/left/btn_close\nwait 1\ntap ViewMap/left/btn_close\nwait 1\n");
        }
    }

    /// <summary>
    /// With payments answered paid and red papers on, the small and large red papers are bought via
    /// sms and channel. A free one is then opened and claimed, and finally the chance paths are
    /// sampled.
    /// </summary>
    [Fact]
    public void RedPapersOpenByButtonOrChanceAndGiveDiamonds()
    {
        int diamond = Player.Diamond;
        ChannelSdk.paid = NetTimeUtil.redpaperIconShow = true;
        NetTimeUtil.redpaperType = 1;
        try
        {
            string output = game.Play(ShopTests.Ready + "show ViewReady/left\ntap ViewReady/left/btn_redpaper_s\nwait 0.5\nshow ViewRedPaper/redPaper\n"
                + "tap ViewRedPaper/redPaper/btn_buy\nwait 0.5\n" + Sms + "show ViewRedPaper\ntap ViewReady/left/btn_redpaper_l\nwait 0.5\n"
                + "tap ViewRedPaper/redPaper/btn_buy\nwait 0.5\ntap ViewPayBox/content/btn_channel\nwait 0.5\n");
            Assert.Contains("left/btn_redpaper_l", GameRun.Shown(output, "ViewReady/left"));
            Assert.Contains("redPaper/price \"2元购买\"", GameRun.Shown(output, "ViewRedPaper/redPaper"));
            // A red paper offered for payment shows no diamond child.
            Assert.DoesNotContain("redPaper/diamond", output);
            Has(output, Pay + "RedPaper2 2元 sms: paid", Pay + "RedPaper3 20元 channel: paid");
            // The small and large papers give 25 and 400 diamonds.
            Assert.Equal(diamond + 25 + 400, Player.Diamond);

            ViewRedPaper.OpenFree();
            output = game.Play("show ViewRedPaper/redPaper/price\ntap ViewRedPaper/redPaper/btn_buy\nwait 0.5\n");
            Assert.Contains("price \"免费领取\"", output);
            Assert.DoesNotContain("ChannelSdk.Pay", output);
            // The free paper adds 5 more: 25 + 400 + 5 = 430.
            Assert.Equal(diamond + 430, Player.Diamond);

            GameObject panel = Find("ViewRedPaper");
            NetTimeUtil.redpaperType = 0;
            // With redpaperType 0, a hundred rounds of pass and fail calls never open the panel.
            for (int i = 0; i < 100; i++) { ViewRedPaper.OpenGamePass(1); ViewRedPaper.OpenGameFail(); }
            Assert.False(panel.activeSelf);
            NetTimeUtil.redpaperType = 1;
            // With type 1 the fail path may open the panel. The loop stops at the first opening,
            // so the test relies on the panel opening within 100 calls.
            for (int i = 0; i < 100 && !panel.activeSelf; i++) ViewRedPaper.OpenGameFail();
            Assert.True(panel.activeSelf);
        }
        finally
        {
            ChannelSdk.paid = NetTimeUtil.redpaperIconShow = false;
            NetTimeUtil.redpaperType = 0;
            // Closes the red paper, the ready screen and the map, in that order.
            game.Play("tap ViewRedPaper/btn_close\ntap ViewReady/left/btn_close\nwait 1\ntap ViewMap/left/btn_close\nwait 1\n");
        }
    }
}
