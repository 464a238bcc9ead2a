// Stands in for UnityEngine.Social and UnityEngine.SocialPlatforms (on the device: the platform's game service,
// Google Play Games). The sign-in is local: it succeeds when the device is online and fails offline (as the
// service can't sign in without the network; `offline` before the title's setup gives the login dialog);
// achievements and scores are kept in memory; the Show*UI calls print what the service would show.
using System;
using System.Collections.Generic;
using System.Linq;
using StubSupport;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface IAchievement
    {
        string id { get; set; }
        double percentCompleted { get; set; }
        bool completed { get; }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public bool signedIn;

            public bool authenticated
            {
                get { return signedIn; }
            }

            public void Authenticate(Action<bool> callback)
            {
                signedIn = SdkRunner.Online;
                SdkRunner.Print("[Social] sign-in " + (signedIn ? "succeeded" : "failed"));
                if (callback != null)
                {
                    callback(signedIn);
                }
            }
        }

        class Achievement : IAchievement
        {
            public string id { get; set; }
            public double percentCompleted { get; set; }

            public bool completed
            {
                get { return percentCompleted >= 100.0; }
            }
        }

        static LocalUser s_User = new LocalUser();
        static readonly Dictionary<string, double> s_Achievements = new Dictionary<string, double>();
        static readonly Dictionary<string, long> s_Scores = new Dictionary<string, long>();

        // Not Unity's: forgets the sign-in, achievements and scores (an empty service).
        public static void Clear()
        {
            s_User = new LocalUser();
            s_Achievements.Clear();
            s_Scores.Clear();
        }

        public static ILocalUser localUser
        {
            get { return s_User; }
        }

        public static IAchievement CreateAchievement()
        {
            return new Achievement();
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            IAchievement[] list = new IAchievement[0];
            if (s_User.authenticated)
            {
                list = s_Achievements.Select(kv => (IAchievement)new Achievement { id = kv.Key, percentCompleted = kv.Value }).ToArray();
            }
            callback(list);
        }

        // progress never goes back
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = s_User.authenticated;
            if (ok)
            {
                double prev;
                s_Achievements.TryGetValue(achievementID, out prev);
                s_Achievements[achievementID] = Math.Max(prev, Math.Min(100.0, progress));
                SdkRunner.Print("[Social] achievement " + achievementID + " " + s_Achievements[achievementID] + "%");
            }
            if (callback != null)
            {
                callback(ok);
            }
        }

        // a leaderboard keeps the best score
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = s_User.authenticated;
            if (ok)
            {
                long prev;
                s_Scores[board] = s_Scores.TryGetValue(board, out prev) ? Math.Max(prev, score) : score;
                SdkRunner.Print("[Social] score " + score + " to " + board + " (best " + s_Scores[board] + ")");
            }
            if (callback != null)
            {
                callback(ok);
            }
        }

        public static void ShowAchievementsUI()
        {
            SdkRunner.Print("[Social] achievements UI: " + (s_Achievements.Count == 0 ? "(none)"
                : string.Join(", ", s_Achievements.Select(kv => kv.Key + " " + kv.Value + "%"))));
        }

        public static void ShowLeaderboardUI()
        {
            SdkRunner.Print("[Social] leaderboards UI: " + (s_Scores.Count == 0 ? "(none)"
                : string.Join(", ", s_Scores.Select(kv => kv.Key + " " + kv.Value))));
        }
    }
}
