/*
 * Plays the loading screen from its start button into home, checking the progress bar mid-load and
 * the starting stamina, coins and diamonds.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void LoadingScreenLeadsToHomeWithTheStartingPurse()
    {
        // There is no save argument, so this runs from a fresh state.
        string output = GameRun.Play("wait 2\ntap ViewLoad/root/start\nwait 0.3\nshow ViewLoad/root/progress_bar\nwait 5\n"
            + "show ViewHome\nshow ViewTitle\n");
        // The bar is dumped 0.3 seconds after start, while loading still runs.
        Assert.Contains("progress_bar/value fill=", GameRun.Shown(output, "ViewLoad/root/progress_bar"));
        Assert.Contains("ViewHome/right/btn_enter_pass", GameRun.Shown(output, "ViewHome"));
        string title = GameRun.Shown(output, "ViewTitle");
        Assert.Contains("phy/value \"8/8\"", title);
        Assert.Contains("coin/value \"1000\"", title);
        Assert.Contains("diamond/value \"5\"", title);
    }
}
