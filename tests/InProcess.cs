using System;
using System.IO;
using Xunit;

/// <summary>
/// One game started in the test process for the whole "Game" collection, for tests that reach a
/// rule directly or need a paid purchase. Play runs script lines against it.
/// </summary>
public class GameFixture
{
    public GameFixture()
    {
        System.Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", GameRun.NewSave());
        Startup.Boot();
        Play(GameRun.Start);
    }

    public string Play(string script)
    {
        var output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try { Script.Play(new StringReader(script)); }
        finally { Console.SetOut(console); }
        Assert.DoesNotContain("Exception", output.ToString());
        return output.ToString();
    }
}

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture> { }
