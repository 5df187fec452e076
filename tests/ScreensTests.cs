/*
 * Each test builds a text script of tap, key, wait and show steps and hands it with a save to
 * GameRun.Play, then checks the log that comes back. GameRun.Save makes the save, and GameRun.Pref
 * reads a key from it once the run is over. GameRun.Shown picks out the block printed by a show
 * step, counting repeated shows of the same path from 0. Most scripts begin with GameRun.Start,
 * and the helpers below add the steps that reach the level map and its points. No fixture is
 * shared, so state passes from one run to the next only through a save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// Start and exit, home, level map, ready screen and message boxes, played from the start program.
/// </summary>
public class ScreensTests
{

    /// <summary>
    /// Taps the home screen's enter-pass button, then waits 2 seconds so the level map is open
    /// before the next step.
    /// </summary>
    const string Map = "tap ViewHome/right/btn_enter_pass\nwait 2\n";
    /// <summary>
    /// Parent path of the map's level points; a point is named by appending "/point_" and its
    /// number.
    /// </summary>
    const string Points = "ViewMap/scroll/viewPort/content/point";
    /// <summary>
    /// One step per point: Point(6) gives a tap on .../point/point_6 followed by a 1-second wait.
    /// </summary>
    static string Point(int i) => "tap " + Points + "/point_" + i + "\nwait 1\n";
    /// <summary>
    /// Builds the "localDataLev" value: one star count per level, joined by "&amp;" and padded with
    /// "&amp;0" to 16 entries. Stars(0, 3, 2) gives "0&amp;3&amp;2" followed by thirteen "&amp;0".
    /// More than 16 counts makes the Repeat count negative, and Enumerable.Repeat rejects that with
    /// an exception.
    /// </summary>
    static string Stars(params int[] stars) => string.Join("&", stars) + string.Concat(System.Linq.Enumerable.Repeat("&0", 16 - stars.Length));
    /// <summary>
    /// TitlePath is also passed to Shown, so each Title step can be matched by its index.
    /// </summary>
    const string TitlePath = "ViewReady/top/hero_title", Title = "show " + TitlePath + "\n";

    /// <summary>
    /// The run starts from the load screen itself rather than GameRun.Start. Escape raises a quit
    /// box, which is closed first. The shop is then opened and closed so that home opens again, and
    /// a second Escape is confirmed, which ends the run.
    /// </summary>
    [Fact]
    public void StartLeadsHomeEscapeAsksToQuitAndKeyKStartsANewDay()
    {
        // The free-draw flag starts at "1" in the save, and Pref reads it again after the run.
        string save = GameRun.Save(("luckDrawHasFree", "1"));
        string output = GameRun.Play("wait 0.3\ntap ViewLoad/root/start\ntap ViewLoad/root/start\nwait 5\nshow ViewHome/left/btn_draw\n"
            + "key Escape\nshow ViewMsg/content\ntap ViewMsg/content/btn_close\nshow ViewMsg\nkey K\n"
            + "tap ViewHome/right/btn_store\nwait 1\ntap ViewShop/btn_close\nwait 1\nshow ViewHome/left/btn_draw\n"
            + "key Escape\ntap ViewMsg/content/btn_confirm\nwait 1\nshow ViewHome\n", save);
        // Start is tapped twice. The second tap finds the button inactive, which shows that the
        // first tap already left the load screen.
        Assert.Contains("tap: inactive ViewLoad/root/start", output);
        // Index 0 is the first visit to home, before K. The badge is absent even though the save
        // sets the flag.
        Assert.DoesNotContain("new_bg", GameRun.Shown(output, "ViewHome/left/btn_draw"));
        // Escape on home opens ViewMsg with the quit prompt text.
        Assert.Contains("msg \"真的要残忍离开吗？\"", GameRun.Shown(output, "ViewMsg/content"));
        // After btn_close, the whole ViewMsg is inactive, not only its content.
        Assert.Contains("show: inactive ViewMsg", output);
        // K cleared the day, so home's next open is a new day: the free draw is back.
        Assert.Contains("btn_draw/new_bg", GameRun.Shown(output, "ViewHome/left/btn_draw", 1));
        // Both prefs are written during the run: the free-draw flag ends as "0" and loginDay as
        // GameRun.Today.
        Assert.Equal("0", GameRun.Pref(save, "luckDrawHasFree"));
        Assert.Equal(GameRun.Today, GameRun.Pref(save, "loginDay"));
        // Confirming the second quit box makes Application.Quit the last logged line; TrimEnd
        // drops the trailing whitespace.
        Assert.EndsWith("Application.Quit", output.TrimEnd());
    }

    /// <summary>
    /// The sign screen is handled first: it is signed and its award confirmed. Then each home
    /// button listed below opens its view, which is shown and closed. The classic, discount and
    /// pass buttons are tapped last.
    /// </summary>
    [Fact]
    public void HomeBadgesSignInButtonsAndPacks()
    {
        // The badge checks below depend on the task entry and the star string. The empty signDate
        // is what brings up the sign screen.
        string save = GameRun.Save(("targetLevID", "5"), ("signDate", ""), ("luckDrawHasFree", "1"),
            ("localDataLev", Stars(1, 3, 3, 3, 3, 1)), ("localDataTask", "{\"0\":\"5&1\"}"));
        // For each button the script taps it, waits, shows the view, taps its close control and
        // waits again. The gift panel's close sits under "list".
        string views = "";
        foreach (var (button, view, close) in new[] {
            ("left/btn_draw", "ViewLuckDraw", "btn_close"), ("right/btn_gift", "ViewGiftbag", "list/btn_close"),
            ("right/btn_legendary", "ViewLegendary", "btn_close"), ("left/btn_option", "ViewSetting", "btn_close"),
            ("left/btn_achv", "ViewAchv", "btn_close"), ("right/btn_store", "ViewShop", "btn_close"),
            ("left/btn_task", "ViewDailyTask", "btn_close") })
            views += $"tap ViewHome/{button}\nwait 1\nshow {view}\ntap {view}/{close}\nwait 1\n";
        // ViewSign is shown before any tap on home, so it relies on the start itself opening it.
        string output = GameRun.Play(GameRun.Start + "show ViewSign/content/btn_sign\ntap ViewSign/content/btn_sign\nwait 1\n"
            + "tap ViewAward/content/btn_confirm\ntap ViewSign/btn_close\nwait 1\nshow ViewHome/left\n" + views
            + "tap ViewHome/left/btn_enter_classic\nshow ViewMsg/content/msg\ntap ViewMsg/content/btn_confirm\n"
            + "tap ViewHome/left/btn_discount_pack\nshow ViewGiftbag/pack/title\ntap ViewGiftbag/pack/btn_close\n"
            + "tap ViewHome/left/btn_pass_pack\nshow ViewGiftbag/pack/title\n", save);
        // The sign button's label is read before the button is tapped.
        Assert.Contains("btn_sign/label \"签到\"", GameRun.Shown(output, "ViewSign/content/btn_sign"));
        // Task reached and ten stars: both badges; the draw was taken today.
        string home = GameRun.Shown(output, "ViewHome/left");
        Assert.Contains("btn_task/new_bg", home);
        Assert.Contains("btn_achv/new_bg", home);
        Assert.DoesNotContain("btn_draw/new_bg", home);
        // Each view's block must list at least one child path, so every opened view was active
        // when it was shown.
        foreach (string view in new[] { "ViewLuckDraw", "ViewGiftbag", "ViewLegendary", "ViewSetting", "ViewAchv", "ViewShop", "ViewDailyTask" })
            Assert.Contains(view + "/", GameRun.Shown(output, view));
        // No tap in the whole run hit an inactive node, so every close returned to home in time
        // for the next button.
        Assert.DoesNotContain("tap: inactive", output);
        // At target 5 the classic button answers with a message box instead of a ready screen; the
        // endless test opens it at target 10.
        Assert.Contains("msg \"过关第七关后开放\"", output);
        Assert.Contains("title \"限时折扣礼包\"", GameRun.Shown(output, "ViewGiftbag/pack/title"));
        // Index 1 is the second show of the same path, made after the pass pack button.
        Assert.Contains("title \"通行证礼包\"", GameRun.Shown(output, "ViewGiftbag/pack/title", 1));
    }

    /// <summary>
    /// Points are tapped in this order, each closed before the next: past the target (6), an empty
    /// box (0), the locked target (5), a box with stars (4) and a played level (2).
    /// </summary>
    [Fact]
    public void LevelMapShowsProgressAndOpensLevelsLockAndBoxes()
    {
        // Points 1 and 2 hold 3 and 2 stars; box points 0 and 4 hold 0 and 2.
        string save = GameRun.Save(("targetLevID", "5"), ("levlocked", "1"), ("localDataLev", Stars(0, 3, 2, 0, 2)));
        string output = GameRun.Play(GameRun.Start + Map + "show " + Points + "\nshow ViewMap/right/value\n"
            + Point(6) + Point(0) + "show ViewGiftbag\n" + Point(5) + "show ViewMsg/content/msg\ntap ViewMsg/content/btn_confirm\n"
            + "tap ViewPayBox/content/btn_sms\nshow ViewMsg/content/msg\ntap ViewMsg/content/btn_close\ntap ViewPayBox/bg\n"
            + Point(4) + "show ViewGiftbag/pack\ntap ViewGiftbag/pack/btn_close\n"
            + Point(2) + "show ViewReady/top/hero_title\ntap ViewReady/left/btn_close\nwait 1\nshow ViewMap/right/value\n"
            + "tap ViewMap/left/btn_close\nwait 1\nshow ViewHome/right\n", save);
        string map = GameRun.Shown(output, Points);
        Assert.Contains("point/point_15/label \"12\"", map);
        // Three stars on point 1 reach star_2, so icons count from star_0. Point 2, with two
        // stars, stops at star_1.
        Assert.Contains("point/point_1/star_2/icon", map);
        Assert.Contains("point/point_2/star_1/icon", map);
        Assert.DoesNotContain("point/point_2/star_2/icon", map);
        Assert.Contains("point/point_0/0", map);
        Assert.Contains("point/point_4/1", map);
        Assert.Contains("point/point_5/flash", map);
        // The lock shows 4 even though 5 stars are held. The point stays locked because the save
        // sets levlocked, and unlocking goes through the pay box.
        Assert.Contains("point/point_5/lock/value \"4\"", map);
        Assert.DoesNotContain("point/point_6/open", map);
        // The counter is the star total of levels only: 3 + 2 from points 1 and 2, with box point
        // 4 left out.
        Assert.Contains("value \"5\"", GameRun.Shown(output, "ViewMap/right/value"));
        // Past the target and an empty box: nothing opens.
        Assert.Contains("show: not found ViewGiftbag", output);
        Assert.Contains("msg \"20钻石立即解锁\"", GameRun.Shown(output, "ViewMsg/content/msg"));
        // In the start program every payment answers unpaid, here for the sms route of the unlock
        // product.
        Assert.Contains("ChannelSdk.Pay DDXZ.And.V1.UnlockLevel1 2元 sms: unpaid", output);
        Assert.Contains("msg \"支付未成功\"", GameRun.Shown(output, "ViewMsg/content/msg", 1));
        Assert.Contains("pack/title \"关卡宝箱\"", GameRun.Shown(output, "ViewGiftbag/pack"));
        Assert.Contains("name \"漆酱兔\"", GameRun.Shown(output, "ViewReady/top/hero_title"));
        // The counter is unchanged after the ready screen closes; index 1 is its second show.
        Assert.Contains("value \"5\"", GameRun.Shown(output, "ViewMap/right/value", 1));
        Assert.Contains("right/btn_enter_pass", GameRun.Shown(output, "ViewHome/right"));
    }

    /// <summary>
    /// Box point 8 is the target. The save's stars fall short of level 9, so taking the free box
    /// moves the target to 9 but leaves it locked. A second run on the same save checks that the
    /// new values load back, and a run with enough stars checks that level 9 opens.
    /// </summary>
    [Fact]
    public void FreeBoxMovesTheTargetOnAndLocksItWhileStarsAreShortSavedAsStrings()
    {
        // The script shared by both saves: open the map, read the star counter, tap box point 8,
        // show its price, buy it and show point 9.
        string script = GameRun.Start + Map + "show ViewMap/right/value\n" + Point(8) + "show ViewGiftbag/pack/price\ntap ViewGiftbag/pack/btn_buy\n"
            + "show " + Points + "/point_9\n";
        // Box stars (indexes 0 and 4) do not count: 3+3+3+1 = 10 of the 14 level 9 needs.
        string shortSave = GameRun.Save(("targetLevID", "8"), ("localDataLev", Stars(1, 3, 3, 3, 3, 1)));
        string output = GameRun.Play(script, shortSave);
        Assert.Contains("value \"10\"", GameRun.Shown(output, "ViewMap/right/value"));
        Assert.Contains("price \"免费\"", output);
        // A line logged when the target moves, giving the star total, the stars the new target
        // needs and the target itself.
        Assert.Contains("Star:10 unlockStar:14  targetLevID:9", output);
        Assert.Contains("point_9/lock/value \"14\"", GameRun.Shown(output, Points + "/point_9"));
        Assert.Equal("9", GameRun.Pref(shortSave, "targetLevID"));
        Assert.Equal("1", GameRun.Pref(shortSave, "levlocked"));
        // The box entry at index 8 now holds 2 stars; the rest of the string is unchanged.
        Assert.Equal(Stars(1, 3, 3, 3, 3, 1, 0, 0, 2), GameRun.Pref(shortSave, "localDataLev"));
        // The coin pref is stored as the string "2000", and the next run shows the same value in
        // the title.
        Assert.Equal("2000", GameRun.Pref(shortSave, "coin"));
        // The next start reads the saved strings back.
        output = GameRun.Play(GameRun.Start + "show ViewTitle/content/coin\n" + Map + "show " + Points + "/point_8\n" + Point(9)
            + "show ViewMsg/content/msg\ntap ViewMsg/content/btn_close\n" + Point(8) + "show ViewGiftbag/pack/price\n", shortSave);
        Assert.Contains("value \"2000\"", GameRun.Shown(output, "ViewTitle/content/coin"));
        // On reload the taken box shows the same "1" child that box point 4 showed in the map
        // test.
        Assert.Contains("point_8/1", GameRun.Shown(output, Points + "/point_8"));
        Assert.Contains("msg \"20钻石立即解锁\"", output);
        // Once the free box has been taken, opening it again shows a price of ¥2 instead of free.
        Assert.Contains("price \"¥2\"", GameRun.Shown(output, "ViewGiftbag/pack/price"));

        // Levels 1, 2, 3, 5, 6 and 7 give 6 × 3 = 18 stars, more than the 14 that level 9 needs;
        // indexes 0 and 4 hold 0.
        string enough = GameRun.Save(("targetLevID", "8"), ("localDataLev", Stars(0, 3, 3, 3, 0, 3, 3, 3)));
        output = GameRun.Play(script, enough);
        Assert.Contains("Star:18 unlockStar:14  targetLevID:9", output);
        Assert.DoesNotContain("point_9/lock", GameRun.Shown(output, Points + "/point_9"));
        // With enough stars, the moved target is saved unlocked.
        Assert.Equal("0", GameRun.Pref(enough, "levlocked"));
    }

    /// <summary>
    /// On level 1's ready screen three boosts are bought, then a fourth rush finds too few coins.
    /// Start is tapped with no phy, and the level task box is opened to check that back waits for
    /// it.
    /// </summary>
    [Fact]
    public void ReadyBoostsCostCoinsAndStartNeedsPhy()
    {
        string save = GameRun.Save(("coin", "3500"), ("phy", "0"));
        string output = GameRun.Play(GameRun.Start + Map + Point(1) + "tap ViewReady/top/btn_rush\ntap ViewReady/top/btn_doubleCoin\n"
            + "tap ViewReady/top/btn_random\nwait 1\nshow ViewReady/top\nshow ViewReady/right/extraPlus\nshow ViewTitle/content/coin\n"
            + "tap ViewReady/top/btn_rush\nwait 1\nshow ViewShop/content/list\ntap ViewShop/btn_close\nwait 1\nshow ViewReady/top/btn_rush\n"
            + "tap ViewReady/right/btn_start\nshow ViewGiftbag/pack/title\ntap ViewGiftbag/pack/btn_close\n"
            + "tap ViewReady/right/btn_task\nshow ViewLevelTask/content\ntap ViewReady/left/btn_close\nwait 1\nshow ViewReady/left\n"
            + "tap ViewLevelTask/bg\ntap ViewReady/left/btn_close\nwait 1\nshow ViewMap/right\n", save);
        string top = GameRun.Shown(output, "ViewReady/top");
        Assert.Contains("btn_rush/num \"1\"", top);
        Assert.Contains("btn_doubleCoin/num \"1\"", top);
        // The random boost names one of two bonuses with a whole-number percent.
        Assert.Matches("extraPlus/label \"(攻击|积分)增加\\d+%\"", GameRun.Shown(output, "ViewReady/right/extraPlus"));
        // 3500 − 500 = 3000 coins went on the three boosts.
        Assert.Contains("coin/value \"500\"", GameRun.Shown(output, "ViewTitle/content/coin"));
        // Short of coins: the shop over the ready screen, and the count stays.
        Assert.Contains("list/item_202", GameRun.Shown(output, "ViewShop/content/list"));
        Assert.Contains("btn_rush/num \"1\"", GameRun.Shown(output, "ViewReady/top/btn_rush"));
        // With phy at 0, start opens a pack (its title is checked) instead of the run.
        Assert.Contains("title \"体力礼包\"", GameRun.Shown(output, "ViewGiftbag/pack/title"));
        string task = GameRun.Shown(output, "ViewLevelTask/content");
        Assert.Contains("label \"第1关关卡任务\"", task);
        // Level 1's task box lists each task's goal and reward.
        Assert.Contains("task_1/goal \"获得350积分\"", task);
        Assert.Contains("task_2/goal \"消灭怪物3个\"", task);
        Assert.Contains("task_0/reward \"x250\"", task);
        // Paused under the task box: back does not slide the ready screen away until it closes.
        Assert.Contains("left/btn_close", GameRun.Shown(output, "ViewReady/left"));
        // After the task box's background is tapped, a second back reaches the map, whose right
        // side shows startFight.
        Assert.Contains("right/startFight", GameRun.Shown(output, "ViewMap/right"));
    }

    /// <summary>
    /// The script starts on the first hero and taps right once without waiting. It then taps right
    /// four times and left once, each time waiting 0.6 seconds and showing the title. The shown
    /// titles therefore cover all four heroes, wrap forward to the first and wrap back to the last.
    /// Start on that unowned last hero opens its pack.
    /// </summary>
    [Fact]
    public void HeroSwitchWrapsBothWaysAndAnUnownedHeroOpensItsPack()
    {
        // next and back tap an arrow, give the switch 0.6 seconds and show the title.
        string next = "tap ViewReady/right/btn_right\nwait 0.6\n" + Title, back = "tap ViewReady/left/btn_left\nwait 0.6\n" + Title;
        string output = GameRun.Play(GameRun.Start + Map + Point(1) + Title + "tap ViewReady/right/btn_right\n" + next + next + next
            + next + back + "tap ViewReady/right/btn_start\nshow ViewGiftbag/pack\n", GameRun.Save());
        // Expected titles in show order; owned heroes carry an empty price. Index 4 wraps forward
        // to the first hero, and index 5 wraps back to the fourth.
        string[] names = { "漆酱兔", "独眼小白", "有点奇怪", "猫猫剔剔", "漆酱兔", "猫猫剔剔" };
        string[] prices = { "", "15元", "25元", "30元", "", "30元" };
        for (int i = 0; i < names.Length; i++)
        {
            string title = GameRun.Shown(output, TitlePath, i);
            Assert.Contains("name \"" + names[i] + "\"", title);
            Assert.Contains("price \"" + prices[i] + "\"", title);
        }
        // A second tap while the arrows are hidden does nothing.
        Assert.Contains("tap: inactive ViewReady/right/btn_right", output);
        // The pack's ¥30 matches the 30元 shown on the last hero's title.
        Assert.Contains("pack/price \"¥30\"", GameRun.Shown(output, "ViewGiftbag/pack"));
    }

    /// <summary>
    /// At target 10 the classic button opens a ready screen. Each of its four side buttons opens a
    /// view that is shown and closed, and then back leaves for home.
    /// </summary>
    [Fact]
    public void EndlessReadyViewsComeBackAndBackReturnsHome()
    {
        string views = "";
        foreach (var (button, view) in new[] { ("left/btn_rank", "ViewRank"), ("right/btn_upgrade", "ViewCharacterNew"),
            ("right/btn_up", "ViewUpgrade"), ("right/btn_skill", "ViewProp") })
            views += $"tap ViewReady/{button}\nwait 1\nshow {view}\ntap {view}/btn_close\nwait 1\n";
        string output = GameRun.Play(GameRun.Start + "tap ViewHome/left/btn_enter_classic\nwait 1\nshow ViewReady/left\n" + views
            + "tap ViewReady/left/btn_close\nwait 1\nshow ViewHome/right\n", GameRun.Save(("targetLevID", "10")));
        Assert.Contains("left/btn_rank", GameRun.Shown(output, "ViewReady/left"));
        foreach (string view in new[] { "ViewRank", "ViewCharacterNew", "ViewUpgrade", "ViewProp" })
            Assert.Contains(view + "/btn_close", GameRun.Shown(output, view));
        Assert.DoesNotContain("tap: inactive", output);
        // Back from this ready screen lands on home, not on the level map.
        Assert.Contains("right/btn_enter_pass", GameRun.Shown(output, "ViewHome/right"));
    }

    /// <summary>
    /// Level 1 is started, and a tap on the task button straight after start is refused. The run
    /// bar is shown five times: running, after Escape raises the quit box, after that box closes,
    /// after the pause button, and after a quit box raised over the pause dialog closes. Comparing
    /// the second line of these blocks shows whether the run moved on. A final confirmed Escape
    /// quits.
    /// </summary>
    [Fact]
    public void StartTakesPhyAndMessageBoxPausesTheRun()
    {
        // Bar is the path passed to Shown; bar is the script step that prints it.
        const string Bar = "ViewGame/right/run_bar", bar = "show " + Bar + "\n";
        string output = GameRun.Play(GameRun.Start + Map + Point(1) + "tap ViewReady/right/btn_start\ntap ViewReady/right/btn_task\nwait 1\n"
            + "show ViewTitle/content/phy\ntap ViewLevelTask/bg\nwait 3\n" + bar + "key Escape\nwait 2\n" + bar
            + "tap ViewMsg/content/btn_close\nwait 1\n" + bar + "tap ViewGame/top_left/btn_pause\nwait 0.5\n" + bar
            + "key Escape\ntap ViewMsg/content/btn_close\nwait 2\n" + bar + "key Escape\ntap ViewMsg/content/btn_confirm\n", GameRun.Save());
        // The task tap made during the start transition is refused because UI events are off.
        Assert.Contains("tap: UI events off", output);
        // 7 of 8 remain after the start took phy.
        Assert.Contains("phy/value \"7/8\"", GameRun.Shown(output, "ViewTitle/content/phy"));
        Assert.Contains("GA.StartLevel level1", output);
        string run = GameRun.Shown(output, Bar), paused = GameRun.Shown(output, Bar, 1), resumed = GameRun.Shown(output, Bar, 2);
        // The appended newline lets "fill=0" match even on the block's last line, so no line of
        // the running bar may end at fill 0.
        Assert.DoesNotContain("fill=0\n", run + "\n");
        // The second line is the same before and after the quit box opened, so the box paused the
        // run; once it closes, the line changes.
        Assert.Equal(run.Split('\n')[1], paused.Split('\n')[1]);
        Assert.NotEqual(paused.Split('\n')[1], resumed.Split('\n')[1]);
        // A box closed over the pause dialog leaves the run paused.
        Assert.Equal(GameRun.Shown(output, Bar, 3).Split('\n')[1], GameRun.Shown(output, Bar, 4).Split('\n')[1]);
        Assert.EndsWith("Application.Quit", output.TrimEnd());
    }
}
