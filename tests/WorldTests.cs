// Driven through the host's start as a player would: save data across starts, the background,
// the Config scene, and the small behaviours (number displays, turning and moving parts, effects, the star sound).
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;

public class WorldTests
{
    const string Ui = "/TitleScene/Canvas/UI/";
    const string Menu = Ui + "OffsetTargetRoot/AndroidMainMenu/";

    [Fact]
    public void Job20_WhatAGameSavedIsThereAfterTheNextStart()
    {
        ToMenu();
        PlayToResult();
        var user = SingletonMono<UserData>.I();
        // The first play's distance and block count are kept, so they can be compared after the
        // restart.
        uint distance = user.migration_length, blocks = user.step_box;
        Assert.True(distance > 0 && blocks > 0);
        var file = Path.Combine(Application.persistentDataPath, "elnebex006_2");
        // The save file must not hold the field name as plain text.
        Assert.DoesNotContain("play_count", File.ReadAllText(file));     // encrypted on disk

        ToMenu(keepData: true);
        Assert.Equal(1, UserData.savedata.play_count);
        Do("click /TitleScene/Canvas/MetroAds(Clone)/btnClose");      // a house ad greets a player who has played
        Do("wait 1");
        // After a single play, the best and the previous values are the same numbers.
        Assert.Equal(distance.ToString(), Shows("/TitleScene/Canvas/Game_UI/BestJourneyPoint"));
        Assert.Equal(blocks.ToString(), Shows(Ui + "OffsetTargetRoot/BestBlockPoint"));
        Assert.Equal(distance.ToString(), Shows(Ui + "OffsetTargetRoot/PrevJourneyPoint"));
        Assert.Equal(blocks.ToString(), Shows(Ui + "OffsetTargetRoot/PrevBlockPoint"));
        // The one gem shown is the gem picked up in the first play.
        Assert.Equal("1", Shows("/TitleScene/Canvas/Game_UI/UserGemRoot/UserGemPoint"));
        Do("offline");                                                  // no continue offered: straight to the result
        PlayToResult();
        Assert.Equal(2, SaveDataMgr.Load<UserData.SaveData>().play_count);
        NoException();
    }

    [Fact]
    public void Job22_ConfigOpensOverTheTitleAndTheMenuReturnsWhenItIsUnloaded()
    {
        ToMenu();
        Do("click " + Menu + "btnConfig");
        Do("wait 1");
        // IsValid is true only while the Config scene is loaded; the title under it refuses clicks
        // until the unload.
        Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName("Config").IsValid());
        Assert.Contains("click refused", Do("click " + Ui + "btnPlay"));  // the title waits under it
        Do("unload Config");
        Do("wait 1");
        Assert.False(UnityEngine.SceneManagement.SceneManager.GetSceneByName("Config").IsValid());
        Assert.DoesNotContain("refused", Do("click " + Ui + "btnPlay"));
        Do("wait 4");
        Assert.True(SingletonMono<UserData>.I().migration_length > 0);
        NoException();
    }

    // The ground parts ScrollBG2 has pushed on screen (active), by sprite name.
    static string[] Ground()
    {
        // GetComponentsInChildren without includeInactive skips inactive objects, which is why
        // only the ground parts pushed on screen count; clouds are filtered out by name.
        return Go("ScrollBG").GetComponentsInChildren<SpriteRenderer>().Select(r => r.sprite.name).Where(n => !n.StartsWith("BG_cloud")).ToArray();
    }

    [Fact]
    public void Job21_BackgroundScrollsByGroupInTheTimeZoneColoursScaledToTheScreen()
    {
        HostGame.Start();
        // The resolution and the random seed are set before the wait, so the title's setup uses
        // both.
        Screen.SetResolution(1125, 2436, true);                        // a tall phone
        Random.InitState(1);
        Do("wait 6");
        int zone = (int)SingletonMono<UserData>.I().GetGameTimeZone();
        // The zone index picks both the icon folder and the background sprite; the two name arrays
        // differ ("evening" against "even").
        string icons = "Common/icon_" + new[] { "morn", "day", "evening", "night" }[zone];
        Assert.Equal("bg_" + new[] { "morn", "day", "even", "night" }[zone] + "_beta", Go("BackgroundImage").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Contains(Go(Ui + "btnPlay").GetComponent<Image>().sprite, Resources.LoadAll<Sprite>(icons));
        Assert.Contains(Go(Menu + "btnSoundConfig/backgraund/Checkmark").GetComponent<Image>().sprite, Resources.LoadAll<Sprite>(icons));
        // 1125/2436 ≈ 0.4618 divided by 750/1334 ≈ 0.5622 gives ≈ 0.8214, checked to four decimal
        // places on both objects.
        float scale = (1125f / 2436f) / (750f / 1334f);
        Assert.Equal(scale, Go("DeviceWall").transform.localScale.x, 4);
        Assert.Equal(scale, Go("BackgroundImage").transform.localScale.x, 4);

        // a cloud drifts left in the colour of the time zone; no ground before the run
        var cloud = Go("ScrollBG").GetComponentsInChildren<SpriteRenderer>().First(r => r.sprite.name.StartsWith("BG_cloud"));
        // Three components per zone: for zone 2, Skip(6) starts at 180, 91, 79, each divided by
        // 255; only the first three values are used.
        var rgb = new[] { 45, 170, 194, 187, 159, 67, 180, 91, 79, 76, 69, 184 }.Skip(zone * 3).Select(c => c / 255f).ToArray();
        Assert.Equal(new Color(rgb[0], rgb[1], rgb[2]), cloud.color);
        float x = cloud.transform.position.x;
        Do("wait 1");
        Assert.True(cloud.transform.position.x < x);
        Assert.Empty(Ground());

        // the run pushes the ground of group 0 (mountains); from difficulty 8 the woods come with the next flag stage
        Do("click " + Ui + "btnPlay");
        Do("wait 2");
        Assert.Equal(new[] { "BG_A_mountain" }, Ground());
        var mountain = Go("ScrollBG").GetComponentsInChildren<SpriteRenderer>().Single(r => r.sprite.name == "BG_A_mountain").transform;
        x = mountain.position.x;
        SingletonMono<UserData>.I().game_difficult = 7;
        // Polls at most 30 one-second waits, so a missing woods part fails the assertion instead
        // of hanging the test.
        for (int i = 0; i < 30 && !Ground().Contains("BG_A_woods"); i++) Do("wait 1");
        Assert.Contains("BG_A_woods", Ground());
        Assert.True(mountain.position.x < x);
        SingletonMono<UserData>.I().game_difficult = 15;               // from 16 Holland: one of its two grounds at a time
        for (int i = 0; i < 30 && !Ground().Any(n => n.StartsWith("BG_E")); i++) Do("wait 1");
        // Exactly one active ground part may start with BG_E.
        Assert.Single(Ground(), n => n.StartsWith("BG_E"));

        Do("key D");
        Do("wait 4");
        Assert.Contains(Go("ResultScene/CanvasMain/ButtonRoot/PlayerUI/ResultWindow").GetComponent<Image>().sprite, Resources.LoadAll<Sprite>(icons));
        NoException();
    }

    [Fact]
    public void Job25_NumberDisplaysFollowTheSavedBestPreviousAndKits()
    {
        ToMenu();
        var data = UserData.savedata;
        // The values are changed in memory without saving; the displays must follow within 0.1 s.
        data.migration_length = 1234; data.step_box = 56; data.migration_length_prev = 789; data.step_box_prev = 5; data.continue_kit = 15;
        Do("wait 0.1");
        Assert.Equal("1234", Shows("/TitleScene/Canvas/Game_UI/BestJourneyPoint"));
        Assert.Equal("56", Shows(Ui + "OffsetTargetRoot/BestBlockPoint"));
        Assert.Equal("789", Shows(Ui + "OffsetTargetRoot/PrevJourneyPoint"));
        Assert.Equal("5", Shows(Ui + "OffsetTargetRoot/PrevBlockPoint"));
        data.migration_length = 7; data.step_box = 10000; data.migration_length_prev = 12; data.step_box_prev = 30;
        Do("wait 0.1");                                                 // fewer digits drop the extra ones, more are added
        Assert.Equal("7", Shows("/TitleScene/Canvas/Game_UI/BestJourneyPoint"));
        Assert.Equal("10000", Shows(Ui + "OffsetTargetRoot/BestBlockPoint"));
        Assert.Equal("12", Shows(Ui + "OffsetTargetRoot/PrevJourneyPoint"));
        Assert.Equal("30", Shows(Ui + "OffsetTargetRoot/PrevBlockPoint"));

        Do("click " + Ui + "btnShop");
        Do("wait 2");
        // The shop's kit counter reads the same in-memory continue_kit and follows it when it
        // changes.
        Assert.Equal("15", Shows("/TitleScene/Canvas/ShopUI/KitCnt"));
        data.continue_kit = 3;
        Do("wait 0.1");
        Assert.Equal("3", Shows("/TitleScene/Canvas/ShopUI/KitCnt"));
        NoException();
    }

    // How far a transform has turned clockwise (degrees) since the angle z.
    static float TurnedSince(float z, Transform t)
    {
        // C#'s % keeps the sign of the dividend, hence the +360 and the second %: with z = 10 and
        // a current angle of 325, (10-325)%360 = -315, then +360 = 45, then %360 = 45.
        return ((z - t.eulerAngles.z) % 360 + 360) % 360;
    }

    [Fact]
    public void Job25_TheIndicatorAndTheWheelTurnAndTheContinueMaskSlides()
    {
        HostGame.Start();
        Random.InitState(1);
        Do("wait 2");                                                   // the title is setting up
        var indicator = Go(Ui + "Progress/Indicator").transform;
        var wheel = Go("Player/Player_graphic/wheel").transform;
        float a = indicator.eulerAngles.z, b = wheel.eulerAngles.z;
        Do("wait 0.25");
        // 45 degrees in 0.25 s, for both the indicator and the wheel, compared at zero decimal
        // places.
        Assert.Equal(45f, TurnedSince(a, indicator), 0);
        Assert.Equal(45f, TurnedSince(b, wheel), 0);

        Do("wait 4");
        UserData.savedata.migration_length = 10;                        // near the best: a continue is offered
        UserData.savedata.continue_kit = 1;
        Do("click " + Ui + "btnPlay");
        Do("wait 3");
        Do("key D");
        Do("wait 1.5");
        Do("click /TitleScene/Canvas/ContinuePopup/Button");
        Do("wait 1.5");
        // The simulated trigger stay and trigger enter put the bar on the continue point before
        // the mask is measured.
        Do("trigger stay seek_continue_point/seek_safe_area @Bar");
        Do("wait 0.1");
        Do("trigger enter seek_continue_point @Bar");
        Do("wait 0.1");
        var mask = Go("/TitleScene/Canvas/ContinueMask").transform;
        float x = mask.localPosition.x;
        Do("wait 0.5");
        // The mask moves 80 units to the right in half a second; a tap then hides it.
        Assert.Equal(x + 80f, mask.localPosition.x, 0);
        Do("tap");
        Do("wait 0.2");
        Assert.False(mask.gameObject.activeSelf);
        NoException();
    }

    [Fact]
    public void Job25_AnEffectIsGoneOnceItsParticlesStop()
    {
        ToMenu();
        Do("click " + Ui + "btnPlay");
        Do("wait 3");
        Do("collide enter Player EnemyMgr/Enemy(Clone)");               // a death by an enemy leaves the damage effect
        Do("wait 0.1");
        // The effect is still there at 0.6 s and gone by 1.2 s, after its particles have stopped.
        Assert.NotNull(Go("DamagedEffect(Clone)"));
        Do("wait 0.5");
        Assert.NotNull(Go("DamagedEffect(Clone)"));
        Do("wait 0.6");
        Assert.Null(Go("DamagedEffect(Clone)"));
        NoException();
    }

    [Fact]
    public void Job25_TheStarSoundComesWithEachNewRecordMarkShown()
    {
        ToMenu();
        UserData.savedata.step_box = 1000;                              // no block record this time: one mark, one star
        SingletonMono<UserData>.I().Save();
        PlayToResult();
        Do("wait 1");
        Assert.NotNull(Go("ResultScene/CanvasMain/ButtonRoot/PlayerUI/NewRecord_Distance"));
        Assert.Null(Go("ResultScene/CanvasMain/ButtonRoot/PlayerUI/NewRecord_Block"));
        // Exactly one star sound is logged for the single record mark shown.
        Assert.Single(HostGame.Log, l => l == "[Sound] Play kira");
        NoException();
    }

    [Fact]
    public void Job25_OnAndroidTheBootLeavesFullScreen()
    {
        HostGame.Start();
        Assert.False(Screen.fullScreen);
    }

    [Fact]
    public void Job25_TStateRunsTheEnterOnceAndAFreshFirstUpdateAfterEachChange()
    {
        var state = new TState<int>();
        int enters = 0, firsts = 0;
        // State 0's update marks step 2 and then changes to state 1; state 1 counts its first
        // update and increments its step on each update.
        state.Add(0, () => enters++, () => { if (state.Is1stUpdate()) firsts++; state.Step = 2; state.Set(1); });
        state.Add(1, () => { if (state.Is1stUpdate()) firsts++; state.Step++; });
        state.Set(0, 5);
        state.Update(0.1f);
        Assert.Equal(1, enters);
        // After the change, state 1 starts at step 0 with its first update pending and a time of
        // 0, even though state 0 had set step 2.
        Assert.True(state.Is(1, 0) && state.Is1stUpdate() && state.Time == 0);
        state.Update(0.1f);
        state.Update(0.1f);
        Assert.Equal(2, firsts);
        Assert.True(state.Is(1, 2) && !state.Is1stUpdate());
        // Two updates in state 1 count one more first update (two in all, with state 0's) and
        // raise its step to 2; the time sums both 0.1 steps.
        Assert.Equal(0.2f, state.Time, 4);
    }

    [Fact]
    public void Job25_TStateLeavesTheOldStateByItsExitAndEntersTheNextFresh()
    {
        var state = new TState<int>();
        string exits = "";
        int enters = 0;
        // On the first update state 0 is entered (enters becomes 1) and moves to 1; after the
        // outside Set(0) it is entered again (2) and moves to 2; the final Set(0) enters it a
        // third time.
        state.Add(0, () => enters++, () => state.Set(enters == 1 ? 1 : 2), () => exits += "0");
        state.Add(1, null, null, () => exits += "1");
        state.Update(0.1f);
        Assert.Equal("0", exits);                       // the state left runs its exit, not the one entered

        state.Update(0.3f);
        state.Set(0);                                   // from outside: the time starts again
        Assert.Equal(0f, state.Time);
        state.Update(0.1f);                             // to 2, which has no functions
        state.Update(0.1f);
        state.Set(0);
        state.Update(0.1f);
        Assert.Equal(3, enters);                        // the state set again is entered again
    }
}
