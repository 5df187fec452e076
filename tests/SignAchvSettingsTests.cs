/*
 * Drives the game through GameRun.Play, which runs a tap, wait and show script (appended to
 * GameRun.Start) against a prepared save. Each test then checks the printed view dumps, and
 * GameRun.Pref reads back what the run stored in that save. Output is sliced at the echoed ">
 * show" markers so each assertion sees only one dump. The gift-code test also runs a local server
 * process. The rule tests call SoundManage and AES directly inside the shared Game collection
 * fixture.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// Sign-in, achievements, settings and gift codes, guide and sound, played from the start program.
/// </summary>
public class SignAchvSettingsTests
{
    /// <summary>
    /// Uses the same yyyyMMdd form that signDate is compared against through GameRun.Today, so a
    /// save dated this way counts as signed on the previous day.
    /// </summary>
    static string Yesterday => DateTime.Now.AddDays(-1).ToString("yyyyMMdd");

    /// <summary>
    /// Each script step waits a second after its tap, so the view it opens has time to appear
    /// before the next show.
    /// </summary>
    const string Sign = "tap ViewSign/content/btn_sign\nwait 1\n";
    const string Achv = "tap ViewHome/left/btn_achv\nwait 1\nshow ViewAchv/content/list\n";
    const string Option = "tap ViewHome/left/btn_option\nwait 1\n";

    [Fact]
    public void SignInGivesTodaysRewardOnce()
    {
        // signDate is blanked so today counts as unsigned. The next test shows that a save holding
        // only targetLevID 5 gets no sign-in view.
        string save = GameRun.Save(("targetLevID", "5"), ("signDate", ""));
        // Sign appears twice: once to take the reward, and once after the sign view is dumped, to
        // check that the button now refuses a second sign-in.
        string output = GameRun.Play(GameRun.Start + Sign + "show ViewAward/content/items\nshow ViewSign/content\n"
            + Sign + "tap ViewAward/content/btn_confirm\nwait 1\nshow ViewTitle/content/coin\n", save);
        // Day 1 pays x1000.
        Assert.Contains("item_0/num \"x1000\"", GameRun.After(output, "> show ViewAward"));
        string sign = GameRun.After(output, "> show ViewSign");
        Assert.Contains("day_1/got", sign);
        Assert.DoesNotContain("day_2/got", sign);
        Assert.Contains("btn_sign/label \"已签到\"", sign);
        Assert.Contains("tap: not interactable ViewSign/content/btn_sign", output);
        // The starting purse seen in StartTests is 1000 coins, so 1000 + 1000 = 2000 shows the
        // reward was paid exactly once despite the second tap.
        Assert.Contains("coin/value \"2000\"", GameRun.After(output, "> show ViewTitle"));
        Assert.Equal("1", GameRun.Pref(save, "signDays"));
        Assert.Equal(GameRun.Today, GameRun.Pref(save, "signDate"));
    }

    [Fact]
    public void SignInDayRule()
    {
        // Signed today, or the levels not far enough: no sign-in view.
        Assert.Contains("show: not found ViewSign", GameRun.Play(GameRun.Start + "show ViewSign\n", GameRun.Save(("targetLevID", "5"))));
        // With signDate cleared, level 4 still hides the view, so targetLevID 5 is the lowest
        // level in these checks that opens it.
        Assert.Contains("show: not found ViewSign", GameRun.Play(GameRun.Start + "show ViewSign\n", GameRun.Save(("targetLevID", "4"), ("signDate", ""))));
        // A new day gives the next day's reward.
        string save = GameRun.Save(("targetLevID", "5"), ("signDays", "2"), ("signDate", Yesterday));
        // With signDays 2 and the last sign dated yesterday, this sign-in is day 3. The award of
        // x2000 and the stored signDays of 3 confirm that.
        string output = GameRun.Play(GameRun.Start + Sign + "show ViewAward/content/items\n", save);
        Assert.Contains("item_0/num \"x2000\"", GameRun.After(output, "> show ViewAward"));
        Assert.Equal("3", GameRun.Pref(save, "signDays"));
        // After seven days the week starts again at day 1.
        save = GameRun.Save(("targetLevID", "5"), ("signDays", "7"), ("signDate", Yesterday));
        // The days list is dumped before signing, so the absence of any "/got" shows the week was
        // already reset when the view opened.
        output = GameRun.Play(GameRun.Start + "show ViewSign/content/days\n" + Sign + "show ViewAward/content/items\n", save);
        Assert.DoesNotContain("/got", GameRun.After(output, "> show ViewSign"));
        Assert.Contains("item_0/num \"x1000\"", GameRun.After(output, "> show ViewAward"));
        Assert.Equal("1", GameRun.Pref(save, "signDays"));
    }

    [Fact]
    public void AchievementReachedIsTakenOnceForItsReward()
    {
        // The two HeroData entries give item_0 a count of 2/2, so its goal is met and its button
        // is live.
        string save = GameRun.Save(("targetLevID", "5"), ("HeroData", "{\"0\":[1,1,1,1,1],\"1\":[1,1,1,1,1]}"));
        // The home button is dumped first to see its badge, then item_0 is taken, dumped and
        // tapped again to check the reward is paid once.
        string output = GameRun.Play(GameRun.Start + "show ViewHome/left/btn_achv\n" + Achv
            + "tap ViewAchv/content/list/item_0/btn_get\nwait 1\nshow ViewAchv/content/list/item_0\nshow ViewTitle/content/diamond\n"
            + "tap ViewAchv/content/list/item_0/btn_get\n", save);
        Assert.Contains("btn_achv/new_bg", GameRun.After(output, "> show ViewHome/left/btn_achv"));
        Assert.Contains("item_0/value \"2/2\"", output);
        Assert.Contains("item_0/got", GameRun.After(output, "> show ViewAchv/content/list/item_0"));
        // The diamond count goes from the starting 5 to 25, so item_0 pays 20.
        Assert.Contains("diamond/value \"25\"", GameRun.After(output, "> show ViewTitle"));
        Assert.Contains("tap: inactive ViewAchv/content/list/item_0/btn_get", output);
        // localAchv stores the ids of taken achievements as a JSON array. Here it holds only
        // item_0.
        Assert.Equal("[0]", GameRun.Pref(save, "localAchv"));
    }

    [Fact]
    public void AchievementStatesAndEveryGoalReachable()
    {
        // Taken ones show got and no button, unreached ones neither; nothing to take: no badge.
        string save = GameRun.Save(("targetLevID", "5"), ("localAchv", "[0]"),
            ("HeroData", "{\"0\":[1,1,1,1,1],\"1\":[1,1,1,1,1]}"));
        string output = GameRun.Play(GameRun.Start + "show ViewHome/left/btn_achv\n" + Achv, save);
        // Split at the first "> tap" keeps only the home button dump, since everything after the
        // achievement tap would also follow the marker.
        Assert.DoesNotContain("new_bg", GameRun.After(output, "> show ViewHome/left/btn_achv").Split("> tap")[0]);
        string list = GameRun.After(output, "> show ViewAchv");
        Assert.Contains("item_0/got", list);
        Assert.DoesNotContain("item_0/btn_get", list);
        // item_1 counts 2 of 3 with the same two heroes, so it is unreached and shows neither
        // state.
        Assert.Contains("item_1/value \"2/3\"", list);
        Assert.DoesNotContain("item_1/btn_get", list);
        Assert.DoesNotContain("item_1/got", list);
        // Four heroes at level 25 and all 36 stars reach every goal.
        save = GameRun.Save(("targetLevID", "15"), ("localDataLev", "1&3&3&3&1&3&3&3&1&3&3&3&1&3&3&3"),
            ("HeroData", "{\"0\":[1,25,1,1,1],\"1\":[1,25,1,1,1],\"2\":[1,25,1,1,1],\"3\":[1,25,1,1,1]}"));
        // The script omits the badge check and opens the list directly from home.
        list = GameRun.After(GameRun.Play(GameRun.Start + Achv, save), "> show ViewAchv");
        // Ids 0 to 13 cover all 14 goals. Each must show a live get button under this save.
        for (int id = 0; id < 14; id++) Assert.Contains("item_" + id + "/btn_get", list);
        Assert.Contains("item_13/value \"36/36\"", list);
    }

    [Fact]
    public void SettingsSwitchesTakeEffectAndAreKept()
    {
        // An empty Save gives default switches, and the same save file is reused by the second run
        // to prove the choices persist.
        string save = GameRun.Save();
        string output = GameRun.Play(GameRun.Start + Option + "show ViewSetting/content\ntap ViewSetting/content/btn_music\n"
            + "tap ViewSetting/content/btn_sound\ntap ViewSetting/content/btn_vibrate\nshow ViewSetting/content\n", save);
        // The first dump, before any tap, shows the default state: music on, vibration off.
        string before = output.Substring(output.IndexOf("> show ViewSetting")).Split("> tap")[0];
        Assert.Contains("btn_music/label \"开\"", before);
        Assert.Contains("btn_vibrate/label \"关\"", before);
        // After returns the later dump, taken after the three taps, where every label has flipped.
        string after = GameRun.After(output, "> show ViewSetting");
        Assert.Contains("btn_music/label \"关\"", after);
        Assert.Contains("btn_sound/label \"关\"", after);
        Assert.Contains("btn_vibrate/label \"开\"", after);
        // Kept by the next start, which plays no music or slogan.
        output = GameRun.Play(GameRun.Start + Option + "show ViewSetting/content\n", save);
        // The earlier run turned music and sound off, so the restart prints no sound line at all.
        Assert.DoesNotContain("[sound]", output);
        after = GameRun.After(output, "> show ViewSetting");
        Assert.Contains("btn_music/label \"关\"", after);
        Assert.Contains("btn_sound/label \"关\"", after);
        Assert.Contains("btn_vibrate/label \"开\"", after);
    }

    [Fact]
    public void GiftCodeReachesTheServer()
    {
        // Port 0 lets the system pick a free loopback port. Stopping the listener releases the
        // port so the server process can bind to it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        (string, string) hosts = ("WWW_HOSTS", "gameservice.example:8000=127.0.0.1:" + port);
        // {0} is filled with the code to type before the redeem button is tapped.
        string code = "type ViewSetting/content/code/field {0}\ntap ViewSetting/content/code/btn_code\nwait 1\n";

        // No server: the error is logged and nothing opens.
        string output = GameRun.Play(GameRun.Start + Option + string.Format(code, "XINSHOU666") + "show ViewAward\n", null, hosts);
        Assert.Contains("Err:", output);
        Assert.Contains("show: not found ViewAward", output);

        // The server is started from the test output folder with the chosen port as its only
        // argument.
        var psi = new ProcessStartInfo("dotnet", "GiftServer.dll " + port) { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardOutput = true };
        using var server = Process.Start(psi);
        try
        {
            // Blocks until the server writes its first line, so the game does not connect before
            // the server is ready.
            server.StandardOutput.ReadLine();
            // One run redeems a good code, then an unknown code, then the good code again, closing
            // each award or message view before the next try.
            output = GameRun.Play(GameRun.Start + Option + string.Format(code, "XINSHOU666") + "show ViewAward\nshow ViewTitle\n"
                + "tap ViewAward/content/btn_confirm\nwait 1\n" + string.Format(code, "NOSUCHCODE") + "show ViewMsg/content\n"
                + "tap ViewMsg/content/btn_confirm\n" + string.Format(code, "XINSHOU666") + "show ViewMsg/content\nshow ViewTitle\n", null, hosts);
            // Split index 1 is the text after the first ViewAward show, which holds the award dump
            // of the successful redeem.
            string award = output.Split("> show ViewAward")[1];
            Assert.Contains("title \"成功获得\"", award);
            Assert.Contains("item_0/num \"x5000\"", award);
            Assert.Contains("item_1/num \"x50\"", award);
            string title = output.Split("> show ViewTitle")[1];
            // Starting from 1000 coins and 5 diamonds, the code's x5000 and x50 give 6000 and 55.
            Assert.Contains("coin/value \"6000\"", title);
            Assert.Contains("diamond/value \"55\"", title);
            // The first ViewMsg dump answers the unknown code. The last one, read through After
            // below, answers the repeated good code.
            Assert.Contains("msg \"兑换码不存在\"", output.Split("> show ViewMsg")[1]);
            // A code pays once.
            Assert.Contains("msg \"兑换码已被使用\"", GameRun.After(output, "> show ViewMsg"));
            Assert.Contains("coin/value \"6000\"", GameRun.After(output, "> show ViewTitle"));
        }
        finally { server.Kill(); }
    }

    [Fact]
    public void GuideStepsShowInTurnAndStayFinished()
    {
        // NewSave starts with no guide progress, so the first guide dialog opens straight after
        // the start script.
        string save = GameRun.NewSave();
        string output = GameRun.Play(GameRun.Start + "show ViewGuide/dialog\ntap ViewGuide/bg\ntap ViewGuide/bg\nwait 1\n"
            + "show ViewGuide\ntap ViewGuide/bg\nwait 2\nshow ViewGuide\n", save);
        Assert.Contains("欢迎来到城市", GameRun.After(output, "> show ViewGuide/dialog"));
        // The second quick tap comes before the step shows and is ignored.
        string step2 = output.Substring(output.IndexOf("> show ViewGuide\n"));
        Assert.Contains("点击这里进入闯关模式", step2.Split("> tap")[0]);
        Assert.Contains("ViewGuide/hand", step2.Split("> tap")[0]);
        // After the last tap and a two-second wait, the view is inactive, so that guide has ended.
        Assert.Contains("show: inactive ViewGuide", GameRun.After(output, "> show ViewGuide"));
        // The stored guide progress of 10 is what makes the restart below skip the finished guide.
        Assert.Equal("10", GameRun.Pref(save, "localDataGuide"));
        // Restarted: the first guide stays finished, the next one shows.
        output = GameRun.Play(GameRun.Start + "show ViewGuide/dialog\n", save);
        Assert.Contains("传奇属性", GameRun.After(output, "> show ViewGuide"));
    }

    [Fact]
    public void SoundPlaysUnlessMuted()
    {
        // The script enters level 1 from the map, starts it, closes the task banner, then pauses
        // and quits back out.
        const string run = "tap ViewHome/right/btn_enter_pass\nwait 2\ntap ViewMap/scroll/viewPort/content/point/point_1\nwait 2\n"
            + "tap ViewReady/right/btn_start\nwait 2\ntap ViewLevelTask/bg\nwait 2\ntap ViewGame/top_left/btn_pause\nwait 0.5\n"
            + "tap ViewGame/dialogs/pause_dialog/btn_quit\nwait 1\n";
        string output = GameRun.Play(GameRun.Start + run, GameRun.Save());
        Assert.Contains("[sound] BGM plays bgm_0", output);
        Assert.Contains("[sound] Sound plays slogan_0", output);
        Assert.Contains("[sound] Sound plays click", output);
        Assert.Contains("[sound] BGM plays bgm_1", output);
        // Saved mute flags: sound muted keeps the music, both muted is silent.
        output = GameRun.Play(GameRun.Start + run, GameRun.Save(("SoundMute", "1")));
        Assert.DoesNotContain("[sound] Sound", output);
        Assert.Contains("[sound] BGM plays bgm_1", output);
        // A run's banner and pause leave the music switch as it was.
        string save = GameRun.Save(("SoundMute", "1"), ("BGMMute", "1"));
        Assert.DoesNotContain("[sound]", GameRun.Play(GameRun.Start + run, save));
        // The saved BGMMute flag is still 1 after the run, so entering and pausing a level never
        // rewrote it.
        Assert.Equal("1", GameRun.Pref(save, "BGMMute"));
    }
}

/// <summary>Rules reached in-process: the platform music switch and the AES round trip.</summary>
[Collection("Game")]
public class SignAchvSettingsRuleTests
{
    /// <summary>
    /// The fixture parameter lets xUnit set up the shared Game fixture before these tests run.
    /// </summary>
    public SignAchvSettingsRuleTests(GameFixture game) { }

    /// <summary>
    /// Looks up a child of the object tagged Audio by name and returns its AudioSource, whose mute
    /// flag the tests read.
    /// </summary>
    static AudioSource Source(string name) => GameObject.FindWithTag("Audio").transform.Find(name).GetComponent<AudioSource>();

    /// <summary>
    /// musicOn is set on ChannelSdk before Init because Init reads it when deciding each source's
    /// mute state.
    /// </summary>
    static void InitSound(int musicOn)
    {
        // Init fills static clip maps once; empty them so it can run again.
        foreach (string field in new[] { "soundClip", "bgmClip" })
            ((System.Collections.IDictionary)typeof(SoundManage).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        // 0 forces both channels muted, 1 forces both on, and 2 leaves the saved mute flags in
        // charge.
        ChannelSdk.musicOn = musicOn;
        SoundManage.Init();
    }

    [Fact]
    public void PlatformMusicSwitchOverridesSavedMuteFlags()
    {
        // The enable flags are saved first so the finally block can restore them, since these
        // settings outlive the test.
        bool bgm = SoundManage.isBGMEnable(), sound = SoundManage.isSoundEnable();
        try
        {
            InitSound(0);
            Assert.True(Source("BGM").mute && Source("Sound").mute);
            Assert.False(SoundManage.isBGMEnable() || SoundManage.isSoundEnable());
            InitSound(1);
            Assert.False(Source("BGM").mute || Source("Sound").mute);
            Assert.True(SoundManage.isBGMEnable() && SoundManage.isSoundEnable());
            // No phone switch: the saved flags stand.
            SoundManage.SetBGMMute(true);
            SoundManage.SetSoundMute(false);
            InitSound(2);
            Assert.True(Source("BGM").mute);
            Assert.False(Source("Sound").mute);
        }
        finally
        {
            // Enable is the inverse of mute, so the saved enable flags are negated. Init runs
            // again so the sources match the restored flags.
            SoundManage.SetBGMMute(!bgm);
            SoundManage.SetSoundMute(!sound);
            InitSound(2);
        }
    }

    [Fact]
    public void AesRoundTrip()
    {
        // The default key and IV are set before any call that encrypts or decrypts.
        AES.InitDefaultKeyIV();
        // The text includes multi-byte characters, so the round trip checks they survive
        // encryption and decoding.
        string plain = "{\"coin\":1000,\"name\":\"漆酱兔\"}";
        string cipher = AES.EncryptString(plain);
        Assert.NotEqual(plain, cipher);
        Assert.Equal(plain, AES.DecryptString(cipher));
        Assert.Equal(string.Empty, AES.DecryptString(AES.EncryptString(string.Empty)));
    }
}
