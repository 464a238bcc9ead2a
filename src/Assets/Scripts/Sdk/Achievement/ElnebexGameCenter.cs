/*
 * Signs the local user in through Unity's Social API, caches achievement states, reports
 * achievement progress and leaderboard scores, and opens the platform's achievement and
 * leaderboard screens. SignIn has to come first, because LoadAchievement, UpdateAchivement and
 * UpdateLeaderboard return at once while the user is not authenticated. LoadAchievement fills
 * m_Achievements from the service, and GetAchievementData reads that cache and adds a new entry
 * for an unknown id. A successful UpdateAchivement writes the progress back into the cache, so
 * later reads agree without a reload. IDs are built from enum names, lower-cased behind a fixed
 * prefix.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

// Sign-in, achievements and leaderboards of the platform's game service, over Social.
public class ElnebexGameCenter : SingletonMono<ElnebexGameCenter>
{
    public enum Leaderboards
    {
        Journey,
        Block,
        TotalBlock,
    }

    public enum Achievements
    {
        Avatar_1, Avatar_2, Avatar_3, Avatar_5, Avatar_8,
        Flag_1, Flag_5, Flag_10, Flag_20, Flag_30, Flag_40, Flag_50, Flag_100,
        Play_1, Play_20, Play_50, Play_100, Play_500,
        Gem_1, Gem_300, Gem_1000, Gem_5000, Gem_10000,
    }

    public static class AchivementsEX
    {
        public static string ID(Achievements achievement)
        {
            // For example, Achievements.Flag_10 gives "achievement_flag_10", so the service's IDs
            // must match these lower-cased names.
            return "achievement_" + achievement.ToString().ToLowerInvariant();
        }
    }

    static string LeaderboardID(Leaderboards board)
    {
        // Leaderboards.TotalBlock, for example, gives "leaderboard_totalblock".
        return "leaderboard_" + board.ToString().ToLowerInvariant();
    }

    bool m_IsReady = false;
    bool m_IsLoadedAchievement = false;
    Dictionary<string, IAchievement> m_Achievements = new Dictionary<string, IAchievement>();

    void Awake()
    {
        if (CheckAlreadyExists())
        {
            return;
        }
        DontDestroyOnLoad(gameObject);
    }

    public bool isReady
    {
        get { return m_IsReady; }
    }

    public bool isSignin
    {
        get { return Social.localUser.authenticated; }
    }

    public bool isLoadedAchievement
    {
        get { return m_IsLoadedAchievement; }
    }

    public void SignIn()
    {
        Social.localUser.Authenticate(success =>
        {
            Debug.Log("GameCenter SignIn: " + success);
            // This is set even when success is false, so isReady means the attempt has ended, not
            // that the user is signed in; isSignin tells that.
            m_IsReady = true;
        });
    }

    public void LoadAchievement()
    {
        if (!isSignin)
        {
            return;
        }
        Social.LoadAchievements(achievements =>
        {
            // Clearing first drops entries from an earlier load and the entries GetAchievementData
            // added, so the cache holds only the service's list.
            m_Achievements.Clear();
            foreach (IAchievement achievement in achievements)
            {
                m_Achievements[achievement.id] = achievement;
            }
            m_IsLoadedAchievement = true;
        });
    }

    // the loaded state of an achievement (a new one at 0% when nothing was reported yet)
    public IAchievement GetAchievementData(string id)
    {
        IAchievement achievement;
        if (!m_Achievements.TryGetValue(id, out achievement))
        {
            achievement = Social.CreateAchievement();
            achievement.id = id;
            m_Achievements[id] = achievement;
        }
        return achievement;
    }

    public void UpdateAchivement(string id, double progress)
    {
        if (!isSignin)
        {
            return;
        }
        Social.ReportProgress(id, progress, success =>
        {
            // The cache changes only after the service accepts the report.
            if (success)
            {
                GetAchievementData(id).percentCompleted = progress;
            }
        });
    }

    public void UpdateLeaderboard(Leaderboards board, long score)
    {
        if (!isSignin)
        {
            return;
        }
        Social.ReportScore(score, LeaderboardID(board), success => { });
    }

    public void ShowAchievement()
    {
        Social.ShowAchievementsUI();
    }

    public void ShowLeaderboard()
    {
        Social.ShowLeaderboardUI();
    }
}
