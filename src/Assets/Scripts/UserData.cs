/*
 * A single object that lives across scene loads and holds the player's data. The static savedata
 * is what SaveDataMgr saves and loads; the instance fields hold only the run in progress and are
 * zeroed by GameDataRestart. Awake loads savedata, then starts or repairs the present-box wait,
 * then picks the time zone. No method here saves by itself, so changes reach storage only when
 * Save is called. Daily values reset when the stored yyyyMMdd date no longer equals today's.
 */
using System;
using UnityEngine;

// プレイヤーのデータ：savedata は保存される値（SaveDataMgr で暗号化して保存）
// public なフィールドはプレイ中のゲームの値
public class UserData : SingletonMono<UserData>
{
    public enum GameTimeZone
    {
        Morning,
        Day,
        Evening,
        Night,
        /// <summary>
        /// Never assigned by UpdateGameTimeZone; it equals the count of real zones, 4.
        /// </summary>
        _Max,
    }

    /// <summary>
    /// Sizes avatar_unlocked, so an avatar id must be 0..99 or the array index throws.
    /// </summary>
    public const int AVATAR_MAX = 100;
    const int PRESENT_BOX_INTERVAL_MINUTES = 180;   // プレゼントボックスの間隔
    const int SHOP_ADS_TO_GEM_DAILY_LIMIT = 5;      // 1日に見られるジェム用動画の回数
    const int BEGINNER_PLAY_COUNT = 5;              // 初心者扱いのリザルト回数
    /// <summary>
    /// Hours 5-9 are morning, 10-15 day, 16-18 evening, and 19-23 plus 0-4 night.
    /// </summary>
    const int MORNING_FROM_HOUR = 5;
    const int DAY_FROM_HOUR = 10;
    const int EVENING_FROM_HOUR = 16;
    const int NIGHT_FROM_HOUR = 19;

    public class SaveData
    {
        public bool mark_1stboot = false;
        public int play_count = 0;
        public int daily_play_count = 0;
        public uint migration_length = 0;           // 最高距離
        public uint migration_length_prev = 0;
        public uint migration_length_daily = 0;
        public string daily_date = string.Empty;    // 日別ベストと日別プレイ回数の日付（yyyyMMdd）
        public uint step_box = 0;                   // 最高ブロック数
        public uint step_box_prev = 0;
        public uint step_box_total = 0;
        public uint gem = 0;
        public uint gem_total = 0;
        public int continue_kit = 0;
        public uint flag_count = 0;
        public bool isMute = false;
        public int intersticial_ads_score = 0;
        public int beginer_cnt = 0;
        public int ask_rate_count = 0;
        public string reviewed_version = string.Empty;
        public int avatar_id = 0;
        public bool[] avatar_unlocked = new bool[AVATAR_MAX];
        public bool no_ads = false;
        public long present_box_time = 0;           // 次のプレゼントボックスの待ち始め（Ticks、0：未開始）
        public int shop_ads_count = 0;
        public string shop_ads_date = string.Empty;

        public SaveData()
        {
            // Avatar 0 starts unlocked, so a new player always has an avatar to use.
            avatar_unlocked[0] = true;
        }
    }

    /// <summary>
    /// Static, so other code can read it before Awake; until Load replaces it, it holds the
    /// defaults.
    /// </summary>
    public static SaveData savedata = new SaveData();

    // プレイ中のゲーム（GameDataRestart でクリア）
    public bool miss = false;
    public uint migration_length = 0;
    public uint step_box = 0;
    public uint add_gem = 0;
    public uint now_flag_count = 0;
    public uint game_difficult = 0;

    public bool isBooted = false;                   // タイトルまで到達した
    GameTimeZone m_GameTimeZone = GameTimeZone.Day;

    void Awake()
    {
        // A second copy stops here and neither loads nor touches the timers.
        if (CheckAlreadyExists())
        {
            return;
        }
        DontDestroyOnLoad(gameObject);
        // Must come before UpdateTimerData, which reads the loaded present_box_time; the other
        // order would write into the defaults that Load then replaces.
        Load();
        UpdateTimerData();
        UpdateGameTimeZone();
    }

    public void Save()
    {
        SaveDataMgr.Save(savedata);
    }

    public void Load()
    {
        savedata = SaveDataMgr.Load<SaveData>();
        // Resets daily values right away when the save is from an earlier day.
        CheckNewDay();
    }

    /// <summary>
    /// Clears only the current run; nothing in savedata changes.
    /// </summary>
    public void GameDataRestart()
    {
        miss = false;
        migration_length = 0;
        step_box = 0;
        add_gem = 0;
        now_flag_count = 0;
        game_difficult = 0;
    }

    public int avatarId
    {
        get { return savedata.avatar_id; }
    }

    static string Today()
    {
        return DateTime.Now.ToString("yyyyMMdd");
    }

    // 日付が変わったら日別ベストと日別プレイ回数をリセット
    void CheckNewDay()
    {
        string today = Today();
        // Only equality is tested, so any other date resets, including a clock moved backwards.
        if (savedata.daily_date == today)
        {
            return;
        }
        savedata.daily_date = today;
        savedata.daily_play_count = 0;
        savedata.migration_length_daily = 0;
    }

    //---- 記録（更新したら true）
    public bool UpdateBlockRecord(uint num)
    {
        // Ties don't count: with a best of 120, 120 returns false and 121 returns true.
        if (num <= savedata.step_box)
        {
            return false;
        }
        savedata.step_box = num;
        return true;
    }

    public bool UpdateDistanceRecord(uint length)
    {
        if (length <= savedata.migration_length)
        {
            return false;
        }
        savedata.migration_length = length;
        return true;
    }

    public bool UpdateDistanceDailyRecord(uint length)
    {
        // Runs first, so the first run after midnight compares against 0.
        CheckNewDay();
        if (length <= savedata.migration_length_daily)
        {
            return false;
        }
        savedata.migration_length_daily = length;
        return true;
    }

    // 記録を更新したプレイはインタースティシャルのスコアに加算しない
    public void UpdatePlayCount(bool isHighScore)
    {
        // Resets before counting, so this play counts toward the new day.
        CheckNewDay();
        savedata.play_count++;
        savedata.daily_play_count++;
        if (!isHighScore)
        {
            savedata.intersticial_ads_score++;
        }
        SingletonMono<AchievementCtrl>.I().UpdateAchievement(AchievementCtrl.Type.PlayCount);
    }

    public bool isBeginner()
    {
        // Nothing here increments beginer_cnt.
        return savedata.beginer_cnt < BEGINNER_PLAY_COUNT;
    }

    //---- ジェムと修理キット
    public void AddUserGem(uint num)
    {
        savedata.gem += num;
        // gem_total is never reduced, so it counts every gem ever gained.
        savedata.gem_total += num;
        SingletonMono<AchievementCtrl>.I().UpdateAchievement(AchievementCtrl.Type.Gem);
    }

    public void ConsumeUserGem(uint num)
    {
        savedata.gem -= num;
    }

    public uint GetUserGemCount()
    {
        return savedata.gem;
    }

    public void AddContinueKit(int num)
    {
        savedata.continue_kit += num;
    }

    public int GetTotalContinueKit()
    {
        return savedata.continue_kit;
    }

    //---- アバター
    public bool IsAvatarUlocked(int id)
    {
        return savedata.avatar_unlocked[id];
    }

    public void UnlockAvatar(int id)
    {
        savedata.avatar_unlocked[id] = true;
        SingletonMono<AchievementCtrl>.I().UpdateAchievement(AchievementCtrl.Type.Avatar);
    }

    public void SetAvatar(int id)
    {
        savedata.avatar_id = id;
    }

    //---- プレゼントボックス
    long PresentBoxDueTicks()
    {
        // 180 minutes is 108,000,000,000 ticks after the start of the wait.
        return savedata.present_box_time + TimeSpan.FromMinutes(PRESENT_BOX_INTERVAL_MINUTES).Ticks;
    }

    public bool isAvailablePresentBox
    {
        get { return DateTime.Now.Ticks >= PresentBoxDueTicks(); }
    }

    public string GetPresentBoxTimerString()
    {
        // Clamped at zero, so a box that is already due shows 00:00:00.
        TimeSpan left = new TimeSpan(Math.Max(0L, PresentBoxDueTicks() - DateTime.Now.Ticks));
        // Rounds up, so 59.2 seconds left shows 00:01:00 rather than 00:00:59.
        left = TimeSpan.FromSeconds(Math.Ceiling(left.TotalSeconds));
        // Hours come from TotalHours, so a wait longer than a day would show more than 24.
        return string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
    }

    // 開けたので待ちをやり直す
    public void ClearAvailablePresentBoxFlag()
    {
        savedata.present_box_time = DateTime.Now.Ticks;
    }

    // 待ちが未開始なら開始、時計が開始より前に戻されていたらやり直す
    public void UpdateTimerData()
    {
        long now = DateTime.Now.Ticks;
        // A value of 0 means the wait never started; a start in the future means the clock was set
        // back.
        if (savedata.present_box_time == 0 || savedata.present_box_time > now)
        {
            savedata.present_box_time = now;
        }
    }

    //---- プレイの時間帯
    public void UpdateGameTimeZone()
    {
        int hour = DateTime.Now.Hour;
        // Night spans midnight, so it needs two tests joined by OR.
        if (hour >= NIGHT_FROM_HOUR || hour < MORNING_FROM_HOUR)
        {
            m_GameTimeZone = GameTimeZone.Night;
        }
        else if (hour >= EVENING_FROM_HOUR)
        {
            m_GameTimeZone = GameTimeZone.Evening;
        }
        else if (hour >= DAY_FROM_HOUR)
        {
            m_GameTimeZone = GameTimeZone.Day;
        }
        else
        {
            m_GameTimeZone = GameTimeZone.Morning;
        }
    }

    public GameTimeZone GetGameTimeZone()
    {
        return m_GameTimeZone;
    }

    //---- 広告
    public bool CheckNoAds()
    {
        return savedata.no_ads;
    }

    // 広告削除を購入（またはリストア）した
    public void SetNoAds()
    {
        savedata.no_ads = true;
    }

    public bool CheckAuth_ShopAdsToGem()
    {
        CheckShopAdsDay();
        // With a limit of 5, counts 0 to 4 allow a view and the fifth view blocks the rest.
        return savedata.shop_ads_count < SHOP_ADS_TO_GEM_DAILY_LIMIT;
    }

    public void UpdateShopAdsToGemAuthCount()
    {
        CheckShopAdsDay();
        // Doesn't test the limit; callers ask CheckAuth_ShopAdsToGem first.
        savedata.shop_ads_count++;
    }

    void CheckShopAdsDay()
    {
        // Uses its own date, so this counter resets separately from CheckNewDay.
        string today = Today();
        if (savedata.shop_ads_date != today)
        {
            savedata.shop_ads_date = today;
            savedata.shop_ads_count = 0;
        }
    }
}
