using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

/// <summary>Endless mode from home, its records and rewards, and the rank view.</summary>
public class EndlessTests
{
    const string Classic = "tap ViewHome/left/btn_enter_classic\nwait 1\n";
    const string Rank = Classic + "tap ViewReady/left/btn_rank\nwait 1\nshow ViewRank/content/self\n";
    // The road is a random level file; frames are fixed, so these lane plans (wait seconds, then
    // key A or D) are exact per file. Crash hits three obstacles on most files; FirstSection
    // at most two on most, and passes the first 100 m section and not the second.
    const string Crash = "4.95A 2.733D .667D 2A 2A .667D .667A 2D .667A .667D .667D 1.333A 1.333D .667A .667D .667A 2A 2D .667A .667D 2A 1.333D 1.933 2";
    const string FirstSection = "1.5D 8.5";

    static string Run(string plan, string ready = "") => Classic + ready + "tap ViewReady/right/btn_start\n" + string.Concat(plan.Split(' ').Select(p =>
        "wait " + p.TrimEnd('A', 'D') + "\n" + (char.IsLetter(p[^1]) ? "key " + p[^1] + "\n" : "")));

    // A few starts, each on a fresh copy of the save, until the run went the planned way.
    static (string, string) PlayUntil(string script, Func<string, bool> ok, params (string, string)[] extra)
    {
        for (int i = 0; ; i++)
        {
            string save = GameRun.Save(extra.Prepend(("targetLevID", "12")).ToArray()), output = GameRun.Play(GameRun.Start + script, save);
            if (ok(output) || i == 8) return (output, save);
        }
    }

    static string Value(string output, string path) =>
        GameRun.After(output, path + " \"").Split('"')[1];

    static string Rivals(Func<int, int> score) => JsonSerializer.Serialize(Enumerable.Range(0, 200).Select(i =>
        new Dictionary<string, object> { ["id"] = i, ["rank"] = i, ["name"] = "r" + i, ["kills"] = 1, ["score"] = score(i) }));

    [Fact]
    public void EndlessRunOpensFromHomeEndsOnRefusedReviveAndQuitsHome()
    {
        string locked = GameRun.Play(GameRun.Start + Classic + "show ViewMsg/content/msg\n");
        Assert.Contains("msg \"过关第七关后开放\"", locked);

        string end = "show ViewGame/top_right\nshow ViewGiftbag/pack/tip\ntap ViewGiftbag/pack/btn_close\nwait 1\nshow ViewResult/content\n"
            + "tap ViewResult/content/btn_back\nwait 1\nshow ViewHome/left\n" + Rank + "show ViewRank/content/list/item_200\n";
        var (output, save) = PlayUntil(Run(Crash, "show ViewReady/left\nshow ViewReady/right\n") + end, o => o.Contains("挑战失败"));
        Assert.Contains("left/btn_rank", GameRun.Shown(output, "ViewReady/left"));
        Assert.DoesNotContain("btn_task", GameRun.Shown(output, "ViewReady/right"));
        Assert.DoesNotContain("goal", GameRun.Shown(output, "ViewGame/top_right"));
        Assert.Contains("是否复活", output);
        Assert.Contains("title \"挑战失败\"", output);
        string score = Value(output, "score/value");
        Assert.Equal(score, GameRun.Pref(save, "historyScore"));
        Assert.Equal(score, GameRun.Pref(save, "totalScore"));
        Assert.Equal("7", GameRun.Pref(save, "phy"));
        Assert.Equal((1000 + int.Parse(Value(output, "content/coin/value"))).ToString(), GameRun.Pref(save, "coin"));
        Assert.Contains("left/btn_enter_classic/open", GameRun.After(output, "> show ViewHome/left"));
        Assert.Equal(score, Value(output, "self/score"));
        int last = int.Parse(Value(output, "item_200/score"));
        Assert.Equal(Math.Max(201, 200 + (last - int.Parse(score)) / 50).ToString(), Value(output, "self/rank"));
    }

    [Fact]
    public void SectionPaysFirstClearUntilTheBestSectionIsPastItThenRepeat()
    {
        string hud = "show ViewGame/top_right\n";
        var (first, _) = PlayUntil(Run(FirstSection) + hud, o => !o.Contains("复活"));
        Assert.Equal("1000", Value(first, "coin/value"));
        Assert.Equal("5", Value(first, "diamond/value"));
        var (repeat, _) = PlayUntil(Run(FirstSection) + hud, o => !o.Contains("复活"), ("historySection", "1"));
        Assert.Equal("500", Value(repeat, "coin/value"));
        Assert.Equal("0", Value(repeat, "diamond/value"));
    }

    [Fact]
    public void RecordsStayUnlessBeatenWhileTotalAddsTheRun()
    {
        var (output, save) = PlayUntil(Run(Crash) + "tap ViewGiftbag/pack/btn_close\nwait 1\nshow ViewResult/content/score\n",
            o => o.Contains("score/value"), ("historyScore", "90000"), ("historyKills", "90"), ("historySection", "9"), ("totalScore", "10"));
        Assert.Equal("90000", GameRun.Pref(save, "historyScore"));
        Assert.Equal("90", GameRun.Pref(save, "historyKills"));
        Assert.Equal("9", GameRun.Pref(save, "historySection"));
        Assert.Equal((10 + int.Parse(Value(output, "score/value"))).ToString(), GameRun.Pref(save, "totalScore"));
    }

    [Fact]
    public void RankListsRivalsAndOwnRowSavesRandomAndTypedNameAndKeepsTheList()
    {
        string save = GameRun.Save(("targetLevID", "12"));
        string output = GameRun.Play(GameRun.Start + Rank + "show ViewRank/content/list/item_1\nshow ViewRank/content/list/item_200\nshow ViewRank/content/list/item_201\n"
            + "tap ViewRank/content/rename/btn_random\ntap ViewRank/content/rename/btn_confirm\nshow ViewRank/content/self\n"
            + "type ViewRank/content/rename/field 跑酷王\ntap ViewRank/content/rename/btn_confirm\nshow ViewRank/content/self\n", save);
        Assert.Contains("not found ViewRank/content/list/item_201", output);
        int last = int.Parse(Value(output, "item_200/score"));
        Assert.Equal(Math.Max(201, 200 + last / 50).ToString(), Value(output, "self/rank"));
        string randomName = Value(output.Split("> tap ViewRank/content/rename/btn_confirm")[1], "self/name");
        Assert.NotEqual("", randomName);
        Assert.Equal("跑酷王", GameRun.Pref(save, "nickName"));

        string again = GameRun.Play(GameRun.Start + Rank + "show ViewRank/content/list/item_1\n", save);
        Assert.Equal(Value(output, "item_1/name"), Value(again, "item_1/name"));
        Assert.Equal("跑酷王", Value(again, "self/name"));
    }

    [Fact]
    public void MyRankFromSavedListBelowInsideAndOnTopAndFridayRegenerates()
    {
        string rivals = Rivals(i => 100 * (200 - i));
        string Open(string best, string flag = "1") => GameRun.Play(GameRun.Start + Rank + "show ViewRank/content/list/item_1\nshow ViewRank/content/list/item_151\n",
            GameRun.Save(("targetLevID", "12"), ("localRankers", rivals), ("historyScore", best), ("nickName", "me"), ("isRankersUpdate", flag)));
        Assert.Equal("202", Value(Open("0"), "self/rank"));
        string inside = Open("5050");
        Assert.Equal("151", Value(inside, "self/rank"));
        Assert.Equal("me", Value(inside, "item_151/name"));
        Assert.Equal("r0", Value(inside, "item_1/name"));
        Assert.Equal("me", Value(Open("30000"), "item_1/name"));

        bool friday = DateTime.Now.DayOfWeek == DayOfWeek.Friday;
        string save = GameRun.Save(("targetLevID", "12"), ("localRankers", rivals), ("isRankersUpdate", "0"));
        string output = GameRun.Play(GameRun.Start + Rank + "show ViewRank/content/list/item_1\n", save);
        Assert.Equal(!friday, Value(output, "item_1/name") == "r0");
        Assert.Equal(friday ? "1" : "0", GameRun.Pref(save, "isRankersUpdate"));
    }
}

[Collection("Game")]
public class EndlessRuleTests
{
    public EndlessRuleTests(GameFixture game) { }

    [Fact]
    public void RunRewardPastSectionNineScalesOddSectionsAndLeavesTheTable()
    {
        RunReward r13 = DataClassic.GetRunReward(13);
        Assert.Equal((80000, 130, 28000, 21), (r13.coinFirst, r13.diamondFirst, r13.coin, r13.diamond));
        Assert.Equal(DataClassic.HistorySection > 13, r13.isGetFirst);
        RunReward r12 = DataClassic.GetRunReward(12), r9 = DataClassic.GetRunReward(9);
        Assert.Equal((0, 0, 0, 0), (r12.coinFirst, r12.diamondFirst, r12.coin, r12.diamond));
        Assert.Equal((20000, 30, 8000, 5), (r9.coinFirst, r9.diamondFirst, r9.coin, r9.diamond));
    }

    [Fact]
    public void TiedRecordsAreNoNewHighScoreButAddToTheTotal()
    {
        int score = DataClassic.HistoryScore, total = DataClassic.TotalScore;
        Assert.False(DataClassic.UpdateHistoryValue(score, DataClassic.HistoryKills, DataClassic.HistorySection));
        Assert.Equal(score, DataClassic.HistoryScore);
        Assert.Equal(total + score, DataClassic.TotalScore);
    }
}
