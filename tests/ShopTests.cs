using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Purchases, packs, red papers and operator switches from the start program, where every payment
/// answers unpaid.
/// </summary>
public class ShopTests
{
    internal const string Sms = "tap ViewPayBox/content/btn_sms\nwait 0.5\n";
    internal const string Map = "tap ViewHome/right/btn_enter_pass\nwait 2\n";
    internal const string Ready = Map + "tap ViewMap/scroll/viewPort/content/point/point_1\nwait 2\n";
    internal const string Buy = "tap ViewGiftbag/pack/btn_buy\nwait 0.5\n";
    const string Dismiss = "tap ViewMsg/content/btn_confirm\ntap ViewPayBox/bg\ntap ViewGiftbag/pack/btn_close\nwait 1\n";

    static string Save(params (string key, string value)[] prefs)
    {
        var s = new Dictionary<string, string> { ["localDataGuide"] = "11", ["signDate"] = System.DateTime.Now.ToString("yyyyMMdd") };
        foreach (var (key, value) in prefs) s[key] = value;
        string dir = GameRun.NewSave();
        File.WriteAllText(Path.Combine(dir, "prefs.json"), JsonSerializer.Serialize(new { s, i = new { }, f = new { } }));
        return dir;
    }

    [Fact]
    public void PayBoxAnswersUnpaidOnBothButtonsAndClosesOnOutsideTap()
    {
        string output = GameRun.Play(GameRun.Start + "tap ViewHome/right/btn_gift\nwait 1\ntap ViewGiftbag/list/content/item_0\nwait 1\n"
            + Buy + "show ViewPayBox\n" + Sms + "show ViewMsg/content/msg\ntap ViewPayBox/content/btn_channel\nwait 0.5\n"
            + "tap ViewPayBox/bg\nwait 0.5\nshow ViewPayBox\nshow ViewTitle/content/diamond\n");
        Assert.Contains("ViewPayBox/content/btn_channel", GameRun.After(output, "> show ViewPayBox\nViewPayBox"));
        Assert.Contains("ChannelSdk.Pay DDXZ.And.V1.GiftPack3 20元 sms: unpaid", output);
        Assert.Contains("ChannelSdk.Pay DDXZ.And.V1.GiftPack3 20元 channel: unpaid", output);
        Assert.Contains("msg \"支付未成功\"", output);
        Assert.Contains("show: inactive ViewPayBox", output);
        Assert.Contains("diamond/value \"5\"", GameRun.After(output, "> show ViewTitle"));
    }

    [Fact]
    public void HomeAndMapPacksShowContentsAndPrice()
    {
        string output = GameRun.Play(GameRun.Start + "tap ViewHome/left/btn_pass_pack\nwait 1\nshow ViewGiftbag\ntap ViewGiftbag/pack/btn_close\nwait 1\nshow ViewGiftbag\n"
            + "tap ViewHome/left/btn_discount_pack\nwait 1\nshow ViewGiftbag/pack\n" + Buy + Sms + Dismiss + "show ViewHome/left\n" + Map
            + "tap ViewMap/left/gift_prop\nwait 1\nshow ViewGiftbag/pack\ntap ViewGiftbag/pack/btn_close\nwait 1\n"
            + "tap ViewMap/left/gift_role_ld\nwait 1\nshow ViewGiftbag/pack\n");
        string pass = GameRun.After(output, "> show ViewGiftbag\n");
        Assert.Contains("pack/title \"通行证礼包\"", output);
        Assert.Contains("item_1/num \"x20000\"", output);
        // A pack opened alone closes the whole panel, with no empty list left behind.
        Assert.Contains("show: inactive ViewGiftbag", pass);
        Assert.Contains("pack/title \"限时折扣礼包\"", output);
        Assert.Contains("ChannelSdk.Pay DDXZ.And.V1.GiftPack6 6元 sms: unpaid", output);
        Assert.Contains("left/btn_discount_pack", GameRun.After(output, "> show ViewHome/left"));
        Assert.Contains("pack/title \"道具礼包\"", output);
        Assert.Contains("item_3/num \"x3\"", output);
        string role = GameRun.After(output, "> show ViewGiftbag/pack");
        Assert.Contains("pack/price \"¥25\"", role);
    }

    [Fact]
    public void ReadyRolePackAndHudPacksOpenUnpaid()
    {
        string output = GameRun.Play(GameRun.Start + Ready + "tap ViewReady/left/btn_left\nwait 1\nshow ViewReady/top/hero_title\n"
            + "tap ViewReady/right/btn_start\nwait 1\nshow ViewGiftbag/pack\n" + Buy + Sms + Dismiss + "show ViewReady/top/hero_title\n"
            + "tap ViewReady/right/btn_right\nwait 1\ntap ViewReady/right/btn_start\nwait 3\ntap ViewLevelTask/bg\nwait 1\n"
            + "tap ViewGame/left/powerUp_204\nwait 1\nshow ViewGiftbag/pack\n" + Buy + Sms + Dismiss + "show ViewGame/left\n");
        Assert.Contains("price \"30元\"", output);
        Assert.Contains("pack/price \"¥30\"", output);
        Assert.Contains("ChannelSdk.Pay DDXZ.And.V1.Role3 30元 sms: unpaid", output);
        Assert.Contains("hero_title/price \"30元\"", GameRun.After(output, "> show ViewReady/top/hero_title"));
        Assert.Contains("pack/title \"机甲召唤礼包\"", output);
        Assert.Contains("ChannelSdk.Pay DDXZ.And.V1.GiftPack2 2元 sms: unpaid", output);
        string hud = GameRun.After(output, "> show ViewGame/left");
        Assert.Contains("powerUp_204/value \"0\"", hud);
        Assert.DoesNotContain("price", hud);
    }

    [Fact]
    public void MapBoxFreeIsGivenAndPaidBoxStaysUnpaid()
    {
        const string box = "ViewMap/scroll/viewPort/content/point/point_8";
        string output = GameRun.Play(GameRun.Start + Map + $"tap {box}\nwait 1\nshow ViewGiftbag/pack/price\n" + Buy
            + $"show ViewTitle/content/coin\ntap {box}\nwait 1\nshow ViewGiftbag/pack/title\n" + Buy + Sms + Dismiss + $"show {box}\n",
            Save(("targetLevID", "8"), ("localDataLev", "3&3&3&3&3&3&3&3&1")));
        Assert.Contains("price \"免费\"", output);
        Assert.Contains("coin/value \"2000\"", output);
        Assert.Contains("title \"关卡宝箱\"", output);
        Assert.Contains("ChannelSdk.Pay DDXZ.And.V1.PropRMB 2元 sms: unpaid", output);
        Assert.Contains("point_8/1", GameRun.After(output, $"> show {box}"));
    }

    [Fact]
    public void TargetedProductsStayUnboughtUnpaid()
    {
        const string lev = "ViewMap/scroll/viewPort/content/point/point_5";
        string output = GameRun.Play(GameRun.Start + "tap ViewHome/right/btn_legendary\nwait 1\n"
            + "tap ViewLegendary/panel/scroll/viewPort/content/item_100/btn_rmb_upgrade\nwait 0.5\n" + Sms + Dismiss
            + "show ViewLegendary/panel/scroll/viewPort/content/item_100/progress_bg\ntap ViewLegendary/btn_close\nwait 1\n"
            + Map + $"tap {lev}\nwait 1\nshow ViewMsg/content/msg\ntap ViewMsg/content/btn_confirm\nwait 0.5\n"
            + "tap ViewPayBox/content/btn_channel\nwait 0.5\n" + Dismiss + $"show {lev}\n",
            Save(("targetLevID", "5"), ("levlocked", "1"), ("localDataLev", "0&1&1&1&3")));
        Assert.Contains("ChannelSdk.Pay DDXZ.And.V1.FullProp1 6元 sms: unpaid", output);
        Assert.Contains("value \"0/10\"", output);
        Assert.Contains("msg \"20钻石立即解锁\"", output);
        Assert.Contains("ChannelSdk.Pay DDXZ.And.V1.UnlockLevel1 2元 channel: unpaid", output);
        Assert.Contains("point_5/lock", GameRun.After(output, $"> show {lev}"));
    }

    [Fact]
    public void FreeProductIsGivenWithoutPayingAndItsBuyCountIsSaved()
    {
        string save = Save(("localDataShop", "{\"DDXZ.And.V1.GiftPack6\":1}"));
        string fight = Map + "tap ViewMap/right/startFight\nwait 1\nshow ViewGiftbag/pack\n";
        string first = GameRun.Play(GameRun.Start + "show ViewHome/left\n" + fight + Buy + "show ViewGiftbag\n", save);
        Assert.DoesNotContain("btn_discount_pack", GameRun.After(first, "> show ViewHome/left"));
        Assert.Contains("title \"免费出战礼包\"", first);
        Assert.DoesNotContain("ChannelSdk.Pay", first);
        Assert.Contains("show: inactive ViewGiftbag", first);
        string second = GameRun.Play(GameRun.Start + fight, save);
        Assert.Contains("title \"出战礼包\"", second);
        Assert.Contains("price \"¥6\"", second);
    }
}

/// <summary>Paid purchases and operator switches, in the shared in-process game.</summary>
[Collection("Game")]
public class ShopPaidTests
{
    readonly GameFixture game;
    public ShopPaidTests(GameFixture game) { this.game = game; }

    static ShopItem Item(string name) => DataShop.GetShopItem("DDXZ.And.V1." + name);
    static GameObject Find(string path) => Engine.Find(path);
    static void SetLocked(int value) => typeof(DataLevel).GetField("locked", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);

    [Fact]
    public void PaidHomePacksGiveCountAndRunTheCallback()
    {
        ShopItem pack = Item("GiftPack4"), hot = Item("GiftPack6"), spring = Item("Diamond3");
        int count = pack.buyCount, hotCount = hot.buyCount, springCount = spring.buyCount;
        int magnets = DataPowerUp.GetPowerUp(203).num, diamond = Player.Diamond;
        ChannelSdk.paid = true;
        NetTimeUtil.springSale = true;
        try
        {
            ViewHome.CheckSpringPack();
            string output = game.Play("tap ViewHome/right/btn_gift\nwait 1\ntap ViewGiftbag/list/content/item_3\nwait 1\n" + ShopTests.Buy + ShopTests.Sms
                + "show ViewGiftbag\ntap ViewGiftbag/list/btn_close\nwait 1\ntap ViewHome/left/btn_discount_pack\nwait 1\n" + ShopTests.Buy
                + "tap ViewPayBox/content/btn_channel\nwait 0.5\ntap ViewHome/right/btn_spring_pack\nwait 1\nshow ViewGiftbag/pack/title\n"
                + ShopTests.Buy + ShopTests.Sms + "show ViewHome\nshow ViewPayBox\n");
            Assert.Contains("ChannelSdk.Pay DDXZ.And.V1.GiftPack4 6元 sms: paid", output);
            // 5 magnets from the prop pack and 5 from the discount pack.
            Assert.Equal(magnets + 10, DataPowerUp.GetPowerUp(203).num);
            Assert.Equal(count + 1, pack.buyCount);
            Assert.Contains("\"DDXZ.And.V1.GiftPack4\":" + (count + 1), PlayerPrefs.GetString("localDataShop"));
            string list = GameRun.After(output, "> show ViewGiftbag\n").Split("> tap")[0];
            Assert.Contains("ViewGiftbag/list", list);
            Assert.DoesNotContain("pack/title", list);
            Assert.Contains("title \"钻石礼包\"", output);
            Assert.Equal(diamond + 60 + 120, Player.Diamond);
            string home = GameRun.After(output, "> show ViewHome");
            Assert.DoesNotContain("btn_discount_pack", home);
            Assert.DoesNotContain("btn_spring_pack", home);
            Assert.Contains("show: inactive ViewPayBox", home);
        }
        finally
        {
            ChannelSdk.paid = false;
            NetTimeUtil.springSale = false;
            hot.buyCount = hotCount;
            spring.buyCount = springCount;
            Find("ViewHome/left/btn_discount_pack").SetActive(hotCount < 1);
            ViewHome.CheckSpringPack();
        }
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void PaidRolePackHudPacksAndReviveTakeEffect()
    {
        HeroInfo hero = DataHero.GetHero(1);
        PowerUp mecha = DataPowerUp.GetPowerUp(204), skill = DataPowerUp.GetPowerUp(302);
        int mechaNum = mecha.num, skillNum = skill.num, revives = Item("Revive1").buyCount, diamond = Player.Diamond, phy = Player.Phy;
        mecha.num = skill.num = 0;
        ChannelSdk.paid = true;
        NetTimeUtil.isBlack = true;
        try
        {
            string output = game.Play(ShopTests.Ready + "tap ViewReady/right/btn_right\nwait 1\ntap ViewReady/right/btn_start\nwait 1\n"
                + ShopTests.Buy + ShopTests.Sms + "show ViewReady/top/hero_title\ntap ViewReady/left/btn_left\nwait 1\n"
                + "tap ViewReady/right/btn_start\nwait 3\nshow ViewLevelTask/content\ntap ViewLevelTask/content/buy\nwait 0.5\n" + ShopTests.Sms
                + "tap ViewGame/left/powerUp_204\nwait 1\n" + ShopTests.Buy + ShopTests.Sms + "show ViewGame/left\n");
            Assert.True(hero.IsOwn);
            Assert.Contains("hero_title/price \"\"", output);
            // Black week: the level task sells the pass pack, and the run goes on after it.
            Assert.Contains("ChannelSdk.Pay DDXZ.And.V1.GiftPack3 20元 sms: paid", output);
            Assert.Equal(diamond + 200, Player.Diamond);
            Assert.Equal(1f, Time.timeScale);
            Assert.Contains("powerUp_204/value \"5\"", GameRun.After(output, "> show ViewGame/left"));

            // doubleBlack: zero stock shows the price tag and buys directly.
            NetTimeUtil.doubleBlack = true;
            output = game.Play("tap ViewGame/left/powerUp_302\nwait 0.5\nshow ViewGiftbag\n" + ShopTests.Sms + "show ViewGame/left\n");
            Assert.Contains("show: inactive ViewGiftbag", output);
            Assert.Contains("ChannelSdk.Pay DDXZ.And.V1.UniqueSkill1 2元 sms: paid", output);
            string hud = GameRun.After(output, "> show ViewGame/left");
            Assert.Contains("powerUp_302/value \"5\"", hud);
            Assert.DoesNotContain("powerUp_302/price", hud);
            Assert.DoesNotContain("powerUp_204/price", hud);

            ViewGame.ShowReviveDialog("还差10米");
            output = game.Play("wait 1.5\nshow ViewGiftbag/pack/tip\n" + ShopTests.Buy + ShopTests.Sms + "show ViewGiftbag\n");
            Assert.Contains("tip \"还差10米\"", output);
            Assert.Contains("ChannelSdk.Pay DDXZ.And.V1.Revive1 2元 sms: paid", output);
            Assert.Equal(revives + 1, Item("Revive1").buyCount);
            Assert.Contains("show: inactive ViewGiftbag", output);
            Assert.Equal(1f, Time.timeScale);
        }
        finally
        {
            ChannelSdk.paid = false;
            NetTimeUtil.isBlack = NetTimeUtil.doubleBlack = false;
            game.Play("tap ViewGame/top_left/btn_pause\nwait 0.5\ntap ViewGame/dialogs/pause_dialog/btn_quit\nwait 2\n");
            hero.isOwn = 0;
            mecha.num = mechaNum;
            skill.num = skillNum;
            Player.ModifyPhy(phy - Player.Phy);
        }
        Assert.True(Find("ViewHome").activeSelf);
    }
}
