// The result screen after a run, then Retry, driven through the host's start as a player would.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;

public class ResultTests
{
    /// <summary>
    /// All result paths start from the scene root by name, without a leading "/".
    /// </summary>
    const string Result = "ResultScene/CanvasMain/ButtonRoot/";

    [Fact]
    public void Job9_ResultCountsRecordsSavesAndRetryGoesBackToTheTitle()
    {
        ToMenu();
        var user = SingletonMono<UserData>.I();
        // 100 gems and 5 beginner runs are saved before the run.
        UserData.savedata.gem = 100;
        UserData.savedata.beginer_cnt = 5;              // no longer a beginner
        user.Save();

        // a new record: the high-score buttons (with Favorite), the distance mark, everything saved
        PlayToResult();
        // The one flag passed in PlayToResult gives 1 gem, so saved gems become 101, flags 1,
        // plays 1 and beginner runs 6; best and previous both equal this run's distance.
        uint distance = user.migration_length;
        Assert.True(distance > 0);
        Assert.Equal(distance.ToString(), Shows(Result + "PlayerUI/Distance_Score_Root"));
        Assert.Equal(user.step_box.ToString(), Shows(Result + "PlayerUI/Box_Score_Root"));
        Assert.Equal("1", Shows(Result + "PlayerUI/Gem_num_Root"));
        Assert.NotNull(Go(Result + "PlayerUI/NewRecord_Distance"));
        Assert.NotNull(Go(Result + "buttons_HighScore/FavoriteButton"));
        Assert.Null(Go(Result + "buttons"));
        var saved = SaveDataMgr.Load<UserData.SaveData>();
        Assert.Equal(distance, saved.migration_length);
        Assert.Equal(distance, saved.migration_length_prev);
        Assert.Equal(1, saved.play_count);
        Assert.Equal(1u, saved.flag_count);
        Assert.Equal(101u, saved.gem);
        Assert.Equal(6, saved.beginer_cnt);
        Assert.Contains(HostGame.Log, l => l.Contains("[Social] score " + distance + " to leaderboard_journey"));
        // The array is indexed by the time-zone value, and the Retry icon must be one of the
        // sprites loaded for that zone.
        var zone = new[] { "morn", "day", "evening", "night" }[(int)user.GetGameTimeZone()];
        Assert.Contains(Go(Result + "buttons_HighScore/RetryButton").GetComponent<Image>().sprite, Resources.LoadAll<Sprite>("Common/icon_" + zone));

        HostGame.Do("click " + Result + "buttons_HighScore/RetryButton");
        HostGame.Do("wait 2");
        Assert.Null(Go("ResultScene"));
        Assert.NotNull(Go("/TitleScene/Canvas/UI/btnPlay"));

        // no record, far from the best (no continue offered): the plain buttons; the interstitial comes at Retry by score
        UserData.savedata.migration_length = 100000;
        UserData.savedata.intersticial_ads_score = 5;
        user.Save();
        PlayToResult();
        Assert.Null(Go(Result + "PlayerUI/NewRecord_Distance"));
        Assert.NotNull(Go(Result + "buttons/ShareButton"));
        Assert.Null(Go(Result + "buttons_HighScore"));
        Assert.Equal(2, UserData.savedata.play_count);
        Assert.Equal(6, UserData.savedata.intersticial_ads_score);
        // Only log lines written after Retry are searched; the interstitial is shown there and the
        // saved score goes back to 0.
        int from = HostGame.Log.Count;
        HostGame.Do("click " + Result + "buttons/RetryButton");
        HostGame.Do("wait 2");
        Assert.Contains(HostGame.Log.Skip(from), l => l.Contains("interstitial shown"));
        Assert.Equal(0, SaveDataMgr.Load<UserData.SaveData>().intersticial_ads_score);
        Assert.NotNull(Go("/TitleScene/Canvas/UI/btnPlay"));
        NoException();
    }
}
