using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using Xunit;

/// <summary>
/// Runs the built start program in a child process with an input script and a fresh save folder,
/// and returns what it printed. A run that prints an exception fails the test.
/// </summary>
public static class GameRun
{
    public const string Start = "wait 2\ntap ViewLoad/root/start\nwait 5\n";

    public static string NewSave() => Directory.CreateTempSubdirectory("save").FullName;

    public static string Today => DateTime.Now.ToString("yyyyMMdd");

    /// <summary>
    /// A save folder where the guides are done and today is begun and signed, holding these
    /// PlayerPrefs strings over that.
    /// </summary>
    public static string Save(params (string key, string value)[] prefs)
    {
        string dir = NewSave();
        var s = new Dictionary<string, string> { ["localDataGuide"] = "11", ["loginDay"] = Today, ["signDate"] = Today };
        foreach (var (key, value) in prefs) s[key] = value;
        File.WriteAllText(Path.Combine(dir, "prefs.json"), JsonSerializer.Serialize(new { s }));
        return dir;
    }

    /// <summary>A PlayerPrefs string the game saved in that folder, or null.</summary>
    public static string Pref(string save, string key) =>
        JsonDocument.Parse(File.ReadAllText(Path.Combine(save, "prefs.json"))).RootElement.GetProperty("s").TryGetProperty(key, out var v) ? v.GetString() : null;

    public static string Play(string script, string save = null, params (string, string)[] env)
    {
        var psi = new ProcessStartInfo("dotnet", "Run.dll")
        {
            WorkingDirectory = AppContext.BaseDirectory,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        psi.Environment["PERSISTENT_DATA_PATH"] = save ?? NewSave();
        foreach (var (key, value) in env) psi.Environment[key] = value;
        using var process = Process.Start(psi);
        var error = process.StandardError.ReadToEndAsync();
        process.StandardInput.Write(script);
        process.StandardInput.Close();
        string output = process.StandardOutput.ReadToEnd();
        Assert.True(process.WaitForExit(120000), "the run did not end");
        output += error.Result;
        Assert.DoesNotContain("Exception", output);
        return output;
    }

    /// <summary>What the game printed for the nth `show path`, up to the next command.</summary>
    public static string Shown(string output, string path, int nth = 0)
    {
        int at = -1;
        for (int i = 0; i <= nth; i++) at = output.IndexOf("> show " + path + "\n", at + 1, StringComparison.Ordinal);
        Assert.True(at >= 0, "not shown: " + path);
        at = output.IndexOf('\n', at) + 1;
        int end = output.IndexOf("\n> ", at - 1, StringComparison.Ordinal);
        return end < 0 ? output.Substring(at) : output.Substring(at, end + 1 - at);
    }

    /// <summary>What the script printed after the last line starting with marker.</summary>
    public static string After(string output, string marker) => output.Substring(output.LastIndexOf(marker, StringComparison.Ordinal));
}
