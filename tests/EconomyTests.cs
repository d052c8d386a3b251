/*
 * Drives the farm game end to end and checks its economy. Each test builds a Farm from saved
 * values given as JSON fragments (ints, floats, strings) and launches it. It then sends text
 * commands such as tap, hold, click, type and net, and advances game time with Wait and Until.
 * Finally it reads HUD texts, saved values, crop states and coin totals. Econ holds the scene
 * paths and helpers the classes share. The last class also calls Util's cost and coin-text
 * functions directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Farm;

static class Econ
{
    /// <summary>
    /// Scene paths of the HUD texts and bottom-panel cards that the tests read and click; card
    /// children such as /Price/Text, /LvText and /Tips are appended to them.
    /// </summary>
    public const string Level = "UICanvas/TopPanel/LevelBar/LevelText", Progress = "UICanvas/TopPanel/LevelBar/ProgressText",
        Coins = "UICanvas/TopPanel/CoinBar/CoinText", PriceCard = "UICanvas/BottomPanel/CropUpgradeCard",
        GrowCard = "UICanvas/BottomPanel/PropGrowthCycle", FreeCoins = "UICanvas/DialogPanel/CoinFreeBg";

    /// <summary>
    /// Collects every Crops component on the field from the first child of each ground in
    /// Game.groundList, in ground order, so index 0 is the first ground's first crop; on a full
    /// field this gives the 24 crops the tests count.
    /// </summary>
    public static Crops[] AllCrops() => Game.groundList.SelectMany(g => g.transform.GetChild(0).Cast<Transform>())
        .Select(t => t.GetComponent<Crops>()).ToArray();

    /// <summary>Runs a player command frame by frame, n frames at most.</summary>
    public static void Frames(IEnumerator<object> run, int n)
    {
        // MoveNext is checked first, so a command that has ended steps no further frame; each
        // frame of the command is followed by one Host.Step, which lets a test stop mid-command
        // and look at the game.
        for (; n > 0 && run.MoveNext(); n--)
            Host.Step();
    }
}

public class FarmJobTests
{
    [Fact]
    public void FarmOpens_PlantsTheSavedCropType_SetsHudCardsAndBackground_AndGuidesAFirstRunAfter8s()
    {
        using var farm = new Farm(ints: "\"cropsType\":1").Launch();
        Assert.All(Game.groundList, g => Assert.Equal("Carrot", g.transform.GetChild(0).name));
        Assert.Equal(24, Econ.AllCrops().Count(c => c.state == State.Start && c.outputValue == 3));
        Assert.Equal("bg1", Game.bgImage.sprite.name);
        Assert.Equal(("Lv 1", "0", "0 / 21"), (Text(Econ.Level), Text(Econ.Coins), Text(Econ.Progress)));
        Assert.Equal(("Carrot Price", "11"), (Text(Econ.PriceCard + "/TitleText"), Text(Econ.PriceCard + "/Price/Text")));
        Assert.Equal(("4.00", "16"), (Text(Econ.GrowCard + "/ValueText"), Text(Econ.GrowCard + "/Price/Text")));
        Assert.Equal(("Tomato", "Lv150"), (Text("UICanvas/BottomPanel/NextCrop/TitleText"), Text("UICanvas/BottomPanel/NextCrop/UnlockText")));
        Assert.False(Shown("GameCanvas/Finger"));
        // Time.time counts from launch, so this waits until 8.1 s of game time, just past the
        // guide's 8 s delay, however long the launch itself took.
        farm.Wait(8.1f - Time.time);
        Assert.True(Shown("GameCanvas/Finger") && Shown("UICanvas/ComingSoonText"));
        Assert.Equal("Click the screen to plant crops", Text("UICanvas/ComingSoonText"));
        Assert.Equal(1, Int("first"));
    }

    [Fact]
    public void FarmOpens_OnTheLastCrop_WithNoNextCropShown_AndTakesTaps()
    {
        using var farm = new Farm(ints: "\"cropsType\":2,\"playerLevel\":150").Launch();
        Assert.False(Shown("UICanvas/BottomPanel/NextCrop"));
        farm.Do("tap 220 1000");
        Assert.Equal(1, Game.count);
    }

    [Fact]
    public void FarmOpens_WithEveryCropUnlocked_SaysSoAndPlantsNothing()
    {
        // Crop type 3 lies past the last crop: the grounds stay empty, and the text that carries
        // the first-run hint shows the all-unlocked message instead.
        using var farm = new Farm(ints: "\"cropsType\":3").Launch();
        Assert.True(Shown("UICanvas/ComingSoonText"));
        Assert.Equal("You've unlocked all the crops.", Text("UICanvas/ComingSoonText"));
        Assert.All(Game.groundList, g => Assert.Equal(0, g.transform.childCount));
    }

    [Fact]
    public void Crops_RipenThenHarvestThemselves_PayFillTheBar_AndLevelUpCarryingTheSurplus()
    {
        using var farm = new Farm(floats: "\"totalCoin\":20.5,\"currCoin\":20.5").Launch();
        Crops crop = Econ.AllCrops()[0];
        farm.Until(() => crop.state == State.Finish);
        float ripe = Time.time;
        Assert.All(Econ.AllCrops(), c => Assert.Equal(State.Finish, c.state));
        Assert.Equal(20.5f, Game.totalCoin);
        farm.Until(() => Game.totalCoin > 20.5f);
        // The harvest follows about 2 s after the crops ripen; the 0.05 s margin either side
        // allows for frame timing.
        Assert.InRange(Time.time - ripe, 1.95f, 2.05f);
        Assert.All(Econ.AllCrops(), c => Assert.Equal(State.Start, c.state));
        // Worked through: 24 crops of output 1 pay 24, so 20.5 + 24 = 44.5 coins. The bar spends
        // 21 on level 2 and carries 23.5 toward the next 25, and currCoin saves that 23.5.
        Assert.Equal((2, 44.5f, 23.5f), (Game.playerLevel, Game.totalCoin, Ui.upgradeProgress.value));
        // The HUD shows whole numbers: 44.5 reads 44 and 23.5 reads 23.
        Assert.Equal(("Lv 2", "44", "23 / 25"), (Text(Econ.Level), Text(Econ.Coins), Text(Econ.Progress)));
        Assert.Equal((2, 23.5f), (Int("playerLevel"), PlayerPrefs.GetFloat("currCoin")));
    }

    /// <summary>The drop sound shows as GameManager.count set back to 0: the stand-in AudioSource keeps no one-shots.</summary>
    [Fact]
    public void TappingACrop_SpeedsGrowth_AndTheThirdTapPlaysTheDropSound()
    {
        using var farm = new Farm().Launch();
        // Waits for the first harvest; regrow marks the moment the crops start growing again.
        farm.Until(() => Game.totalCoin > 0);
        float regrow = Time.time;
        farm.Do("tap 220 1000");
        farm.Wait(0.35f);
        farm.Do("tap 220 1000");
        Assert.Equal(2, Game.count);
        farm.Wait(0.35f);
        farm.Do("tap 220 1000");
        farm.Wait(0.6f);
        Assert.Equal(0, Game.count);
        // The wait is measured from regrow, not from the last tap, so it ends 2.8 s after regrowth
        // began.
        farm.Wait(regrow + 2.8f - Time.time);
        Assert.All(Econ.AllCrops(), c => Assert.Equal(State.Finish, c.state));
    }

    [Fact]
    public void HoldingOverTheField_ShowsTheKnifeAbove_CutsRipeCropsOnly_AndLiftingHidesIt()
    {
        using var farm = new Farm().Launch();
        Crops[] crops = Econ.AllCrops();
        // A hold before anything has ripened cuts nothing and pays nothing.
        farm.Do("hold 220 890 0.2");
        Assert.Equal(0, Game.totalCoin);
        farm.Until(() => crops[0].state == State.Finish);
        // Program.Run yields the hold frame by frame, so the test can look at the knife while the
        // finger is still down.
        var hold = Program.Run("hold 220 890 0.3");
        Econ.Frames(hold, 3);
        Assert.True(Game.knife.activeSelf);
        // The knife sits 100 units above the touch point, at y 990 for a touch at y 890.
        Assert.Equal(new Vector2(220, 990), (Vector2)Game.knife.transform.position);
        Assert.Equal(1, Game.totalCoin);
        Assert.Equal(State.Start, crops[0].state);
        // Only the crop under the knife is cut: one coin is paid, that one crop is back at Start,
        // and the other 23 stay ripe.
        Assert.Equal(23, crops.Count(c => c.state == State.Finish));
        // Runs out the rest of the 0.3 s hold and its release; the knife hides and no further crop
        // is cut.
        Econ.Frames(hold, 100);
        Assert.False(Game.knife.activeSelf);
        Assert.Equal(1, Game.totalCoin);
    }

    [Fact]
    public void DebugPanel_SetsTheTypedWholeGrowthCycle_AndIgnoresOtherText()
    {
        using var farm = new Farm().Launch();
        // The change button parses the field as a whole number: "2" sets every crop's cycle to 2,
        // while "1.5" throws FormatException out of the click and leaves the cycles at 2.
        farm.Do("type Test/InputField 2");
        farm.Do("click Test/BtnChange");
        Assert.All(Econ.AllCrops(), c => Assert.Equal(2f, c.growthCycle));
        farm.Do("type Test/InputField 1.5");
        Assert.Throws<FormatException>(() => farm.Do("click Test/BtnChange"));
        Assert.All(Econ.AllCrops(), c => Assert.Equal(2f, c.growthCycle));
        farm.Do("click Test/ToggleDouble");
        Assert.True(Find("Test").GetComponent<Test>().isDouble);
    }

    [Fact]
    public void CropCard_TitleShowsItsCropName()
    {
        using var farm = new Farm().Launch();
        Assert.Equal("小麦", Text("UICanvas/TopPanel/CropCard/TitleText"));
    }
}

public class UpgradeCardTests
{
    /// <summary>A press, then a hold that repeats the upgrade once before the release.</summary>
    [Fact]
    public void CropPriceCard_WithCoins_RaisesTheLevel_PaysTheCost_ShowsTheNextPrice_RaisesEveryGround_AndTipsOnce()
    {
        // With 100 coins, the first upgrade costs the shown 11, leaving 89 at crop level 2 with a
        // next price of 14; the tip hides after that first buy.
        using var farm = new Farm(floats: "\"totalCoin\":100").Launch();
        Assert.True(Shown(Econ.PriceCard + "/Tips"));
        farm.Do("click " + Econ.PriceCard);
        farm.Wait(0.2f);
        Assert.Equal((89f, 2, "14"), (Game.totalCoin, Int("cropLevel"), Text(Econ.PriceCard + "/Price/Text")));
        Assert.False(Shown(Econ.PriceCard + "/Tips"));
        // Held 0.25 s, the press repeats once before release: 89 − 14 − 22 = 53 coins, the card
        // reads level 4 with a next price of 31, and every crop's output becomes 4.
        farm.Do("click " + Econ.PriceCard + " 0.25");
        farm.Wait(0.2f);
        Assert.Equal(89 - Util.CropsNextLevelNeedCoin(2) - Util.CropsNextLevelNeedCoin(3), Game.totalCoin, 3);
        Assert.Equal(("Lv4", "31", "53"), (Text(Econ.PriceCard + "/LvText"), Text(Econ.PriceCard + "/Price/Text"), Text(Econ.Coins)));
        Assert.All(Econ.AllCrops(), c => Assert.Equal(4f, c.outputValue));
        Assert.False(Shown(Econ.PriceCard + "/Tips"));
    }

    [Fact]
    public void CropPriceCard_FifthPressShortOfCoins_OffersFreeCoins_PaidAfterTheVideo()
    {
        // At level 10 and crop level 2 with no coins, the first four presses fail without a
        // dialog; the fifth opens the free-coins offer of 72.
        using var farm = new Farm(ints: "\"playerLevel\":10,\"cropLevel\":2").Launch();
        for (int i = 0; i < 4; i++)
            farm.Do("click " + Econ.PriceCard);
        Assert.False(Shown("UICanvas/DialogPanel"));
        farm.Do("click " + Econ.PriceCard);
        Assert.True(Shown(Econ.FreeCoins));
        Assert.Equal(("More Coin", "72"), (Text(Econ.FreeCoins + "/TextTitle"), Text(Econ.FreeCoins + "/Image/CoinText")));
        farm.Do("click " + Econ.FreeCoins + "/BtnWatchVideo");
        // The 72 reaches both the live total and the saved totalCoin within half a second, and the
        // dialog closes in the next half second.
        farm.Wait(0.5f);
        Assert.Equal((72f, 72f), (Game.totalCoin, PlayerPrefs.GetFloat("totalCoin")));
        Assert.Equal("72", Text(Econ.Coins));
        farm.Wait(0.5f);
        Assert.False(Shown("UICanvas/DialogPanel"));
    }

    [Fact]
    public void GrowthSpeedCard_CutsTheCycleByTheCropTypesStep_DownToFull_SavedAndAppliedToEveryCrop()
    {
        // For crop type 1 the cycle steps by 0.05, from 0.9 to 0.85 to 0.80. At 0.80 the card
        // reads Full at Lv3, stops taking clicks, and that value is saved and given to every crop.
        using var farm = new Farm(ints: "\"cropsType\":1", floats: "\"totalCoin\":100,\"growthCycle\":0.9").Launch();
        farm.Do("click " + Econ.GrowCard);
        farm.Wait(0.2f);
        Assert.Equal("0.85", Text(Econ.GrowCard + "/ValueText"));
        Assert.All(Econ.AllCrops(), c => Assert.Equal(PlayerPrefs.GetFloat("growthCycle"), c.growthCycle));
        farm.Do("click " + Econ.GrowCard);
        farm.Wait(0.2f);
        Assert.Equal(("0.80", "Full", "Lv3"), (Text(Econ.GrowCard + "/ValueText"), Text(Econ.GrowCard + "/Price/Text"), Text(Econ.GrowCard + "/LvText")));
        Assert.False(Find(Econ.GrowCard).GetComponent<Button>().interactable);
        Assert.Equal(0.8f, PlayerPrefs.GetFloat("growthCycle"));
        Assert.All(Econ.AllCrops(), c => Assert.Equal(0.8f, c.growthCycle));
    }

    [Fact]
    public void HelperCard_Locked_UnlocksByVideo_ThenBuysLevelsWithCoins()
    {
        const string card = "UICanvas/BottomPanel/MoreOutputCard";
        using var farm = new Farm(floats: "\"totalCoin\":100").Launch();
        Assert.True(Shown(card + "/WatchVideo"));
        // The other helper's unlock dialog is opened and closed first; the MoreOutput click then
        // opens the same dialog with this helper's name.
        farm.Do("click UICanvas/BottomPanel/DoubleOutputCard");
        farm.Do("click UICanvas/DialogPanel/UnlockSpriteBg/BtnClose");
        farm.Wait(0.5f);
        farm.Do("click " + card);
        Assert.True(Shown("UICanvas/DialogPanel/UnlockSpriteBg"));
        Assert.Equal("Green elve", Text("UICanvas/DialogPanel/UnlockSpriteBg/TextLv"));
        farm.Do("click UICanvas/DialogPanel/UnlockSpriteBg/BtnWatchVideo");
        farm.Wait(1f);
        Assert.False(Shown(card + "/WatchVideo"));
        Assert.True(Shown(card + "/ValueText"));
        // Only the helper whose dialog was open last is unlocked (moreoutputlocked 1,
        // doubleoutputlocked 0), and the day's watch count becomes 1.
        Assert.Equal((1, 0, 1), (Int("moreoutputlocked"), Int("doubleoutputlocked"), Int("todayWatchTimes")));
        Assert.StartsWith("00:00:0", Text("UICanvas/HelperMoreOutput/CountDown/Text"));
        farm.Do("click " + card);
        farm.Wait(0.2f);
        // Level 2 costs 16 (100 to 84); the card then shows the next price of 21 and a value of
        // 0.80.
        Assert.Equal((84f, 2), (Game.totalCoin, Int("moreoutputLevel")));
        Assert.Equal(("Lv2", "21", "0.80"), (Text(card + "/LvText"), Text(card + "/Price/Text"), Text(card + "/ValueText")));
    }

    [Fact]
    public void HelperCard_Level11IsFull_AndBuysNoMore()
    {
        const string card = "UICanvas/BottomPanel/MoreOutputCard";
        using var farm = new Farm(ints: "\"moreoutputlocked\":1,\"moreoutputLevel\":10", floats: "\"totalCoin\":1000").Launch();
        // The value grows 0.4 a level, giving 4.00 at level 10 and 4.40 at level 11. Level 11
        // reads Full, and a further click leaves coins and level unchanged.
        Assert.Equal("4.00", Text(card + "/ValueText"));
        farm.Do("click " + card);
        farm.Wait(0.2f);
        Assert.Equal(("Lv11", "4.40", "Full"), (Text(card + "/LvText"), Text(card + "/ValueText"), Text(card + "/Price/Text")));
        float coins = Game.totalCoin;
        farm.Do("click " + card);
        farm.Wait(0.2f);
        Assert.Equal((coins, 11), (Game.totalCoin, Int("moreoutputLevel")));
    }

    [Fact]
    public void VideoButton_WithTheNetworkOff_ShowsNoConnection_WhoseButtonClosesIt()
    {
        using var farm = new Farm().Launch();
        // Five growth-card presses with no coins open the free-coins offer, under its
        // short-of-gold title.
        for (int i = 0; i < 5; i++)
            farm.Do("click " + Econ.GrowCard);
        Assert.Equal("Not enough gold?", Text(Econ.FreeCoins + "/TextTitle"));
        farm.Do("net off");
        farm.Do("click " + Econ.FreeCoins + "/BtnWatchVideo");
        farm.Wait(0.5f);
        Assert.True(Shown("UICanvas/NoConnectDialog"));
        Assert.Equal("Network error", Text("UICanvas/NoConnectDialog/NoNetBg/Text"));
        // With the network off the ad is never asked to show: no ShowReward appears in the log,
        // closing the dialog pays nothing, and coins stay at 0.
        Assert.DoesNotContain("ShowReward", farm.Log);
        farm.Do("click UICanvas/NoConnectDialog/NoNetBg/BtnGo");
        farm.Wait(0.5f);
        Assert.False(Shown("UICanvas/NoConnectDialog"));
        Assert.Equal(0, Game.totalCoin);
    }
}

public class OfflineAndSaveTests
{
    [Fact]
    public void OfflineIncome_Over15Minutes_PaysByTheFormula_ShowsIt_AndDoublesByVideo()
    {
        // Quit 3661 s ago, past the 15-minute floor. The pay is 732 × 1.06 × 80 × 0.5 = 31036.8,
        // shown as 31.04K, and the video doubles the saved total to 62073.6, shown as 62.07K.
        using var farm = new Farm(strings: Ago(3661)).Launch();
        float coins = 732 * 1.06f * 80 * 0.5f;
        Assert.True(Shown("UICanvas/DialogPanel/OfflineBg"));
        Assert.Equal("31.04K", Text("UICanvas/DialogPanel/OfflineBg/CoinText"));
        Assert.Equal(coins, Game.totalCoin, 1);
        farm.Do("click UICanvas/DialogPanel/OfflineBg/BtnWatchVideo");
        farm.Wait(1f);
        Assert.Equal(2 * coins, PlayerPrefs.GetFloat("totalCoin"), 1);
        Assert.Equal("62.07K", Text(Econ.Coins));
        Assert.False(Shown("UICanvas/DialogPanel"));
    }

    [Fact]
    public void ReadData_MakesTheDefaultFile_ThenReadsItIntoTheHud()
    {
        using var farm = new Farm().Launch();
        DataManager data = Find("DataManager").GetComponent<DataManager>();
        // The first ReadData writes the default gamedata.json with 6 crop entries under the farm's
        // Data folder. The second reads it back into the HUD, over the cleared coin text, using
        // the 等级 form and 0 / 0 progress.
        data.ReadData();
        string file = Path.Combine(farm.Dir, "Data", "gamedata.json");
        Assert.Equal(6, JsonMapper.ToObject<GameData>(File.ReadAllText(file)).cropsList.Length);
        Ui.textTotalCoin.text = "";
        data.ReadData();
        Assert.Equal(("等级1", "0", "0 / 0"), (Text(Econ.Level), Text(Econ.Coins), Text(Econ.Progress)));
    }

    [Fact]
    public void WriteData_SavesLevelCoinsAndOneCropEntryAGround()
    {
        using var farm = new Farm(ints: "\"playerLevel\":5,\"cropLevel\":3", floats: "\"totalCoin\":123.5").Launch();
        DataManager data = Find("DataManager").GetComponent<DataManager>();
        data.ReadData();
        // WriteData stores the saved level and coins, plus one entry per ground. Each entry
        // carries the name 小麦 and crop level 3, as both its level and its output.
        data.WriteData();
        GameData saved = JsonMapper.ToObject<GameData>(File.ReadAllText(Path.Combine(farm.Dir, "Data", "gamedata.json")));
        Assert.Equal((5, 123.5), (saved.playerLevel, saved.totalCoin));
        Assert.Equal(6, saved.cropsList.Length);
        Assert.All(saved.cropsList, c => Assert.Equal(("小麦", 3, 3.0), (c.cropsName, c.level, c.outputValue)));
        data.ReadData();
        Assert.Equal(("等级5", "123.5"), (Text(Econ.Level), Text(Econ.Coins)));
    }
}

public class EconomyRuleTests
{
    [Fact]
    public void CostCurves_RiseWithEveryLevel()
    {
        // Each of the three cost curves must be positive at level 1 and strictly rising through
        // level 300.
        foreach (Func<int, float> cost in new Func<int, float>[] { Util.PlayerNextLevelNeedCoin, Util.CropsNextLevelNeedCoin, Util.PropUpgradeNeedCoin })
        {
            Assert.True(cost(1) > 0);
            for (int level = 1; level < 300; level++)
                Assert.True(cost(level + 1) > cost(level), $"level {level}");
        }
    }

    [Fact]
    public void CoinText_WholeBelow1000_ThenTwoDecimalsWithKOrM()
    {
        // Below 1000 the fraction is cut, not rounded, so 950.7 gives 950. From 1000 up the text
        // has two decimals with K or M, and 999999 rounds up into 1.00M. With false the whole
        // number is kept with no suffix.
        Assert.Equal("950", Util.Decimal2String(950.7m, true));
        Assert.Equal("1.50K", Util.Decimal2String(1500m, true));
        Assert.Equal("2.35M", Util.Decimal2String(2351000m, true));
        Assert.Equal("1.00M", Util.Decimal2String(999999m, true));
        Assert.Equal("1500", Util.Decimal2String(1500.2m, false));
    }

    [Theory]
    [InlineData("", 24f)]
    [InlineData("\"coinstate\":1,\"coinsecond\":600", 48f)]
    [InlineData("\"moreoutputstate\":1,\"moreoutputlocked\":1,\"moreoutputsensibility\":2", 24 * 1.14f)]
    [InlineData("\"profitstate\":1,\"profitsecond\":600", 48f)]
    public void Harvest_PaysOutput_DoubledByTheCoinBuff_RaisedByTheWorkingHelper_DoubledByTheProfitBuff(string prefs, float firstRound)
    {
        // Ago(3) puts the last quit under the 15-minute floor, so only the first harvest adds
        // coins. 24 crops of output 1 pay 24; either buff doubles that to 48, and the working
        // helper at level 2 makes it 24 × 1.14.
        using var farm = new Farm(ints: prefs, strings: Ago(3)).Launch();
        farm.Until(() => Game.totalCoin > 0);
        Assert.Equal(firstRound, Game.totalCoin, 3);
    }

    [Fact]
    public void Harvest_InAChallenge_CountsTheBuff_ButPaysNothingOnceCanPlayIsOff()
    {
        using var farm = new Farm(ints: "\"coinstate\":1").Launch();
        farm.Do("click UICanvas/JLTiaozhanBtn");
        farm.Wait(0.5f);
        farm.Do("click UICanvas/DialogPanel/NormalTiaozhanBg/BtnGo");
        farm.Wait(3.5f);
        Crops[] crops = Econ.AllCrops();
        farm.Until(() => crops[0].state == State.Finish);
        farm.Do("hold 220 890 0.2");
        // Inside the challenge, one cut crop of output 1 counts 2 into currLevelCoin under the
        // coin buff.
        Assert.Equal(2f, Game.currLevelCoin);
        Find("TiaozhanCanvas").GetComponent<TiaozhanCanvas>().canPlay = false;
        // With canPlay off, a cut at another crop adds nothing.
        farm.Do("hold 320 890 0.2");
        Assert.Equal(2f, Game.currLevelCoin);
    }

    [Fact]
    public void OfflineIncome_CountsCropOutputAndOfflineProficiency_CappedAt5000Cycles()
    {
        using var farm = new Farm(ints: "\"cropLevel\":2,\"offlinesensibility\":3", strings: Ago(36000)).Launch();
        // The 10-hour absence is capped at 5000 cycles: 5000 × output 2 × 1.22 × 40 = 488000,
        // shown as 488.00K.
        Assert.Equal(5000 * 2 * 1.22f * 40, Game.totalCoin, 0);
        Assert.Equal("488.00K", Text("UICanvas/DialogPanel/OfflineBg/CoinText"));
    }

    [Fact]
    public void OfflineIncome_Under15Minutes_PaysNothingAndShowsNoDialog()
    {
        // 14 minutes away is under the 15-minute floor.
        using var farm = new Farm(strings: Ago(14 * 60)).Launch();
        farm.Wait(0.5f);
        Assert.False(Shown("UICanvas/DialogPanel"));
        Assert.Equal(0, Game.totalCoin);
    }

    [Fact]
    public void LevelUp_StopsAtThePromotionGate_EvenWithCoinsToSpare()
    {
        // Gives coins for level 99 plus twice the cost of level 100. The level still stops at 99,
        // live and saved, with the bar held full.
        float coins = Util.PlayerNextLevelNeedCoin(98) + Util.PlayerNextLevelNeedCoin(99) * 2;
        using var farm = new Farm(ints: "\"playerLevel\":98", floats: $"\"currCoin\":{coins}").Launch();
        farm.Until(() => Game.totalCoin > 0);
        farm.Wait(6f);
        Assert.Equal((99, 99), (Game.playerLevel, Int("playerLevel")));
        Assert.Equal(Ui.upgradeProgress.maxValue, Ui.upgradeProgress.value);
    }
}
