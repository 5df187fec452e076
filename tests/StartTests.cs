using Xunit;

public class StartTests
{
    [Fact]
    public void LoadingScreenLeadsToHomeWithTheStartingPurse()
    {
        string output = GameRun.Play("wait 0.3\nshow ViewLoad/root/bar\n" + GameRun.Start + "show ViewHome\nshow ViewTitle\n");
        Assert.Contains("> show ViewHome", output);
        Assert.Contains("ViewHome/right/btn_enter_pass", output);
        string title = GameRun.After(output, "> show ViewTitle");
        Assert.Contains("phy/value \"8/8\"", title);
        Assert.Contains("coin/value \"1000\"", title);
        Assert.Contains("diamond/value \"5\"", title);
    }
}
