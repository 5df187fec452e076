/*
 * End-to-end tests that drive the game with text scripts. GameRun.Play runs commands (tap a path,
 * wait, show a path, press a key) against an optional save and returns the printed output.
 * GameRun.Shown picks the nth dump of a shown path out of that output, so an assertion can compare
 * a view before and after a step. T, S and the script constants build the scripts, and Coin and
 * CoinPrize read coin amounts back from the dumps. A save passed to several Play calls carries
 * state between them. DrawUpgradeTaskRuleTests instead runs in the shared GameFixture and edits
 * the draw's static weights through reflection, restoring them afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>Lucky draw, props and legendary, hero upgrades and daily tasks.</summary>
public class DrawUpgradeTaskTests
{
    /// <summary>
    /// Takes the nth shown dump of the coin label and parses the digits of its value "..." entry; a
    /// dump holding value "1490" gives 1490. If the pattern is missing, the empty group makes
    /// int.Parse throw, so a test fails there rather than reading zero.
    /// </summary>
    static int Coin(string output, int nth) => int.Parse(Regex.Match(GameRun.Shown(output, "ViewTitle/content/coin", nth), "value \"(\\d+)\"").Groups[1].Value);

    /// <summary>
    /// T adds a wait 1 after every tap, so the next command sees the tap's result; S only adds a
    /// show and needs no wait.
    /// </summary>
    static string T(string path) => "tap " + path + "\nwait 1\n";
    static string S(string path) => "show " + path + "\n";
    const string Spin = "ViewLuckDraw/luck_draw_panel/arrow", DrawBtn = "ViewHome/left/btn_draw", TaskBtn = "ViewHome/left/btn_task";
    const string Coins = "show ViewTitle/content/coin\n", Legend = "ViewLegendary/panel/scroll/viewPort/content/item_";
    /// <summary>
    /// One whole spin: tap the arrow, wait 7 for the wheel to stop, dump the award items so
    /// CoinPrize can read them, then confirm the award.
    /// </summary>
    const string Draw = "tap " + Spin + "\nwait 7\nshow ViewAward/content/items\ntap ViewAward/content/btn_confirm\nwait 1\n";
    /// <summary>
    /// Enters the pass and picks map point 1, reaching the ViewReady screen whose right-hand
    /// buttons the later tests tap.
    /// </summary>
    const string Ready = "tap ViewHome/right/btn_enter_pass\nwait 2\ntap ViewMap/scroll/viewPort/content/point/point_1\nwait 2\n";
    const string Prop = "ViewProp/prop_panel/scroll/viewPort/content/item_", Task = "ViewDailyTask/dm_panel/";

    // Coins the prize adds; it must be one of the slots' prizes.
    static int CoinPrize(string award)
    {
        // Captures the prize name and the number after x. The two are joined and checked against
        // the slot list, so "金币" with x1000 must match "金币1000". Only coin prizes count toward the
        // balance: that case returns 1000, while "钻石20" returns 0.
        Match m = Regex.Match(award, "name \"(.+)\"\\s+.*num \"x(\\d+)\"");
        Assert.Contains(m.Groups[1].Value + m.Groups[2].Value, "钻石20 钻石5 磁铁3 大招3 双倍金币3 机甲召唤5 金币1000 金币8000".Split(' '));
        return m.Groups[1].Value == "金币" ? int.Parse(m.Groups[2].Value) : 0;
    }

    [Fact]
    public void LuckyDrawFirstSpinIsFreeThenShortOfCoinsOpensTheShop()
    {
        // The script shows the draw button and the arrow once before the spin and once after it.
        // In the assertions, nth 0 is the state before the spin and nth 1 is the state after it.
        string output = GameRun.Play(GameRun.Start + S(DrawBtn) + T(DrawBtn) + S(Spin) + Draw + S(Spin) + Coins
            + T("ViewLuckDraw/btn_close") + S(DrawBtn));
        Assert.Contains("btn_draw/new_bg", GameRun.Shown(output, DrawBtn));
        Assert.Contains("price_free \"免费\"", GameRun.Shown(output, Spin));
        Assert.Contains("price_gold \"5000\"", GameRun.Shown(output, Spin, 1));
        // The run starts with 1000 coins, and the free spin takes nothing, so the balance is 1000
        // plus whatever coin prize the wheel gave.
        Assert.Equal(1000 + CoinPrize(GameRun.Shown(output, "ViewAward/content/items")), Coin(output, 0));
        Assert.DoesNotContain("new_bg", GameRun.Shown(output, DrawBtn, 1));
        // Short of 5000 (the free spin taken): the shop, and nothing taken.
        string poor = GameRun.Play(GameRun.Start + T(DrawBtn) + "tap " + Spin + "\nwait 7\n" + S("ViewShop/content/list") + Coins,
            GameRun.Save(("luckDrawHasFree", "1")));
        Assert.Contains("list/item_", GameRun.Shown(poor, "ViewShop/content/list"));
        Assert.Equal(1000, Coin(poor, 0));
    }

    [Fact]
    public void PaidSpinTakes5000AndANewDayMakesTheNextSpinFree()
    {
        // The save starts with 6000 coins and the free spin already used, so the first spin is
        // paid. After the K key press, the second opening of the draw is expected to show the free
        // badge again.
        string output = GameRun.Play(GameRun.Start + S(DrawBtn) + T(DrawBtn) + Draw + Coins + "key K\n" + T("ViewLuckDraw/btn_close")
            + S(DrawBtn) + T(DrawBtn) + S(Spin) + Draw + Coins, GameRun.Save(("coin", "6000"), ("luckDrawHasFree", "1")));
        Assert.DoesNotContain("new_bg", GameRun.Shown(output, DrawBtn));
        // Worked example: 6000 - 5000 = 1000, plus the first spin's coin prize, if any.
        Assert.Equal(6000 - 5000 + CoinPrize(GameRun.Shown(output, "ViewAward/content/items")), Coin(output, 0));
        Assert.Contains("btn_draw/new_bg", GameRun.Shown(output, DrawBtn, 1));
        Assert.Contains("price_free", GameRun.Shown(output, Spin));
        // The second spin is free, so the second balance is the first balance plus only the second
        // award's coin prize.
        Assert.Equal(Coin(output, 0) + CoinPrize(GameRun.Shown(output, "ViewAward/content/items", 1)), Coin(output, 1));
    }

    [Fact]
    public void LegendaryAndPropsCoinUpgradesRaiseLevelUpToTenAndAreKept()
    {
        // Legendary item 100 is saved as "9&0" and shows 9/10. Its upgrade costs 3200, so 4200 -
        // 3200 = 1000 coins remain after reaching 10. The prop upgrades then bring the balance to
        // 0.
        string save = GameRun.Save(("coin", "4200"), ("localDataPowerUp", "{\"100\":\"9&0\"}"));
        string up = "/btn_coin_upgrade\nwait 1\n", item = Legend + "100";
        string output = GameRun.Play(GameRun.Start + T("ViewHome/right/btn_legendary") + S(item) + "tap " + item + up + "tap " + item + up + S(item)
            + Coins + T("ViewLegendary/btn_close") + Ready + T("ViewReady/right/btn_skill") + "tap " + Prop + "200" + up + "tap " + Prop + "204" + up
            + "tap " + Prop + "204" + up + S("ViewShop/content/list") + S("ViewProp/prop_panel/scroll/viewPort/content") + Coins, save);
        // The first dump of item 100, before any upgrade, shows level 9 of 10 and a cost of 3200.
        Assert.Matches("value \"9/10\"[\\s\\S]*cost \"3200\"", GameRun.Shown(output, item));
        // 10 is full: no cost, no purchase, a second tap takes nothing.
        string full = GameRun.Shown(output, item, 1);
        Assert.Matches("value \"10/10\"[\\s\\S]*cost \"满级\"(?![\\s\\S]*rmb)", full);
        Assert.Equal(1000, Coin(output, 0));
        // Type 1 rows only; 0 left is short of 204's next 800: the shop, nothing taken.
        string props = GameRun.Shown(output, "ViewProp/prop_panel/scroll/viewPort/content");
        // Counts the rows by their dump lines that end right after the item number, so child paths
        // under a row are not counted.
        Assert.Equal(5, Regex.Matches(props, "content/item_\\d+\n").Count);
        Assert.Matches("item_200/progress_bg/value \"1/10\"[\\s\\S]*item_204/progress_bg/value \"1/10\"[\\s\\S]*cost \"800\"", props);
        Assert.Contains("list/item_", GameRun.Shown(output, "ViewShop/content/list"));
        Assert.Equal(0, Coin(output, 1));

        // A second run on the same save checks that the legendary level and the prop level were
        // written to the save and read back.
        output = GameRun.Play(GameRun.Start + T("ViewHome/right/btn_legendary") + S(item + "/progress_bg"), save);
        Assert.Contains("value \"10/10\"", GameRun.Shown(output, item + "/progress_bg"));
        Assert.Contains("\"200\":\"1&0\"", GameRun.Pref(save, "localDataPowerUp"));
    }

    const string Character = "ViewCharacterNew/content", Upgrade = "ViewUpgrade/content";

    [Fact]
    public void HeroLevelAndBonusTracksUpgradeForCoinsShowingCostsAndNextValues()
    {
        // The save sets targetLevID 4 and 3000 coins. The hero goes from Lv.1 to Lv.2 for 200,
        // leaving 2800. The hp and atk upgrades take 1000 each, leaving 800, which is short of
        // score's 1000.
        string save = GameRun.Save(("targetLevID", "4"), ("coin", "3000"));
        string output = GameRun.Play(GameRun.Start + Ready + T("ViewReady/right/btn_upgrade") + S(Character) + T(Character + "/btn_upgrade") + S(Character)
            + Coins + T("ViewCharacterNew/btn_close") + T("ViewReady/right/btn_up") + S(Upgrade) + T(Upgrade + "/hp/btn_upgrade")
            + T(Upgrade + "/atk/btn_upgrade") + T(Upgrade + "/score/btn_upgrade") + S("ViewShop/content/list") + S(Upgrade) + Coins, save);
        Assert.Matches("level \"Lv.1\"[\\s\\S]*cost \"200\"", GameRun.Shown(output, Character));
        // After one level the screen shows the new values, the next hp value and the next cost of
        // 300.
        Assert.Matches("level \"Lv.2\"[\\s\\S]*hp/value \"340\"\\s+.*hp/next \"360\"[\\s\\S]*atk/value \"36\"[\\s\\S]*cost \"300\"", GameRun.Shown(output, Character, 1));
        Assert.Equal(2800, Coin(output, 0));
        Assert.Matches("hp/level \"1/10\"[\\s\\S]*hp/value \"\\+20\"\\s+.*hp/next \"\\+40\"[\\s\\S]*cost \"1000\"", GameRun.Shown(output, Upgrade));
        // 800 left is short of score's 1000: the shop, nothing taken.
        Assert.Contains("list/item_", GameRun.Shown(output, "ViewShop/content/list"));
        Assert.Matches("hp/level \"2/10\"[\\s\\S]*hp/btn_upgrade/cost \"1500\"[\\s\\S]*atk/level \"2/10\"[\\s\\S]*score/level \"1/10\"", GameRun.Shown(output, Upgrade, 1));
        Assert.Equal(800, Coin(output, 1));
        // The saved array records each track's level. Here the hero level, hp and atk are at 2,
        // while score stays at 1.
        Assert.Contains("[1,2,2,2,1]", GameRun.Pref(save, "HeroData"));
    }

    [Fact]
    public void SavedHeroAtTheCapsShowsFullAndTakesNoMore()
    {
        // The saved hero starts at [1,24,9,10,9]: hero level 24, hp 9, atk already 10 and score 9.
        // A second hero tap and an atk tap should therefore buy nothing.
        string save = GameRun.Save(("targetLevID", "4"), ("coin", "99999"), ("HeroData", "{\"0\":[1,24,9,10,9]}"));
        string output = GameRun.Play(GameRun.Start + Ready + T("ViewReady/right/btn_upgrade") + T(Character + "/btn_upgrade") + T(Character + "/btn_upgrade")
            + S(Character) + T("ViewCharacterNew/btn_close") + T("ViewReady/right/btn_up") + T(Upgrade + "/hp/btn_upgrade")
            + T(Upgrade + "/atk/btn_upgrade") + T(Upgrade + "/score/btn_upgrade") + S(Upgrade) + Coins, save);
        string character = GameRun.Shown(output, Character);
        Assert.Matches("level \"Lv.25\"[\\s\\S]*cost \"满级\"", character);
        Assert.DoesNotContain("next", character);
        Assert.Contains("tap: not interactable ViewUpgrade/content/atk/btn_upgrade", output);
        string upgrade = GameRun.Shown(output, Upgrade);
        Assert.Equal(3, Regex.Matches(upgrade, "level \"10/10\"").Count);
        Assert.DoesNotContain("btn_full", upgrade);
        // Only three upgrades are paid: hero 24→25 for 2500, hp 9→10 for 5000 and score 9→10 for
        // 5000. The atk tap is refused as not interactable.
        Assert.Equal(99999 - 2500 - 5000 - 5000, Coin(output, 0));
        Assert.Contains("\"0\":[1,25,10,10,10]", GameRun.Pref(save, "HeroData"));
    }

    [Fact]
    public void PassingALevelAndGainingCoinsMoveTasksAndAReachedTaskPays()
    {
        // A fresh save plays one level to its result screen. The badge on the task button then
        // shows that some task progressed.
        string save = GameRun.NewSave(), item = Task + "content/item_";
        string output = GameRun.Play(GameRun.Start + Ready + T("ViewReady/right/btn_start") + "tap ViewLevelTask/bg\nwait 25\n"
            + T("ViewAward/content/btn_confirm") + T("ViewAward/content/btn_confirm") + T("ViewAward/content/btn_confirm")
            + "tap ViewResult/content/btn_back\nwait 3\n" + S(TaskBtn), save);
        Assert.Contains("btn_task/new_bg", GameRun.Shown(output, TaskBtn));
        // A restart keeps the day's coin count, so the coin task goes on from it.
        output = GameRun.Play(GameRun.Start + T(TaskBtn) + S(item + "0/value") + S(item + "4") + T(item + "4") + T(item + "4") + T(item + "5")
            + S(item + "0/value") + S(item + "4") + Coins + T("ViewDailyTask/btn_close") + S(TaskBtn), save);
        Assert.Contains("\"490/1000\"", GameRun.Shown(output, item + "0/value"));
        Assert.Matches("value \"1/1\"[\\s\\S]*ButtonEffect", GameRun.Shown(output, item + "4"));
        // Claiming item 4 pays 200, which also counts toward the day's coins: 490 + 200 = 690. The
        // second tap on item 4 adds nothing.
        Assert.Contains("\"690/1000\"", GameRun.Shown(output, item + "0/value", 1));
        Assert.Contains("item_4/finished", GameRun.Shown(output, item + "4", 1));
        // Worked example: the 1000 starting coins plus the 490 earned in the level give 1490, and
        // the one claim adds 200.
        Assert.Equal(1490 + 200, Coin(output, 0));
        Assert.DoesNotContain("new_bg", GameRun.Shown(output, TaskBtn));
    }

    [Fact]
    public void BoxesOpenByScoreAndANewDayResetsTasks()
    {
        // The saved tasks put the coin task at 490 and the daily score at 20. Box 1 is tapped once
        // before item 4 is claimed and once after, and box 2 is tapped once after that.
        string tasks = "{\"0\":\"490&0\",\"4\":\"1&1\",\"8\":\"20&0\",\"9\":\"20&0\",\"10\":\"20&0\"}", box = Task + "boxes/box_", row = Task + "content/item_0";
        string save = GameRun.Save(("coin", "1000"), ("totalCoin", "490"), ("dailyTaskScore", "20"), ("localDataTask", tasks));
        string output = GameRun.Play(GameRun.Start + T(TaskBtn) + T(box + "1") + T(Task + "content/item_4") + T(box + "1") + T(box + "2")
            + S(Task + "boxes") + S(row) + Coins + "key K\n" + T("ViewDailyTask/btn_close") + S(TaskBtn) + T(TaskBtn)
            + S(row) + S(box + "1"), save);
        // Score 20 + 10 reaches box 1's 30; box 2 needs 60.
        string boxes = GameRun.Shown(output, Task + "boxes");
        Assert.Contains("box_1/finished", boxes);
        Assert.DoesNotContain("box_2/finished", boxes);
        Assert.Matches("value \"1000/1000\"[\\s\\S]*ButtonEffect", GameRun.Shown(output, row));
        // The balance is the starting 1000, item 4's 200 and box 1's 1000. Box 2 stays closed.
        Assert.Equal(1000 + 200 + 1000, Coin(output, 0));
        // New day: back to 0, no glow, badge off, base = today's total.
        Assert.DoesNotContain("new_bg", GameRun.Shown(output, TaskBtn));
        Assert.Matches("value \"0/1000\"(?![\\s\\S]*ButtonEffect)", GameRun.Shown(output, row, 1));
        Assert.DoesNotContain("finished", GameRun.Shown(output, box + "1"));
        // After the reset the coin task's base becomes the total coins so far: the saved 490 plus
        // the 1200 earned here gives 1690.
        Assert.Equal("1690", GameRun.Pref(save, "dailyTaskCoinBase"));
    }
}

/// <summary>
/// xUnit runs the tests of one collection one at a time. This test needs that, because it edits
/// static game state shared through GameFixture.
/// </summary>
[Collection("Game")]
public class DrawUpgradeTaskRuleTests
{
    readonly GameFixture game;
    public DrawUpgradeTaskRuleTests(GameFixture game) { this.game = game; }

    [Fact]
    public void TheDrawPicksTheSlotHoldingTheWeightAndTheWheelStopsThere()
    {
        // Reads the private static weight array by reflection. The test edits this same array in
        // place, so the running game sees the new weights, and a clone keeps the original contents
        // for the restore.
        int[] rate = (int[])typeof(ViewLuckDraw).GetField("rate", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        int[] weights = (int[])rate.Clone();
        // Saves the free-spin flag and the mecha count, so the finally block can undo what the
        // forced draw changes in the shared game.
        string free = DataHelper.LoadString("luckDrawHasFree", "0");
        int mecha = DataPowerUp.GetPowerUp(204).num;
        try
        {
            game.Play("tap ViewHome/left/btn_draw\nwait 1\n");
            // All of the 1000 on slot 5: every pick lands on it, whatever the seed.
            Array.Clear(rate);
            // Putting all the weight on slot 5 makes every pick land there whatever the random
            // seed. The award must then be that slot's prize, "机甲召唤".
            rate[5] = 1000;
            DataProp.DailyReset();
            ViewLuckDraw.CheckNew();
            string output = game.Play("tap ViewLuckDraw/luck_draw_panel/arrow\nwait 7\nshow ViewAward/content/items\n");
            Assert.Contains("name \"机甲召唤\"", output);
            float z = Engine.Find("ViewLuckDraw/luck_draw_panel/luck_pan_root/rotate_root").transform.localEulerAngles.z;
            // Normalises the wheel angle into [0, 360) and divides it into eight 45-degree slots.
            // For example, z = -135 gives 225, and 225 / 45 = 5. A z of 350 rounds to 8, which
            // wraps to slot 0.
            Assert.Equal(5, (int)Math.Round(((z % 360) + 360) % 360 / 45) % 8);
            game.Play("tap ViewAward/content/btn_confirm\nwait 1\n");
        }
        finally
        {
            // Copies the saved weights back into the same array instead of replacing it, because
            // the game keeps reading the array the field refers to.
            Array.Copy(weights, rate, rate.Length);
            // Adds the difference between the saved and current counts, which is negative when the
            // draw gave mechas. This brings 204 back to its count before the test.
            DataPowerUp.Add(204, mecha - DataPowerUp.GetPowerUp(204).num);
            DataHelper.Save("luckDrawHasFree", free);
            // Closes the draw view opened at the start, so later tests in the shared game begin
            // from the home view.
            game.Play("tap ViewLuckDraw/btn_close\nwait 1\n");
        }
    }
}
