/*
 * Drives the game end to end through Farm and checks what a player would see. Each test seeds
 * prefs as JSON fragments, launches, then sends player commands (click, hold, wait, focus, key,
 * quit). It asserts on UI text and visibility, PlayerPrefs values and logged analytics events.
 * FeatureKit holds shared shortcuts: it triggers rewarded ads directly by setting the "scene"
 * pref, reads widget state, and walks a farm into its promotion challenge. Game state is
 * process-wide and static, so each test owns one Farm at a time and disposes it before the next
 * starts.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Farm;
using static FeatureKit;

static class FeatureKit
{
    /// <summary>
    /// Pref fragment for the ints argument. Joined with a comma to other fragments, and paired with
    /// BarOneHarvestShort, it puts a crop-type-0 farm at its promotion gate.
    /// </summary>
    public const string Gate = "\"playerLevel\":99";
    /// <summary>Level 99's bar a few coins short of full (97538.72): the first harvest fills it.</summary>
    public const string BarOneHarvestShort = "\"currCoin\":97530";


    /// <summary>
    /// The ad close handler reads the "scene" pref to choose the reward, so it must be set before
    /// ShowAd. Tests assert right after this call without running frames, so the reward and its
    /// events land within the call. RewardAdActivity.closeEarly picks the unwatched path; Farm's
    /// constructor resets it to false.
    /// </summary>
    public static void Ad(string scene)
    {
        PlayerPrefs.SetString("scene", scene);
        ShowAdManager.Instance.ShowAd();
    }

    /// <summary>
    /// Looks the ad object up by name on every read, so it reflects whatever video the last close
    /// loaded.
    /// </summary>
    public static bool VideoLoaded => GameObject.Find("GDT").GetComponent<GDTReward>().IsReady();
    /// <summary>
    /// Counts only direct children, by activeSelf, so pips count even while an ancestor panel is
    /// hidden; e.g. proficiency 3 lights three pips.
    /// </summary>
    public static int Lit(string path) => Find(path).transform.Cast<Transform>().Count(t => t.gameObject.activeSelf);
    public static float Alpha(string path) => Find(path).GetComponent<Image>().color.a;
    public static Slider Bar(string path) => Find(path).GetComponent<Slider>();
    /// <summary>
    /// True if the event appears anywhere in the log, not only last; use Events.Last() where order
    /// matters.
    /// </summary>
    public static bool Logged(string evt) => Tianti.AppLogger.Events.Contains(evt);

    /// <summary>The knife held over both columns of crops of every ground (two crops a hold), until a promotion is won.</summary>
    public static void HarvestAll(Farm farm)
    {
        // Each ground gets two 0.1 s holds 90 units below it, one per column; a ground at (200,
        // 400) gets holds at (150, 310) and (250, 310). The success check runs before every hold,
        // so a promotion stops the sweep early. The reward challenge's NormalSuccessPanel is not
        // checked, so there every hold runs.
        foreach (Vector2 g in Scenes.Grounds)
            foreach (int dx in new[] { -50, 50 })
                if (!Shown("TiaozhanCanvas/SuccessPanel"))
                    farm.Do($"hold {g.x + dx} {g.y - 90} 0.1");
    }

    /// <summary>From a farm at the gate: the first harvest opens the challenge dialog, its button starts the challenge.</summary>
    public static void EnterPromotion(Farm farm)
    {
        // Launch ends at 2.7 s, so this waits to about 8.2 s of game time, by which the gate
        // dialog is open.
        farm.Wait(5.5f);
        farm.Do("click UICanvas/DialogPanel/TiaozhanBg/BtnGo");
        farm.Wait(0.5f);
    }
}

/// <summary>
/// Helpers keep three prefs each: "&lt;name&gt;locked" (1 once unlocked), "&lt;name&gt;state" (1
/// working, 0 resting) and "&lt;name&gt;second" (seconds in the current phase).
/// </summary>
public class HelperSpriteTests
{
    const string More = "UICanvas/HelperMoreOutput";

    [Fact]
    public void SpriteButton_LockedOpensUnlockPanel_UnlockedOpensWorkPanelWithItsBonus()
    {
        // The two helper-info tests pin offline proficiency 2 to +14% and 3 to +22%; this one
        // seeds 3.
        using var farm = new Farm(ints: "\"offlinesensibility\":3").Launch();
        // The more-output helper starts locked, so its button opens the unlock page (Bg) rather
        // than the work page.
        farm.Do("click " + More);
        farm.Wait(0.5f);
        Assert.True(Shown(More + "Panel/Bg"));
        Assert.False(Shown(More + "Panel/WorkBg"));
        Assert.Equal("Unlock Helper CHACHA", Text(More + "Panel/Bg/TitleText"));
        farm.Do("click " + More + "Panel/BtnClose");
        farm.Wait(0.5f);
        Assert.False(Shown(More + "Panel"));

        // The offline helper has no locked pref set, yet opens straight to its work page: it needs
        // no unlock.
        farm.Do("click UICanvas/HelperOffline");
        farm.Wait(0.5f);
        Assert.True(Shown("UICanvas/HelperOfflinePanel/WorkBg"));
        Assert.Equal("Offline reward+22%", Text("UICanvas/HelperOfflinePanel/WorkBg/PriceText"));
        Assert.Equal(3, Lit("UICanvas/HelperOfflinePanel/WorkBg/SensibilityRoot"));
        Assert.True(Shown("UICanvas/HelperOfflinePanel/WorkBg/WorkBtn"));
    }

    [Fact]
    public void UnlockByVideo_StartsTheHelperWorking_AndItsWorkTimeCountsUp()
    {
        using var farm = new Farm().Launch();
        farm.Do("click " + More);
        farm.Wait(0.5f);
        farm.Do("click " + More + "Panel/Bg/UnlockBtn");
        farm.Wait(2.5f);
        Assert.Equal(1, Int("moreoutputlocked"));
        Assert.Equal(1, Int("moreoutputstate"));
        Assert.True(Logged("greenSprite/Watchsuccess"));
        Assert.True(Shown("GameCanvas/AiRoot/HelperMoreOutput"));
        // The displayed countdown reads one second behind the saved counter (3 in the pref,
        // 00:00:02 shown).
        Assert.Equal("00:00:02", Text(More + "/CountDown/Text"));
        Assert.Equal(3, Int("moreoutputsecond"));
    }

    [Fact]
    public void WorkWearsOutAtOneHour_RestIsPerfectAtTenMinutes_BothButtonsSwapThePhases()
    {
        // Worked times: 3 s away brings work to 3595 and rest to 583. Launch plus 20.1 s pushes
        // work past 3600 ("01:00:") and rest past 600 (perfect).
        using var farm = new Farm(strings: Ago(3),
            ints: "\"moreoutputlocked\":1,\"moreoutputstate\":1,\"moreoutputsecond\":3592,"
                + "\"doubleoutputlocked\":1,\"doubleoutputstate\":0,\"doubleoutputsecond\":580").Launch();
        farm.Wait(0.1f);
        Assert.Equal("Resting", Text("UICanvas/HelperDoubleOutput/CountDown/Text"));
        farm.Wait(20);
        Assert.Equal("PERFECT STATE", Text("UICanvas/HelperDoubleOutput/CountDown/Text"));
        Assert.StartsWith("01:00:", Text(More + "/CountDown/Text"));
        // Speed 0.05 is the figure's animation speed once worn out at an hour of work.
        Assert.Equal(0.05f, Find("GameCanvas/AiRoot/HelperMoreOutput/Figure").GetComponent<SpriteLerp>().speed);

        farm.Do("click " + More);
        farm.Wait(0.5f);
        Assert.Equal("Fatigue 100%，So tired", Text(More + "Panel/WorkBg/StateText"));
        farm.Do("click " + More + "Panel/WorkBg/RestBtn");
        // 1.6 s is enough for the switch to save and for the rest timer to restart, shown as
        // 00:00:02 in the panel's TimePick.
        farm.Wait(1.6f);
        Assert.Equal(0, Int("moreoutputstate"));
        Assert.Equal("Resting", Text(More + "/CountDown/Text"));
        Assert.Equal("00:00:02", Text(More + "Panel/WorkBg/TimePick/Text"));

        farm.Do("click UICanvas/HelperDoubleOutput");
        farm.Wait(0.5f);
        farm.Do("click UICanvas/HelperDoubleOutputPanel/WorkBg/WorkBtn");
        farm.Wait(1.6f);
        Assert.Equal(1, Int("doubleoutputstate"));
        // Work restarts from zero, so the countdown reads 00:00:01 shortly after the switch.
        Assert.Equal("00:00:01", Text("UICanvas/HelperDoubleOutput/CountDown/Text"));
    }

    [Fact]
    public void OfflineTime_CountsIntoWork_AndTenMinutesAwayLeavesARestingHelperPerfect()
    {
        // Offline seconds add to whichever phase each helper was in. Work 100 + 700 = 800, and
        // rest 0 + 700 = 700, which passes the ten-minute perfect mark. The 15 s range allows for
        // launch time and the wait on the time server.
        using var farm = new Farm(strings: Ago(700),
            ints: "\"moreoutputlocked\":1,\"moreoutputstate\":1,\"moreoutputsecond\":100,"
                + "\"doubleoutputlocked\":1,\"doubleoutputstate\":0,\"doubleoutputsecond\":0").Launch();
        farm.Wait(0.1f);
        Assert.InRange(Int("moreoutputsecond"), 800, 815);
        Assert.StartsWith("00:13:", Text(More + "/CountDown/Text"));
        Assert.Equal("PERFECT STATE", Text("UICanvas/HelperDoubleOutput/CountDown/Text"));
        Assert.InRange(Int("doubleoutputsecond"), 700, 715);
    }
}

public class TimedBuffTests
{
    /// <summary>
    /// Both buff kinds share one pref scheme, key + "state" and key + "second", and one dialog
    /// layout, so one body serves both.
    /// </summary>
    [Theory]
    [InlineData("BuffCoin", "BuffDoubleCoinBg", "Double Price", "coin")]
    [InlineData("BuffProfit", "BuffDoubleProfitBg", "Double Harvest", "profit")]
    public void BuffVideo_Adds600s_CountingDownInTheButtonAndTheDialog(string buff, string bg, string title, string key)
    {
        using var farm = new Farm().Launch();
        string button = "UICanvas/" + buff, dialog = "UICanvas/DialogPanel/" + bg;
        farm.Do("click " + button);
        farm.Wait(0.5f);
        Assert.Equal(title, Text(dialog + "/TextLv"));
        farm.Do("click " + dialog + "/BtnWatchVideo");
        // A video adds 600 s; after this 2.5 s wait the button reads 00:09:58.
        farm.Wait(2.5f);
        Assert.Equal(1, Int(key + "state"));
        Assert.False(Shown("UICanvas/DialogPanel"));
        Assert.Equal("00:09:58", Text(button + "/TimeText"));

        farm.Do("click " + button);
        farm.Wait(0.5f);
        Assert.StartsWith("00:09:5", Text(dialog + "/Image/Text"));
        farm.Do("click " + dialog + "/BtnWatchVideo");
        farm.Wait(1.5f);
        // A second video adds another 600 s onto the remainder, 1200 less the seconds spent so
        // far, hence 1190 to 1198.
        Assert.StartsWith("00:19:5", Text(button + "/TimeText"));
        Assert.InRange(Int(key + "second"), 1190, 1198);
    }

    [Fact]
    public void AtZero_TheBuffEnds_AndTheGlowInviteReturns()
    {
        // 20 s left, 2 of them spent away, so the buff reaches zero within the 20 s wait that
        // follows launch.
        using var farm = new Farm(strings: Ago(2), ints: "\"coinstate\":1,\"coinsecond\":20").Launch();
        farm.Wait(20);
        Assert.Equal("00:00:00", Text("UICanvas/BuffCoin/TimeText"));
        Assert.Equal(0, Int("coinstate"));
        Assert.Equal(0, Alpha("UICanvas/BuffCoin/Light"));
        // The glow stays off at zero and must be back within the next 31 s.
        farm.Wait(31);
        Assert.True(Alpha("UICanvas/BuffCoin/Light") > 0);
    }

    /// <summary>
    /// Away 100 s: 600 leaves 500, less up to 10 s of launch, so state stays 1. A 60 s buff ends,
    /// with state 0 and the counter held at 0 rather than going negative.
    /// </summary>
    [Theory]
    [InlineData(600, 1, 490, 500)]
    [InlineData(60, 0, 0, 0)]
    public void OfflineTime_IsDeductedOnReturn_EndingABuffItOutlasts(int left, int state, int min, int max)
    {
        using var farm = new Farm(strings: Ago(100), ints: $"\"coinstate\":1,\"coinsecond\":{left}").Launch();
        farm.Wait(0.1f);
        Assert.Equal(state, Int("coinstate"));
        Assert.InRange(Int("coinsecond"), min, max);
    }
}

public class RewardedVideoTests
{
    [Fact]
    public void ShowAd_WatchedPaysTheScenesRewardAndCounts_UnwatchedPaysNothingAndLogsASkip_NextVideoLoads()
    {
        using var farm = new Farm().Launch();
        // A fresh farm is paid 6 coins for the free-coin video; the tests pin a level-9 farm to
        // 30.
        float coins = Game.totalCoin;
        Ad("getfreecoinscene");
        Assert.Equal(coins + 6, Game.totalCoin);
        Assert.Equal(1, Int("todayWatchTimes"));
        Assert.True(VideoLoaded);

        // The flag stays set for the rest of this test; only the next Farm's constructor clears
        // it.
        com.valroro.valrorolib.RewardAdActivity.closeEarly = true;
        Ad("getfreecoinscene");
        Assert.Equal(coins + 6, Game.totalCoin);
        Assert.Equal(1, Int("todayWatchTimes"));
        Assert.Equal("coinNotEnougth/Watchskip", Tianti.AppLogger.Events.Last());
        Assert.True(VideoLoaded);
    }

    /// <summary>
    /// Each scene maps to the pref its reward writes and to its success event. A null event means
    /// that scene logs no success event.
    /// </summary>
    [Theory]
    [InlineData("buffdoubleshouyiscene", "profitsecond", 600, "buffDoubleProfit/Watchsuccss")]
    [InlineData("buffdoublecoinscene", "coinsecond", 600, "buffDoubleCoin/Watchsuccss")]
    [InlineData("moreoutput", "moreoutputlocked", 1, "greenSprite/Watchsuccess")]
    [InlineData("doubleoutput", "doubleoutputlocked", 1, "yellowSprite/Watchsuccess")]
    [InlineData("offline", "offlinestate", 1, null)]
    [InlineData("knifewatch", "knifeWatch", 1, null)]
    public void AdClose_GrantsWhatTheSceneNames(string scene, string key, int value, string evt)
    {
        using var farm = new Farm().Launch();
        Ad(scene);
        Assert.Equal(value, Int(key));
        // Success events end in either "success" or "succss", so both spellings are matched.
        Assert.Equal(evt, Tianti.AppLogger.Events.LastOrDefault(e => e.EndsWith("success") || e.EndsWith("succss")));
        // Only the two helper scenes, whose names end in "output", write their own name to the
        // "sprite" pref; every other scene leaves it empty.
        Assert.Equal(scene.EndsWith("output") ? scene : "", PlayerPrefs.GetString("sprite"));
    }

    [Fact]
    public void AdClose_CoinScenes_PayOfflineTwice_FreeCoinsAndTheFailAward_AndShowTheTripleClaim()
    {
        // Loads scene 0 without Launch and polls until the offline dialog is up, so the offline
        // payout can be read as soon as it appears. Level 9 and 1000 s away give a nonzero offline
        // total.
        using var farm = new Farm(strings: Ago(1000), ints: "\"playerLevel\":9");
        Host.LoadScene(0);
        farm.Until(() => Game && Shown("UICanvas/DialogPanel/OfflineBg"));
        float coins = Game.totalCoin;
        Ad("offlinescene");
        Assert.True(Game.offlineTotalCoin > 0);
        Assert.Equal(coins + Game.offlineTotalCoin, Game.totalCoin);
        Assert.True(Logged("offline/Watchsuccess"));
        farm.Wait(0.5f);
        Assert.False(Shown("UICanvas/DialogPanel/OfflineBg"));

        coins = Game.totalCoin;
        Ad("getfreecoinscene");
        // At level 9 the free-coin video pays 30. The fail-award video pays another 30 (coins +
        // 60) and logs no event.
        Assert.Equal(coins + 30, Game.totalCoin);
        Assert.True(Logged("coinNotEnougth/Watchsuccess"));
        int events = Tianti.AppLogger.Events.Count;
        Ad("failscene");
        Assert.Equal(coins + 60, Game.totalCoin);
        Assert.Equal(events, Tianti.AppLogger.Events.Count);

        // The triple claim swaps the video button for BtnDouble and shows 1.5 times the current
        // total, formatted by Util.Decimal2String.
        Ad("doublecoinscene");
        const string claim = "TiaozhanCanvas/NormalSuccessPanel/SuccessBg/";
        Assert.True(Find(claim + "BtnDouble").activeSelf);
        Assert.False(Find(claim + "BtnWatchVideo").activeSelf);
        Assert.Equal(Util.Decimal2String((decimal)(Game.totalCoin * 1.5f), true), Text(claim + "CoinText"));
        Assert.True(Logged("jiangli/Watchsuccess"));
        // Four watched videos were counted: offline, free coins, fail award and the triple claim.
        Assert.Equal(4, Int("todayWatchTimes"));
    }

    [Fact]
    public void AdClosedUnwatched_LogsEachScenesSkip_AndGrantsNothing()
    {
        using var farm = new Farm().Launch();
        float coins = Game.totalCoin;
        string[] scenes = { "offlinescene", "getfreecoinscene", "doublecoinscene", "failscene", "buffdoubleshouyiscene",
            "buffdoublecoinscene", "moreoutput", "doubleoutput", "offline", "knifewatch" };
        foreach (string scene in scenes)
        {
            // Set before every call, so each ad closes unwatched whatever the previous close did
            // to the flag.
            com.valroro.valrorolib.RewardAdActivity.closeEarly = true;
            Ad(scene);
        }
        // Ten scenes but seven skips: failscene, offline and knifewatch log nothing when skipped.
        Assert.Equal(new[] { "offline/Watchskip", "coinNotEnougth/Watchskip", "jiangli/Watchskip", "buffDoubleProfit/Watchskip",
            "buffDoubleCoin/Watchskip", "greenSprite/Watchskip", "yellowSprite/Watchskip" }, Tianti.AppLogger.Events);
        Assert.Equal(coins, Game.totalCoin);
        // Summing the prefs checks in one assertion that every reward pref stayed at 0.
        Assert.Equal(0, Int("todayWatchTimes") + Int("profitsecond") + Int("coinsecond") + Int("moreoutputlocked")
            + Int("doubleoutputlocked") + Int("offlinestate") + Int("knifeWatch"));
        Assert.True(Find("TiaozhanCanvas/NormalSuccessPanel/SuccessBg/BtnWatchVideo").activeSelf);
    }
}

public class PromotionChallengeTests
{
    const string Tz = "TiaozhanCanvas/";

    /// <summary>
    /// The gate needs the crop type's own level, 99 for crop 0, and a full bar, and it never opens
    /// on the last crop (type 2). The final assertion reads: without a gate, a bar with coins
    /// levels the player past the seed, while an empty bar leaves the level unchanged.
    /// </summary>
    [Theory]
    [InlineData(0, 99, 1000000, true)]
    [InlineData(1, 99, 1000000, false)]
    [InlineData(0, 99, 0, false)]
    [InlineData(2, 199, 100000000, false)]
    public void Gate_OnlyAtTheCropsLevelWithAFullBar_AndNotOnTheLastCrop(int cropsType, int level, int coin, bool gate)
    {
        using var farm = new Farm(ints: $"\"cropsType\":{cropsType},\"playerLevel\":{level}", floats: $"\"currCoin\":{coin}").Launch();
        farm.Wait(7.5f);
        Assert.Equal(gate, Shown("UICanvas/DialogPanel/TiaozhanBg"));
        Assert.Equal(gate, Shown("UICanvas/BtnTiaozhan"));
        Assert.Equal(gate || coin == 0, Game.playerLevel == level);
    }

    [Fact]
    public void Gate_OpensTheChallenge_321Then30s_AFilledBarWinsEarly_ChosenProficiencyNextCropLevelUp_UpgradesReset()
    {
        // The upgrades and growth cycle are seeded so the promotion can be seen resetting them.
        using var farm = new Farm(ints: Gate + ",\"cropLevel\":5000000,\"speedLevel\":4,\"moreoutputLevel\":3",
            floats: BarOneHarvestShort + ",\"growthCycle\":2.5").Launch();
        farm.Wait(5.5f);
        // The button text breaks the line before "Challenge", while the dialog title uses a space;
        // both show the next level, 100.
        Assert.Equal("Lv100\nChallenge", Text("UICanvas/BtnTiaozhan/Text"));
        Assert.Equal("Lv100 Challenge", Text("UICanvas/DialogPanel/TiaozhanBg/TextLv"));
        farm.Do("click UICanvas/DialogPanel/TiaozhanBg/BtnGo");
        farm.Wait(0.5f);
        Assert.Equal("3", Text(Tz + "CountText"));
        // The bar counts milliseconds: 30000 is the 30 s limit.
        Assert.Equal(30000, Bar(Tz + "TopPanel/TimeProgress").maxValue);
        farm.Wait(1);
        Assert.Equal("2", Text(Tz + "CountText"));
        farm.Wait(2.1f);
        // Another 2.1 s takes the 3-2-1 count past its end, so the challenge clock is running
        // before the harvest.
        Assert.False(Shown(Tz + "CountText"));
        HarvestAll(farm);
        Assert.True(Shown(Tz + "SuccessPanel"));
        Assert.Equal("Upgrade to6% + 8%", Text(Tz + "SuccessPanel/SpriteBg/ToggleGroup/ToggleMoreOutput/ValueText"));

        farm.Do("click " + Tz + "SuccessPanel/SpriteBg/ToggleGroup/ToggleMoreOutput");
        farm.Do("click " + Tz + "SuccessPanel/SpriteBg/BtnGo");
        farm.Wait(0.5f);
        // Only the chosen helper gains a pip; offline stays at 1.
        Assert.Equal(2, Int("moreoutputsensibility"));
        Assert.Equal(1, Int("offlinesensibility"));
        Assert.Equal("Lv 100", Text("UICanvas/TopPanel/LevelBar/LevelText"));
        Assert.Equal("Carrot", Find("GameCanvas/TargetRoot/Ground0").transform.GetChild(0).name);
        Assert.Equal(4, PlayerPrefs.GetFloat("growthCycle"));
        // Upgrade levels sum to 3 after the reset, and the growth cycle moves from 2.5 to 4.
        Assert.Equal(3, Int("cropLevel") + Int("speedLevel") + Int("moreoutputLevel"));
    }

    [Fact]
    public void Failure_After30s_ShowsTheFailPanel_ThenTheGateGivesTheCoinAwardInstead()
    {
        using var farm = new Farm(ints: Gate, floats: BarOneHarvestShort).Launch();
        EnterPromotion(farm);
        var clock = Stopwatch.StartNew();
        // Until steps a little slower than wall time, so a 30 s game limit lands between 30 and 36
        // s of wall clock.
        farm.Until(() => Shown(Tz + "FailPanel"), 40);
        Assert.InRange(clock.Elapsed.TotalSeconds, 30, 36);
        Assert.True(Logged("tiaozhan/Fail"));
        Assert.Equal("Challenge Failed", Text(Tz + "FailPanel/FailBg/TextLv"));
        farm.Do("click " + Tz + "FailPanel/FailBg/BtnGo");
        // 5.5 s lets the farm's next harvest reach the gate again. It now offers the coin award
        // with "scene" set to failscene, and the player stays at 99.
        farm.Wait(5.5f);
        Assert.Equal(99, Game.playerLevel);
        Assert.False(Shown("UICanvas/DialogPanel/TiaozhanBg"));
        Assert.Equal("Gold Coin Award", Text("UICanvas/DialogPanel/CoinFreeBg/TextTitle"));
        Assert.True(Shown("UICanvas/DialogPanel/CoinFreeBg"));
        Assert.Equal("failscene", PlayerPrefs.GetString("scene"));
        Assert.Equal(0, Int("tzfail"));
    }

    [Fact]
    public void StopButton_LeavesThePromotion_BackToTheFarmWithoutLevelUp()
    {
        using var farm = new Farm(ints: Gate, floats: BarOneHarvestShort).Launch();
        EnterPromotion(farm);
        farm.Do("click " + Tz + "TopPanel/BtnStop");
        farm.Wait(0.5f);
        Assert.False(Shown("TiaozhanCanvas"));
        Assert.True(Shown("UICanvas/TopPanel"));
        Assert.True(Logged("tiaozhan/Stop"));
        Assert.Equal(0, Int("isTiaozhan"));
        // Stopping sets tzfail to 1, while returning through the fail panel leaves it at 0.
        Assert.Equal(1, Int("tzfail"));
        Assert.Equal(99, Int("playerLevel"));
    }
}

public class RewardChallengeTests
{
    const string Claim = "TiaozhanCanvas/NormalSuccessPanel/SuccessBg/";

    [Fact]
    public void FirstLogin_GivesAChance_AndTheThirdVideoOfTheDayAnother()
    {
        using var farm = new Farm().Launch();
        farm.Wait(0.1f);
        Assert.Equal("1/3", Text("UICanvas/JLTiaozhanBtn/CountText"));
        // Each knifewatch ad counts as a video of the day. Only the third grants a chance and sets
        // watchget.
        Ad("knifewatch");
        Ad("knifewatch");
        farm.Wait(0.1f);
        Assert.Equal("1/3", Text("UICanvas/JLTiaozhanBtn/CountText"));
        Ad("knifewatch");
        farm.Wait(0.1f);
        Assert.Equal("2/3", Text("UICanvas/JLTiaozhanBtn/CountText"));
        Assert.Equal(1, Int("watchget"));
    }

    /// <summary>In a time zone whose date now differs from UTC's, as the game's own (UTC+8) does each morning.</summary>
    [Fact]
    public void NewDay_ClearsYesterdaysClaims_AndTheDailyLoginGivesAChance()
    {
        string zone = Environment.GetEnvironmentVariable("TZ");
        // POSIX sign is inverted: Etc/GMT-14 is UTC+14, which puts the local date after UTC's when
        // UTC is past noon, and Etc/GMT+12 is UTC−12, which puts it before UTC's otherwise.
        // ClearCachedData makes .NET reread the local zone.
        Environment.SetEnvironmentVariable("TZ", DateTime.UtcNow.Hour >= 12 ? "Etc/GMT-14" : "Etc/GMT+12");
        CultureInfo.CurrentCulture.ClearCachedData();
        try
        {
            // A day away with yesterday's claims set: two chances drop to the login's one, and
            // every per-day claim clears.
            using var farm = new Farm(strings: Ago(86400),
                ints: "\"tzTimes\":2,\"loginGet\":1,\"watchget\":1,\"tzget\":1,\"todayWatchTimes\":3,\"firstTzSuccess\":1").Launch();
            farm.Wait(0.1f);
            Assert.Equal("1/3", Text("UICanvas/JLTiaozhanBtn/CountText"));
            Assert.Equal(1, Int("loginGet"));
            Assert.Equal(0, Int("watchget") + Int("tzget") + Int("todayWatchTimes") + Int("firstTzSuccess"));
        }
        finally
        {
            // Restored in finally, because the environment and the cached zone are process-wide
            // and later tests would inherit them.
            Environment.SetEnvironmentVariable("TZ", zone);
            CultureInfo.CurrentCulture.ClearCachedData();
        }
    }

    [Fact]
    public void NoChanceLeft_ShowsTheDialogWithTheClaimedWaysTicked()
    {
        // No chances left and all three ways claimed: the button opens JLDialog instead of the
        // claim dialog.
        using var farm = new Farm(strings: Ago(10), ints: "\"tzTimes\":0,\"loginGet\":1,\"watchget\":1,\"tzget\":1").Launch();
        farm.Do("click UICanvas/JLTiaozhanBtn");
        farm.Wait(0.5f);
        Assert.False(Shown("UICanvas/DialogPanel"));
        Assert.True(Shown("UICanvas/JLDialog"));
        Assert.Equal("Out of chance, Come back tomorrow", Text("UICanvas/JLDialog/Bg/ContentText"));
        // One tick per way, Text1 to Text3, each shown when its way was claimed.
        Assert.Equal(3, new[] { 1, 2, 3 }.Count(i => Shown($"UICanvas/JLDialog/Bg/Items/Text{i}/Image")));
        farm.Do("click UICanvas/JLDialog/Bg/OkBtn");
        farm.Wait(0.5f);
        Assert.False(Shown("UICanvas/JLDialog"));
    }

    [Fact]
    public void Chance_Enters15s_AWinClaimsThreeHalvesByVideo_AndTheFirstWinGivesAChance()
    {
        // Crop level 20 gives a 240-coin prize, which the video raises to 720.
        using var farm = new Farm(ints: "\"cropLevel\":20").Launch();
        farm.Do("click UICanvas/JLTiaozhanBtn");
        farm.Wait(0.5f);
        Assert.Equal("CLAIM 1/3", Text("UICanvas/DialogPanel/NormalTiaozhanBg/BtnGo/Text"));
        float coins = Game.totalCoin;
        farm.Do("click UICanvas/DialogPanel/NormalTiaozhanBg/BtnGo");
        farm.Wait(0.1f);
        // 15000 ms is a 15 s limit. Entering uses up the one chance, leaving tzTimes at 0.
        Assert.Equal(15000, Bar("TiaozhanCanvas/TopPanel/TimeProgress").maxValue);
        Assert.Equal(0, Int("tzTimes"));
        farm.Wait(3.1f);
        var clock = Stopwatch.StartNew();
        HarvestAll(farm);
        // Harvesting everything does not end this challenge early; its panel opens only when the
        // 15 s run out, hence 14 to 18 s from the end of the countdown.
        Assert.False(Shown("TiaozhanCanvas/NormalSuccessPanel"));
        farm.Until(() => Shown("TiaozhanCanvas/NormalSuccessPanel"), 25);
        Assert.InRange(clock.Elapsed.TotalSeconds, 14, 18);
        Assert.Equal("240", Text(Claim + "CoinText"));

        farm.Do("click " + Claim + "BtnWatchVideo");
        farm.Wait(0.5f);
        Assert.Equal("720", Text(Claim + "CoinText"));
        farm.Do("click " + Claim + "BtnDouble");
        farm.Wait(0.5f);
        Assert.Equal(coins + 720, Game.totalCoin);
        // The first win grants a chance, so the count is back to 1/3 after the claim.
        Assert.Equal("1/3", Text("UICanvas/JLTiaozhanBtn/CountText"));
    }
}

public class PanelTests
{
    [Fact]
    public void NextCrop_ShowsNameIconAndUnlockLevel_ItsDialogOpensAndCloses()
    {
        using var farm = new Farm().Launch();
        Assert.Equal("Carrot", Text("UICanvas/BottomPanel/NextCrop/TitleText"));
        Assert.Equal("Lv100", Text("UICanvas/BottomPanel/NextCrop/UnlockText"));
        Assert.Equal("Carrot", Find("UICanvas/BottomPanel/NextCrop/Icon").GetComponent<Image>().sprite.name);
        Assert.Equal("Lv100\nCarrot", Text("UICanvas/TopPanel/TextCrops"));
        farm.Do("click UICanvas/BottomPanel/NextCrop");
        farm.Wait(0.8f);
        const string dialog = "UICanvas/DialogPanel/CropsBg/";
        Assert.Equal("Reach Level 100 To Unlock", Text(dialog + "TextTips"));
        Assert.Equal("Carrot", Text(dialog + "Crops/TextCrops"));
        Assert.Equal("Carrot", Find(dialog + "Crops/Icon").GetComponent<Image>().sprite.name);
        farm.Do("click " + dialog + "BtnGo");
        farm.Wait(0.5f);
        Assert.False(Shown("UICanvas/DialogPanel"));
    }

    [Fact]
    public void NextCropHint_InEnglish_BreaksOnlyAfterTheLevel_ThoughTheNameHoldsAnN()
    {
        // Skips Launch so the crop name can be changed on the prefab before the hint is drawn.
        using var farm = new Farm();
        Host.LoadScene(0);
        farm.Until(() => Game);
        // A name holding a lowercase n; the hint must still break only after "Lv100".
        Game.cropsPrefabs[1].GetComponent<CropsParent>().enName = "Green bean";
        farm.Wait(0.1f);
        Assert.Equal("Lv100\nGreen bean", Text("UICanvas/TopPanel/TextCrops"));
    }

    [Fact]
    public void HelperInfo_ShowsEachProficiencyPercentAndPips_OnlyUnlockedHelpersButtons()
    {
        // Red (offline) shows without a locked pref, Green shows once unlocked, and Yellow stays
        // hidden while locked. Unset, more-output proficiency reads as 1 (+6%); double proficiency
        // 4 reads +30%.
        using var farm = new Farm(ints: "\"offlinesensibility\":2,\"moreoutputlocked\":1,\"doubleoutputsensibility\":4").Launch();
        const string side = "UICanvas/SidePanel/";
        Assert.True(Shown(side + "ButtonRed"));
        Assert.True(Shown(side + "ButtonGreen"));
        Assert.False(Shown(side + "ButtonYellow"));
        farm.Do("click " + side + "ButtonGreen");
        farm.Wait(0.6f);
        const string bg = side + "SpritePanel/SpriteBg/";
        Assert.Equal("Offline reward+14%", Text(bg + "Red/Text"));
        Assert.Equal("Crops price+6%", Text(bg + "Green/Text"));
        Assert.Equal("Double pick+30%", Text(bg + "Yellow/Text"));
        Assert.Equal(new[] { 2, 1, 4 }, new[] { "Red", "Green", "Yellow" }.Select(r => Lit(bg + r + "/Pips")));
        farm.Do("click " + bg + "BtnGo");
        farm.Wait(0.5f);
        Assert.False(Shown(side + "SpritePanel"));
    }

    [Fact]
    public void Settings_SlideInAndOut_SoundAndVibrationSwitchesAreRemembered_PrivacyLinkOpens()
    {
        using var farm = new Farm().Launch();
        const string bg = "UICanvas/SettingPanel/Bg/";
        farm.Do("click UICanvas/TopPanel/BtnMenu");
        farm.Wait(1);
        // The panel rests at x 0 when open and at x −1000 when closed, each reached within 1 s.
        Assert.Equal(0, Find(bg).transform.localPosition.x, 0.01);
        Assert.Equal("Setting", Text(bg + "TitleText"));
        farm.Do("click " + bg + "SoundRoot/SoundToggle");
        farm.Do("click " + bg + "VibateRoot/VibateToggle");
        Assert.Equal(0, Find("SoundManager/BgMusic").GetComponent<AudioSource>().volume);
        // Turning both switches off zeroes both volumes and vibration in one summed check.
        Assert.Equal(0, PlayerPrefs.GetFloat("SoundVolume") + PlayerPrefs.GetFloat("MusicVolume") + Int("vibate"));
        farm.Do("click " + bg + "BtnPolicy");
        farm.Wait(0.5f);
        Assert.Contains("OpenURL: http://valrorogames.example/PrivacyPolicy_cn.html", farm.Log);
        farm.Do("click " + bg + "BtnClose");
        farm.Wait(1);
        Assert.False(Shown("UICanvas/SettingPanel"));
        Assert.Equal(-1000, Find(bg).transform.localPosition.x, 0.01);

        // Reset over the same folder keeps the prefs file, so the relaunch must come up muted.
        Host.Reset(farm.Dir);
        farm.Launch();
        Assert.Equal(0, Find("SoundManager/BgMusic").GetComponent<AudioSource>().volume);
        farm.Do("click UICanvas/TopPanel/BtnMenu");
        farm.Wait(1);
        farm.Do("click " + bg + "SoundRoot/SoundToggle");
        farm.Do("click " + bg + "VibateRoot/VibateToggle");
        // Switched back on, music plays at 0.5 and effects at 1, and turning vibration on fires a
        // light impact.
        Assert.Equal(0.5f, Find("SoundManager/BgMusic").GetComponent<AudioSource>().volume);
        Assert.Equal(1, PlayerPrefs.GetFloat("SoundVolume"));
        Assert.Equal(1, Int("vibate"));
        Assert.Contains("[vibrate] LightImpact", farm.Log);
    }

    [Fact]
    public void KnifePanel_OpensAndCloses_TheKnifeWearsTheChosenPicture()
    {
        // Knife index 2 wears the picture named knife2.
        using var farm = new Farm(ints: "\"currKnifeIndex\":2").Launch();
        Assert.Equal("knife2", Find("GameCanvas/Knife").GetComponent<Image>().sprite.name);
        farm.Do("click UICanvas/BottomPanel/KnifeBtn");
        farm.Wait(0.8f);
        Assert.True(Shown("UICanvas/KnifePanel"));
        // The panel scales in to 1 within the 0.8 s wait.
        Assert.Equal(1, Find("UICanvas/KnifePanel/Bg").transform.localScale.x, 0.01);
        farm.Do("click UICanvas/KnifePanel/Bg/BtnClose");
        farm.Wait(0.5f);
        Assert.False(Shown("UICanvas/KnifePanel"));
    }
}

public class AppTests
{
    /// <summary>
    /// Five seconds either way absorbs the time server's lag.
    /// </summary>
    static void Near(DateTime time) => Assert.InRange((time - DateTime.Now).TotalSeconds, -5, 5);

    [Fact]
    public void ServerTime_ParsedIntoDj_ByTheGameManagerAndByDateObject()
    {
        using var farm = new Farm().Launch();
        Near(Game.dj.Date());
        // DateObject fetches on its own request, so the test polls up to 5 s for its answer.
        DateObject.Instance.InitDate();
        farm.Until(() => DateObject.Instance.dj != null, 5);
        Near(DateObject.Instance.dj.Date());
    }

    [Fact]
    public void AnalyticsEvent_ReachesTheLogger()
    {
        using var farm = new Farm().Launch();
        // Called directly, with no UI path; the event must be the only one logged and must also
        // reach the console log.
        TiantiScript.Instance.TiaozhanFail();
        Assert.Equal(new[] { "tiaozhan/Fail" }, Tianti.AppLogger.Events);
        Assert.Contains("[analytics] tiaozhan/Fail @last", farm.Log);
    }

    [Fact]
    public void Banner_LoadShowDestroyReachTheAdLibrary_NoAdShowsTheError()
    {
        using var farm = new Farm().Launch();
        GDTBanner banner = Find("GDTBanner").GetComponent<GDTBanner>();
        banner.LoadBanner();
        banner.ShowBanner();
        banner.DestoryBannerAd();
        // Carriage returns are stripped so the multi-line expected text matches whatever line
        // endings the console wrote.
        Assert.Contains("[ad] loadBanner: YOUR_GDT_APP_ID YOUR_GDT_BANNER_ID loaded\n[ad] showBannerAd: banner shown\n"
            + "[ad] destoryBannerAd: banner removed", farm.Log.Replace("\r", ""));
        // A failed banner load writes the given message into the banner's Information text.
        banner.OnNoAD("no fill");
        Assert.Equal("no fill", Text("GDTBanner/Information"));
    }

    /// <summary>The server time of an hour-old session start is refetched on return, so the offline check sees the leave.</summary>
    [Fact]
    public void Lifecycle_QuitAndFocusLossSaveTheLeaveTime_RegainRefetchesAndRerunsOffline_SpaceAndReview()
    {
        using var farm = new Farm().Launch();
        farm.Wait(0.1f);
        farm.Do("focus off");
        Near(DateTimeUtil.GetTime(PlayerPrefs.GetString("offline")));
        DateTime start = DateTime.Now.AddHours(-1);
        // An hour-old session date, plus a leave stamp 1000 s back, forces the return to refetch
        // server time. The refetch is detected by reference, as a new object replacing this one.
        DateJson before = Game.dj = new DateJson { year = start.Year + "", month = start.Month + "", day = start.Day + "",
            hour = start.Hour + "", min = start.Minute + "", sec = start.Second + "" };
        PlayerPrefs.SetString("offline", Stamp(1000));
        farm.Do("focus on");
        farm.Until(() => Game.dj != null && Game.dj != before);
        farm.Wait(0.5f);
        Assert.True(Shown("UICanvas/DialogPanel/OfflineBg"));
        Assert.True(Logged("offline/GetCoin"));

        farm.Do("key space");
        Assert.Contains("CaptureScreenshot: img.png", farm.Log);
        farm.Do("click UICanvas/TopPanel/BtnMenu");
        farm.Wait(1);
        farm.Do("click UICanvas/SettingPanel/Bg/BtnReview");
        Assert.Contains("store review asked", farm.Log);
        // Deleting the stamp first means the check sees the value written on quit, not the one
        // saved by focus off.
        PlayerPrefs.DeleteKey("offline");
        farm.Do("quit");
        Near(DateTimeUtil.GetTime(PlayerPrefs.GetString("offline")));
    }

    /// <summary>Offline income is the farm's own: a return an hour later to a farm with every crop unlocked, or to a challenge, pays none.</summary>
    [Fact]
    public void FocusRegained_WithEveryCropUnlockedOrInAChallenge_PaysNoOfflineIncome()
    {
        // This case asserts nothing itself: it passes if the return raises no engine exception,
        // which Farm's Dispose checks. It is disposed before the second Farm starts because both
        // drive the same static host and console.
        using (var farm = new Farm(ints: "\"cropsType\":3", strings: Ago(3600)).Launch())
        {
            farm.Do("focus on");
            farm.Until(() => Game.dj != null);
            farm.Wait(0.5f);
        }
        using var challenge = new Farm().Launch();
        challenge.Do("click UICanvas/JLTiaozhanBtn");
        challenge.Wait(0.5f);
        challenge.Do("click UICanvas/DialogPanel/NormalTiaozhanBg/BtnGo");
        challenge.Wait(0.5f);
        challenge.Do("focus off");
        PlayerPrefs.SetString("offline", Stamp(3600));
        challenge.Do("focus on");
        challenge.Until(() => Game.dj != null);
        challenge.Wait(0.5f);
        // A fresh farm holds no coins and is still mid-challenge, so any offline payout would show
        // here.
        Assert.Equal(0, Game.totalCoin);
        Assert.False(Logged("offline/GetCoin"));
    }

    [Fact]
    public void TimeText_IsHoursMinutesSeconds_ZeroAtZero_HoursPast24NotWrapped()
    {
        Assert.Equal("00:00:00", DateTimeUtil.ParseTimeSeconds(0));
        // 3661 s is 1 h 1 min 1 s.
        Assert.Equal("01:01:01", DateTimeUtil.ParseTimeSeconds(3661, 0));
        // 90059 s is 25 h (90000 s) plus 59 s, so hours run past 24 without wrapping.
        Assert.Equal("25:00:59", DateTimeUtil.ParseTimeSeconds(90059));
    }
}
