// The title's menu driven through the host's start as a player would: pause, sound, help, review/App+ links, share.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;

public class MenuTests
{
    /// <summary>
    /// Menu reaches the Android main menu's buttons, Pause the run's pause toggle and High the
    /// result's high-score buttons.
    /// </summary>
    const string Menu = "/TitleScene/Canvas/UI/OffsetTargetRoot/AndroidMainMenu/";
    const string Pause = "/TitleScene/Canvas/Game_UI/PauseToggle/";
    const string High = "ResultScene/CanvasMain/ButtonRoot/buttons_HighScore/";

    // The robot's running sound (a loop on one of the sound player's sources), null when none plays.
    static AudioSource RunningSound()
    {
        // Searches every AudioSource on the Sound singleton by clip name and isPlaying, so a
        // source that is stopped or faded out gives null while a muted one at volume 0 is still
        // found.
        return SingletonMono<Sound>.I().GetComponents<AudioSource>()
            .FirstOrDefault(a => a.isPlaying && a.clip != null && a.clip.name == "soundeffectlab_car-idling1");
    }

    [Fact]
    public void Job12_PauseStopsTimeAndSoundThenATapOrPlayResumes()
    {
        ToMenu();
        Do("click /TitleScene/Canvas/UI/btnPlay");
        Do("wait 2");
        var user = SingletonMono<UserData>.I();
        // Pausing sets timeScale to 0, turns the running sound down to volume 0 and swaps in the
        // Play button; over 2 s the distance must not grow.
        Do("click " + Pause + "Pause");
        Do("wait 0.1");
        uint distance = user.migration_length;
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(0f, RunningSound().volume);
        Assert.NotNull(GameObject.Find(Pause + "Play"));
        Do("wait 2");
        Assert.Equal(distance, user.migration_length);  // nothing moves while paused

        Do("tap");                                      // a tap on the screen resumes
        Do("wait 1");
        // One second after the tap time runs again, the sound is audible, the distance has grown
        // and the Pause button is back.
        Assert.Equal(1f, Time.timeScale);
        Assert.True(RunningSound().volume > 0f);
        Assert.True(user.migration_length > distance);
        Assert.NotNull(GameObject.Find(Pause + "Pause"));

        // Pausing then clicking Play at once restores timeScale 1 without waiting.
        Do("click " + Pause + "Pause");
        Do("click " + Pause + "Play");                  // so does the play button
        Assert.Equal(1f, Time.timeScale);
        EngineDriver.Pause(true);                       // leaving the app mid-run pauses the game
        Assert.Equal(0f, Time.timeScale);
        EngineDriver.Pause(false);
        Do("click " + Pause + "Play");
        Assert.Equal(1f, Time.timeScale);
        NoException();
    }

    [Fact]
    public void Job13_SoundToggleMutesIsSavedAndStaysMutedAfterARestart()
    {
        ToMenu();
        Assert.NotNull(RunningSound());
        // After PauseAll, two other sounds start and ReplayAll must bring the running sound back.
        Sound.player.PauseAll();                        // a paused sound keeps its source while others play
        Sound.player.Play("kira");
        Sound.player.Play("ng__DM-CGS-22");
        Sound.player.ReplayAll();
        Assert.NotNull(RunningSound());
        // The toggle mutes within 1 s, the running sound is no longer found and isMute is saved.
        Do("click " + Menu + "btnSoundConfig");
        Do("wait 1");
        Assert.True(Sound.player.isMute);
        Assert.Null(RunningSound());                    // the running sound fades out
        Assert.True(SaveDataMgr.Load<UserData.SaveData>().isMute);

        ToMenu(true);                                   // the game started again on the same data
        // After the restart the toggle reads on and a whole run logs no "[Sound]" line.
        Assert.True(GameObject.Find(Menu + "btnSoundConfig").GetComponent<Toggle>().isOn);
        Do("click /TitleScene/Canvas/UI/btnPlay");
        Do("wait 2");
        Assert.True(Sound.player.isMute);
        Assert.DoesNotContain(HostGame.Log, l => l.StartsWith("[Sound]"));

        Do("key D");                                    // back on the title, sound on again
        Do("wait 4");
        // Retry from the result returns to the title, where the toggle unmutes, saves isMute false
        // and the running sound plays again.
        Do("click ResultScene/CanvasMain/ButtonRoot/buttons/RetryButton");
        Do("wait 2");
        Do("click " + Menu + "btnSoundConfig");
        Do("wait 1");
        Assert.False(Sound.player.isMute);
        Assert.False(SaveDataMgr.Load<UserData.SaveData>().isMute);
        Assert.NotNull(RunningSound());
        NoException();
    }

    [Fact]
    public void Job14_HelpPageOpensItsThreeLinksAndCloses()
    {
        ToMenu();
        Do("click " + Menu + "btnHelp");
        Assert.NotNull(GameObject.Find("/TitleScene/Canvas/HelpPage"));
        // Do returns the output of its command, so joining three clicks gathers all three OpenURL
        // lines in one string.
        string opened = Do("click /TitleScene/Canvas/HelpPage/btnFacebook") + Do("click /TitleScene/Canvas/HelpPage/btnOtherApps")
            + Do("click /TitleScene/Canvas/HelpPage/btnTokusyohou");
        Assert.Contains("[OpenURL] YOUR_FACEBOOK_URL", opened);
        Assert.Contains("[OpenURL] YOUR_WEB_PAGE_URL", opened);
        Assert.Contains("[OpenURL] YOUR_TOKUSYOHOU_URL", opened);
        Do("click /TitleScene/Canvas/HelpPage/btnClose");
        Assert.Null(GameObject.Find("/TitleScene/Canvas/HelpPage"));
        Assert.NotNull(GameObject.Find(Menu + "btnHelp"));
        NoException();
    }

    [Fact]
    public void Job15_ReviewAndAppPlusLinksAndTheReviewAskAfterTheSeventhPlay()
    {
        const string Review = "[OpenURL] YOUR_REVIEW_PAGE_URL";
        ToMenu();
        // Favorite opens the review page and App+ the artist page.
        Assert.Contains(Review, Do("click " + Menu + "btnFavorite"));
        Assert.Contains("[OpenURL] YOUR_ARTIST_PAGE_URL", Do("click " + Menu + "btnAppPlus"));

        UserData.savedata.play_count = 6;               // the seventh play asks for a review at Retry
        UserData.savedata.beginer_cnt = 5;
        // Saved at 6 plays and 5 beginner runs, the next run is the seventh play.
        SingletonMono<UserData>.I().Save();
        Do("click /TitleScene/Canvas/UI/btnPlay");
        Do("wait 3");
        Do("key D");
        Do("wait 4");
        // The high-score result offers Favorite, which opens the review page too.
        Assert.Contains(Review, Do("click " + High + "FavoriteButton"));
        // Retry now shows the rate dialog; ok opens the review page, saves the current app version
        // as reviewed and counts one ask.
        Do("click " + High + "RetryButton");
        Assert.True(PlatformDialog.IsShowing);
        Assert.Equal(TextData.rateItNow, PlatformDialog.Message);
        Assert.Contains(Review, Do("dialog ok"));
        var saved = SaveDataMgr.Load<UserData.SaveData>();
        Assert.Equal(Application.version, saved.reviewed_version);
        Assert.Equal(1, saved.ask_rate_count);
        NoException();
    }

    [Fact]
    public void Job17_ShareFromTheTitleAndFromTheResult()
    {
        ToMenu();
        UserData.savedata.migration_length = 321;
        // The title's share text uses the saved best, 321; the 2 s wait collects the screenshot
        // and the Android share intent steps.
        string shared = Do("click " + Menu + "btnShare") + Do("wait 2");
        Assert.Contains("[CaptureScreenshot]", shared);
        Assert.Contains("putExtra(\"android.intent.extra.TEXT\", \"I just reached 321 in #Journey !\")", shared);
        Assert.Contains("setType(\"image/png\")", shared);
        Assert.Contains("currentActivity.startActivity(<android.content.Intent.createChooser>)", shared);

        Do("click /TitleScene/Canvas/UI/btnPlay");      // the menu answers again
        Do("wait 3");
        Do("key D");
        Do("wait 4");
        uint distance = SingletonMono<UserData>.I().migration_length;
        // Sharing from the result uses this run's distance, adds "yay !" and attaches the image as
        // the stream extra.
        shared = Do("click ResultScene/CanvasMain/ButtonRoot/buttons/ShareButton");
        Assert.Contains("putExtra(\"android.intent.extra.TEXT\", \"I just reached " + distance + " in #Journey ! yay !\")", shared);
        Assert.Contains("android.intent.extra.STREAM", shared);
        NoException();
    }
}
