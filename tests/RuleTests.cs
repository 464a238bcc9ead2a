// The rules the jobs rest on: the player's data, the stage tables, the Nex8 tracker.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;
using Xunit;

public class UserDataRules
{
    /// <summary>
    /// Resets the engine and the static saved data, then creates the achievement and game-center
    /// objects before UserData, as the counts report to them.
    /// </summary>
    static UserData Fresh()
    {
        EngineDriver.Reset();
        UserData.savedata = new UserData.SaveData();
        new GameObject("AchievementCtrl").AddComponent<AchievementCtrl>();      // the counts report to it, as in "Boot"
        new GameObject("ElnebexGameCenter").AddComponent<ElnebexGameCenter>();
        return new GameObject("UserData").AddComponent<UserData>();
    }

    [Fact]
    public void RecordsKeepOnlyABetterValue()
    {
        UserData u = Fresh();
        // A record updates only on a strictly better value: 100 twice gives true then false, and
        // 50 leaves 100.
        Assert.True(u.UpdateDistanceRecord(100));
        Assert.False(u.UpdateDistanceRecord(100));
        Assert.False(u.UpdateDistanceRecord(50));
        Assert.Equal(100u, UserData.savedata.migration_length);
        Assert.True(u.UpdateBlockRecord(7));
        Assert.False(u.UpdateBlockRecord(3));
        Assert.Equal(7u, UserData.savedata.step_box);
        Assert.True(u.UpdateDistanceDailyRecord(80));
        Assert.False(u.UpdateDistanceDailyRecord(60));
        Assert.Equal(80u, UserData.savedata.migration_length_daily);
    }

    [Fact]
    public void DailyBestAndDailyPlaysStartAgainOnANewDay()
    {
        UserData u = Fresh();
        // Setting daily_date to an old day makes the next updates start a new day: 100 is taken
        // though below 500, and the daily plays restart at 1 while the total reaches 2.
        u.UpdateDistanceDailyRecord(500);
        u.UpdatePlayCount(false);
        UserData.savedata.daily_date = "20000101";
        Assert.True(u.UpdateDistanceDailyRecord(100));
        Assert.Equal(100u, UserData.savedata.migration_length_daily);
        u.UpdatePlayCount(false);
        Assert.Equal(1, UserData.savedata.daily_play_count);
        Assert.Equal(2, UserData.savedata.play_count);
    }

    [Fact]
    public void PlaysCountAndARecordPlayAddsNoInterstitialScore()
    {
        UserData u = Fresh();
        // Three plays with one of them a record give play and daily counts of 3 but an
        // interstitial score of 2.
        u.UpdatePlayCount(false);
        u.UpdatePlayCount(true);
        u.UpdatePlayCount(false);
        Assert.Equal(3, UserData.savedata.play_count);
        Assert.Equal(3, UserData.savedata.daily_play_count);
        Assert.Equal(2, UserData.savedata.intersticial_ads_score);
    }

    [Fact]
    public void GemsAddToTheTotalAndSpendingLeavesTheTotal()
    {
        UserData u = Fresh();
        // 300 added and 100 spent leave 200, while gem_total keeps the 300 ever added.
        u.AddUserGem(300);
        u.ConsumeUserGem(100);
        Assert.Equal(200u, u.GetUserGemCount());
        Assert.Equal(300u, UserData.savedata.gem_total);
    }

    [Fact]
    public void PresentBoxComesWhenItsTimeHasComeAndTheWaitStartsAgain()
    {
        UserData u = Fresh();
        Assert.False(u.isAvailablePresentBox);
        // A present time a day past makes the box available with a zero timer; clearing the flag
        // starts a new wait with a nonzero timer.
        UserData.savedata.present_box_time = DateTime.Now.AddDays(-1).Ticks;
        Assert.True(u.isAvailablePresentBox);
        Assert.Equal("00:00:00", u.GetPresentBoxTimerString());
        u.ClearAvailablePresentBoxFlag();
        Assert.False(u.isAvailablePresentBox);
        Assert.NotEqual("00:00:00", u.GetPresentBoxTimerString());
        // A time a day ahead is brought back by UpdateTimerData to no later than now.
        UserData.savedata.present_box_time = DateTime.Now.AddDays(1).Ticks;
        u.UpdateTimerData();
        Assert.True(UserData.savedata.present_box_time <= DateTime.Now.Ticks);
    }

    [Fact]
    public void VideoForGemsHasADailyLimit()
    {
        UserData u = Fresh();
        int allowed = 0;
        // Counts allowed videos, capped at 100 so a missing limit fails the range check instead of
        // looping forever; an old shop_ads_date allows them again.
        while (u.CheckAuth_ShopAdsToGem() && allowed < 100)
        {
            u.UpdateShopAdsToGemAuthCount();
            allowed++;
        }
        Assert.InRange(allowed, 1, 99);
        UserData.savedata.shop_ads_date = "20000101";
        Assert.True(u.CheckAuth_ShopAdsToGem());
    }
}

public class StageTableRules
{
    /// <summary>
    /// The stage table is private static state, so its Stage dictionary and ChainSteps list are
    /// cleared by reflection before each test and again in finally, keeping one test's entries out
    /// of the next.
    /// </summary>
    static void ClearStageTable()
    {
        const BindingFlags Static = BindingFlags.NonPublic | BindingFlags.Static;
        ((IDictionary)typeof(StagePrefabTable).GetField("Stage", Static).GetValue(null)).Clear();
        ((IList)typeof(StagePrefabTable).GetField("ChainSteps", Static).GetValue(null)).Clear();
    }

    static StageApperInfo Part(int height, bool specified = false)
    {
        // A stage part whose two ends have the same height, 1000 pixels long.
        return new StageApperInfo { leftEnd = new[] { height }, rightEnd = new[] { height }, pixelLength = 1000, isSpecifyStage = specified };
    }

    [Fact]
    public void ChainLeavesOutSpecifiedStagesAndTheNextStageSkipsExcludedOnes()
    {
        EngineDriver.Reset();
        ClearStageTable();
        try
        {
            // Stage 0 is specified, so the chain from 0 lists only 1 and 2; stage 1 has no chain
            // table; with nothing excluded the next stage is 1, and with 1 excluded it is 2.
            StagePrefabTable.SetStageInfo(0, Part(2, true));
            StagePrefabTable.SetStageInfo(1, Part(1));
            StagePrefabTable.SetStageInfo(2, Part(3));
            StagePrefabTable.ChainTable(0);
            Assert.Equal(new[] { 1, 2 }, StagePrefabTable.GetChainTable(0));
            Assert.Null(StagePrefabTable.GetChainTable(1));
            Assert.Equal(1, StagePrefabTable.GetNextStageIndex(new int[0]));
            Assert.Equal(2, StagePrefabTable.GetNextStageIndex(new[] { 1 }));
        }
        finally
        {
            ClearStageTable();
        }
    }

    [Fact]
    public void StageDataSetsLengthEmptinessAndHeight()
    {
        EngineDriver.Reset();
        ClearStageTable();
        try
        {
            StagePrefabTable.SetStageInfo(0, Part(2));
            StagePrefabTable.SetStageInfo(1, Part(2));
            // Setting data on stage 0 gives length 200, marks it empty, and makes 4 both its
            // height index and its chain end.
            StagePrefabTable.SetStageData(0, 4, 10, true);
            Assert.Equal(200f, StagePrefabTable.GetStageLength(0));
            Assert.True(StagePrefabTable.IsEmptyStage(0));
            Assert.Equal(4, StagePrefabTable.GetHeightIndex(0));
            Assert.Equal(4, StagePrefabTable.GetChainEnd(0)[0]);
            // A flag stage keeps the part's 1000-pixel length and is not empty.
            StagePrefabTable.SetFlagStageData(1, 3);
            Assert.Equal(1000f, StagePrefabTable.GetStageLength(1));
            Assert.False(StagePrefabTable.IsEmptyStage(1));
            // As title stage, stage 0 has length 0 and its height index returns to the part's 2.
            StagePrefabTable.SetTitleStageData(0);
            Assert.Equal(0f, StagePrefabTable.GetStageLength(0));
            Assert.Equal(2, StagePrefabTable.GetHeightIndex(0));
            // An index with no entry still gives length 1000, index -1 gives height 0, and height
            // index 3 lies at 360.
            Assert.Equal(1000f, StagePrefabTable.GetStageLength(9));
            Assert.Equal(0, StagePrefabTable.GetHeightIndex(-1));
            Assert.Equal(360f, StagePrefabTable.CalcPosY(3));
        }
        finally
        {
            ClearStageTable();
        }
    }
}

public class TerritoryRules
{
    [Fact]
    public void DifficultyChoosesTheLevel()
    {
        EngineDriver.Reset();
        // Expected rank for difficulties 0 to 15: for example difficulties 3 to 6 are all rank 3
        // and 15 is rank 6.
        int[] ranks = { 1, 2, 2, 3, 3, 3, 3, 4, 4, 4, 4, 4, 5, 5, 5, 6 };
        for (int diff = 0; diff < ranks.Length; diff++)
        {
            Assert.Equal(ranks[diff], TerritoryData.GetLevelData(diff).rank);
        }
        // Negative difficulty gives rank 1 and a very high one rank 15.
        Assert.Equal(1, TerritoryData.GetLevelData(-5).rank);
        Assert.Equal(15, TerritoryData.GetLevelData(1000).rank);
    }

    [Fact]
    public void LotsStayWithinTheLevelsLimits()
    {
        EngineDriver.Reset();
        TerritoryData.LevelData easy = TerritoryData.GetLevelData(0);
        TerritoryData.LevelData hard = TerritoryData.GetLevelData(1000);
        Assert.Equal(16, easy.LotNormalBlock());
        for (int i = 0; i < 300; i++)
        {
            // Each check holds over 300 draws: from height 2 the easy level goes to 1 to 3, or 1
            // to 2 with the flag set; from 4 it goes to 3 or 4, the hard level anywhere from 0 to
            // 4.
            Assert.InRange(easy.LotNextStageHeight(2, false), 1, 3);
            Assert.InRange(easy.LotNextStageHeight(2, true), 1, 2);
            Assert.InRange(easy.LotNextStageHeight(4, false), 3, 4);
            Assert.InRange(hard.LotNextStageHeight(4, false), 0, 4);
            Assert.Equal(0, hard.LotEmptyBlock(true));
            Assert.Equal(0, easy.LotEmptyBlock(false));
            Assert.Equal(0, easy.LotDamageBlock());
            // The hard level lays either no red blocks or exactly damageNum; the easy level's gems
            // are 0 or from half of gemNum up to gemNum.
            Assert.Contains(hard.LotDamageBlock(), new[] { 0, hard.damageNum });
            int gems = easy.LotGem();
            Assert.True(gems == 0 || (gems >= easy.gemNum / 2 && gems <= easy.gemNum));
        }
    }
}

public class Nex8TrackerRules
{
    const string Plugin = "net.nex8.tracking.unity.Tracker";
    /// <summary>
    /// The JSON expected for one item named Robo with code R1, quantity 2 and unit price 300; every
    /// unset text field is an empty string.
    /// </summary>
    const string ItemJson = "{\"ec1\": \"\",\"ec2\": \"\",\"ec3\": \"\",\"en\": \"Robo\",\"ew\": \"\",\"eu\": \"\",\"ei\": \"R1\",\"es\": \"\","
        + "\"ee\": \"\",\"ecy\": \"\",\"ei1\": \"\",\"ei2\": \"\",\"eq\": 2,\"eup\": 300}";

    static Nex8Tracking.Tracker Tracker()
    {
        // The instance is taken before Calls is cleared, so any calls it makes while being created
        // are not seen by the checks.
        EngineDriver.Reset();
        Nex8Tracking.Tracker tracker = Nex8Tracking.Tracker.Instance;
        AndroidJavaObject.Calls.Clear();
        return tracker;
    }

    static void AssertSent(string method, params object[] args)
    {
        // Checks only the latest call made to the plugin class: its method name and its arguments
        // in order.
        AndroidJavaCall call = AndroidJavaObject.Calls.FindLast(c => c.ClassName == Plugin);
        Assert.Equal(method, call.Method);
        Assert.Equal(args, call.Args);
    }

    [Fact]
    public void EveryCallReachesTheAndroidPlugin()
    {
        Nex8Tracking.Tracker t = Tracker();
        t.Initialize("KEY");
        AndroidJavaCall init = AndroidJavaObject.Calls.FindLast(c => c.ClassName == Plugin);
        Assert.Equal("initializeTracker", init.Method);
        // Initialize passes an AndroidJavaObject first and the key second; Debug mode is sent as
        // 1.
        Assert.IsAssignableFrom<AndroidJavaObject>(init.Args[0]);
        Assert.Equal("KEY", init.Args[1]);
        t.SetTrackingMode(Nex8Tracking.Tracker.Mode.Debug);
        AssertSent("setTrackingMode", 1);
        t.OpenedApp();
        AssertSent("openedApp");
        t.OptOutTracking();
        AssertSent("optOutTracking");
        t.StartSession();
        AssertSent("startSession");
        t.EndSession();
        AssertSent("endSession");
        t.PageView("journey://title");
        AssertSent("pageView", "journey://title");
        t.SearchedItems("robo");
        AssertSent("searchedItems", "robo");

        string url = null;
        // The URL arrives through a proxy passed to getOptOutUrl; invoking its onGetOptoutUrl
        // method hands the string to the callback.
        t.GetOptOutUrl(u => url = u);
        AndroidJavaCall get = AndroidJavaObject.Calls.FindLast(c => c.ClassName == Plugin);
        Assert.Equal("getOptOutUrl", get.Method);
        ((AndroidJavaProxy)get.Args[0]).Invoke("onGetOptoutUrl", new object[] { "https://optout" });
        Assert.Equal("https://optout", url);
    }

    [Fact]
    public void EventsCarryTheJsonOfItemsMembersAndParameters()
    {
        Nex8Tracking.Tracker t = Tracker();
        var items = new System.Collections.Generic.List<Nex8Tracking.Item>
        {
            new Nex8Tracking.Item.Builder().SetName("Robo").SetCode("R1").SetQuantity(2).SetUnitPrice(300).Build()
        };
        t.DisplayedItems(items);
        // A list of items is sent as a JSON array of item objects.
        AssertSent("displayedItems", "[" + ItemJson + "]");
        t.AddedToShippingCart(items);
        AssertSent("addedToShippingCart", "[" + ItemJson + "]");
        t.BoughtItems("order1", 600, 0, 50, 48, items);
        // The order id and the four amounts go under eo, ez, ed, ef and et, followed by the items.
        AssertSent("boughtItems", "{\"eo\": \"order1\",\"ez\": 600,\"ed\": 0,\"ef\": 50,\"et\": 48,\"items\": [" + ItemJson + "]}");
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");   // a comma before decimals
        try
        {
            // An id with a quote, a backslash and a newline must come out as valid JSON, checked
            // by parsing it back.
            t.BoughtItems("say \"hi\"\\\n", 1.5, 0, 0, 0, items);
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
        var bought = System.Text.Json.JsonDocument.Parse((string)AndroidJavaObject.Calls.FindLast(c => c.ClassName == Plugin).Args[0]).RootElement;
        Assert.Equal("say \"hi\"\\\n", bought.GetProperty("eo").GetString());
        // Under de-DE the amount 1.5 must still be written as a JSON number with a dot.
        Assert.Equal(1.5, bought.GetProperty("ez").GetDouble());

        Nex8Tracking.Member member = new Nex8Tracking.Member.Builder().SetSex(Nex8Tracking.Member.Sex.Female)
            .SetGeneration(Nex8Tracking.Member.Generation.Twenties).SetAccountId("u1").Build();
        // Female is sent as sx 2 and Twenties as gn 20; unset occupation and prefecture fields are
        // empty strings.
        const string MemberJson = "{\"sx\": 2,\"gn\": 20,\"oc\": \"\",\"pf\": \"\",\"ac\": \"u1\"}";
        t.RegisteredMember(member);
        AssertSent("registeredMember", MemberJson);
        t.LoggedIn(member);
        AssertSent("loggedIn", MemberJson);

        t.CustomEvent("stage", new System.Collections.Generic.List<Nex8Tracking.CustomParameter>
        {
            new Nex8Tracking.CustomParameter("level", 3),
            new Nex8Tracking.CustomParameter("place", "town"),
        });
        // Each parameter becomes a one-key object, a number unquoted and a string quoted; a null
        // list sends an empty string.
        AssertSent("customEvent", "stage", "[{\"level\": 3},{\"place\": \"town\"}]");
        t.CustomEvent("open", null);
        AssertSent("customEvent", "open", "");
    }
}
