/*
 * Reports tiered game-center achievements from the player's saved progress counters. Each category
 * maps to a list of ascending thresholds, each paired with an achievement id. m_Indexs holds, per
 * category, how many leading tiers have already been reached. Start runs SetupIndex to derive
 * those indexes from the current counts; after that, UpdateAchievement reports newly crossed tiers
 * and advances the index. Restore is a separate pass that re-reports every reached tier the
 * service does not mark completed, provided the player is signed in and achievement data is
 * loaded.
 */
using System.Collections.Generic;
using UnityEngine;
using static ElnebexGameCenter;
using Nex8Tracking;

public class AchievementCtrl : SingletonMono<AchievementCtrl> {

    /// <summary>
    /// Num is the number of real categories and serves only as the loop bound in SetupIndex;
    /// DataList has no entry for it.
    /// </summary>
    public enum Type : int
    {
        Avatar,
        PlayCount,
        Gem,
        Flag,
        Num,
    }

    /// <summary>
    /// border is the count at or above which the achievement with this id is reported.
    /// </summary>
    struct AchieveData
    {
        public int border;
        public string id;
    }

    /// <summary>
    /// Each list must stay in ascending border order. Restore and SetupIndex stop at the first
    /// unmet border, and UpdateAchievement checks only the next tier.
    /// </summary>
    Dictionary<Type, List<AchieveData>> DataList;
    /// <summary>
    /// Number of leading tiers already reached per category; it equals the list length once every
    /// tier of that category is reported.
    /// </summary>
    Dictionary<Type, int> m_Indexs;

    public AchievementCtrl()
    {
        DataList = new Dictionary<Type, List<AchieveData>>
        {
            {
                Type.Avatar,
                new List<AchieveData>
                {
                    new AchieveData{ border = 1, id = AchivementsEX.ID(Achievements.Avatar_1)},
                    new AchieveData{ border = 2, id = AchivementsEX.ID(Achievements.Avatar_2)},
                    new AchieveData{ border = 3, id = AchivementsEX.ID(Achievements.Avatar_3)},
                    new AchieveData{ border = 5, id = AchivementsEX.ID(Achievements.Avatar_5)},
                    new AchieveData{ border = 8, id = AchivementsEX.ID(Achievements.Avatar_8)}
                }
            },
            {
                Type.Flag,
                new List<AchieveData>
                {
                    new AchieveData{ border = 1,   id = AchivementsEX.ID(Achievements.Flag_1)},
                    new AchieveData{ border = 5,   id = AchivementsEX.ID(Achievements.Flag_5)},
                    new AchieveData{ border = 10,  id = AchivementsEX.ID(Achievements.Flag_10)},
                    new AchieveData{ border = 20,  id = AchivementsEX.ID(Achievements.Flag_20)},
                    new AchieveData{ border = 30,  id = AchivementsEX.ID(Achievements.Flag_30)},
                    new AchieveData{ border = 40,  id = AchivementsEX.ID(Achievements.Flag_40)},
                    new AchieveData{ border = 50,  id = AchivementsEX.ID(Achievements.Flag_50)},
                    new AchieveData{ border = 100, id = AchivementsEX.ID(Achievements.Flag_100)}
                }
            },
            {
                Type.PlayCount,
                new List<AchieveData>
                {
                    new AchieveData{ border = 1,   id = AchivementsEX.ID(Achievements.Play_1)},
                    new AchieveData{ border = 20,  id = AchivementsEX.ID(Achievements.Play_20)},
                    new AchieveData{ border = 50,  id = AchivementsEX.ID(Achievements.Play_50)},
                    new AchieveData{ border = 100, id = AchivementsEX.ID(Achievements.Play_100)},
                    new AchieveData{ border = 500, id = AchivementsEX.ID(Achievements.Play_500)}
                }
            },
            {
                Type.Gem,
                new List<AchieveData>
                {
                    new AchieveData{ border = 1,     id = AchivementsEX.ID(Achievements.Gem_1)},
                    new AchieveData{ border = 300,   id = AchivementsEX.ID(Achievements.Gem_300)},
                    new AchieveData{ border = 1000,  id = AchivementsEX.ID(Achievements.Gem_1000)},
                    new AchieveData{ border = 5000,  id = AchivementsEX.ID(Achievements.Gem_5000)},
                    new AchieveData{ border = 10000, id = AchivementsEX.ID(Achievements.Gem_10000)}
                }
            }
        };

        // Zero indexes here let UpdateAchievement look up a category even if it is called before
        // Start has run SetupIndex.
        m_Indexs = new Dictionary<Type, int>
        {
            { Type.Avatar, 0 },
            { Type.Flag, 0 },
            { Type.PlayCount, 0 },
            { Type.Gem, 0 }
        };
    }

    void Awake()
    {
        // A second instance destroys itself, so only the first one survives scene loads.
        if (this != Instance)
        {
            DestroyOnAwake();
            return;
        }
        DontDestroyOnLoad(gameObject);
    }

    // Use this for initialization
    void Start () {
        // Seeding indexes from saved counts keeps UpdateAchievement from reporting tiers the save
        // data already reached.
        SetupIndex();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void Restore()
    {
        // Restore does nothing until the player is signed in and achievement data is loaded, since
        // the loop below reads each achievement's completed flag from that data.
        if (!SingletonMono<ElnebexGameCenter>.I().isSignin)
        {
            return;
        }
        if (!SingletonMono<ElnebexGameCenter>.I().isLoadedAchievement)
        {
            return;
        }

        foreach (KeyValuePair<Type, List<AchieveData>> pair in DataList)
        {
            int count = GetCurrentCount(pair.Key);
            foreach (AchieveData data in pair.Value)
            {
                // Later tiers have higher borders, so the first unmet one ends the category. For
                // example, a Flag count of 12 re-reports Flag_1, Flag_5 and Flag_10, then stops at
                // 20.
                if (count < data.border)
                {
                    break;
                }
                UnityEngine.SocialPlatforms.IAchievement achievement = SingletonMono<ElnebexGameCenter>.I().GetAchievementData(data.id);
                // Only tiers the service does not already show as completed are reported again.
                if (!achievement.completed)
                {
				    SingletonMono<ElnebexGameCenter>.I().UpdateAchivement(data.id, 100);
                    Debug.Log("Achievement [" + achievement.id + "] Restore");
                }
            }
        }
    }

    /// <summary>
    /// Checks the next unreached tier of the category. If the current count meets its border, it
    /// reports the tier, advances the index and recurses, so several tiers crossed at once are all
    /// reported. For example, with the Gem index at 1 and gem_total at 1200, it reports Gem_300 and
    /// Gem_1000, then stops at the 5000 border with the index at 3.
    /// </summary>
    public void UpdateAchievement(AchievementCtrl.Type type)
    {
        // Once every tier is reported, the index equals the list length, and this guard keeps
        // GetAchieveData from indexing past the end.
        if( IsCompleted(type) )
        {
            return;
        }

        AchieveData data = GetAchieveData(type, m_Indexs[type]);
        if ( data.border <= GetCurrentCount(type))
        {
            SingletonMono<ElnebexGameCenter>.I().UpdateAchivement(data.id, 100);
            m_Indexs[type]++;
            UpdateAchievement(type);
        }
    }

    void SetupIndex()
    {
        // The loop also adds a Type.Num key to m_Indexs.
        for (int i = 0; i < (int)Type.Num; ++i)
        {
            m_Indexs[(Type)i] = 0;
        }

        foreach (KeyValuePair<Type, List<AchieveData>> pair in DataList)
        {
            int count = GetCurrentCount(pair.Key);

            foreach (AchieveData data in pair.Value)
            {
                if (count < data.border)
                {
                    break;
                }
                // The index ends up as the count of met borders. For example, 4 unlocked avatars
                // meet borders 1, 2 and 3 but not 5, giving an index of 3.
                m_Indexs[pair.Key]++;
            }
        }
    }

    bool IsCompleted(Type type)
    {
        // True once the index has reached the number of tiers.
        return DataList[type].Count <= m_Indexs[type];
    }

    int GetCurrentCount(Type type)
    {
        int count = 0;
        
        switch (type)
        {
            case Type.Avatar:
                // Avatars are counted by testing ids 1 through 99.
                for (int i = 1; i < 100; ++i)
                {
                    if (SingletonMono<UserData>.I().IsAvatarUlocked(i))
                    {
                        count++;
                    }
                }
                break;
            case Type.Flag:
                count = (int)UserData.savedata.flag_count;
                break;
            case Type.PlayCount:
                count = UserData.savedata.play_count;
                break;
            case Type.Gem:
                count = (int)UserData.savedata.gem_total;
                break;
            default:
                // Num, or any other unhandled value, fails the assertion and yields a count of 0.
                Debug.Assert(false);
                break;
        }

        return count;
    }

    AchieveData GetAchieveData(Type type, int index)
    {
        return DataList[type][index];
    }
}
