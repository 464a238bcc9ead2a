/*
 * Swaps the stage background and the menu button icons to match the game's current time zone.
 * Awake loads one background sprite and one icon sheet per time zone into dictionaries, and
 * records the Image of each menu button it can find. Start and OnNextPlay then read the time zone
 * from UserData and call SetSprite. SetSprite replaces the background, and also every button icon
 * whose sprite name appears in that zone's sheet. Awake has to fill the dictionaries before either
 * caller runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BackgroundImage : MonoBehaviour {

    public enum Time
    {
        Morning,
        Day,
        Evening,
        Night,
        _Max
    };
    List<Image> m_TargetButtonList = new List<Image>();
    /// <summary>
    /// For each time zone, the sprites of that zone's icon sheet keyed by sprite name; SetSprite
    /// looks up each button's current sprite name here.
    /// </summary>
    Dictionary<UserData.GameTimeZone, Dictionary<string, Sprite>> m_IconRes = new Dictionary<UserData.GameTimeZone, Dictionary<string, Sprite>>();

    Dictionary<UserData.GameTimeZone, Sprite> m_Res = new Dictionary<UserData.GameTimeZone, Sprite>();
    
    void Awake()
    {
        // Only these four zones get a background; a zone missing from this dictionary makes the
        // lookup in SetSprite throw KeyNotFoundException.
        m_Res.Add(UserData.GameTimeZone.Morning, Resources.Load<Sprite>("Stage/bg/bg_morn_beta"));
        m_Res.Add(UserData.GameTimeZone.Day, Resources.Load<Sprite>("Stage/bg/bg_day_beta"));
        m_Res.Add(UserData.GameTimeZone.Evening, Resources.Load<Sprite>("Stage/bg/bg_even_beta"));
        m_Res.Add(UserData.GameTimeZone.Night, Resources.Load<Sprite>("Stage/bg/bg_night_beta"));

        // アイコンリソース.
        SetupIconResource(UserData.GameTimeZone.Morning, "Common/icon_morn");
        SetupIconResource(UserData.GameTimeZone.Day, "Common/icon_day");
        SetupIconResource(UserData.GameTimeZone.Evening, "Common/icon_evening");
        SetupIconResource(UserData.GameTimeZone.Night, "Common/icon_night");

        // 変身ボタンのリスト取得(エディタ上で元の画像を変えられるため、アプリ起動時に保持しておく)
        m_TargetButtonList.Add(uiImageSprite("btnShop"));
        m_TargetButtonList.Add(uiImageSprite("btnPlay"));

        // Both platform menus are listed. GameObject.Find returns only active objects, so paths
        // under a menu that is absent or inactive give null and are dropped below.
        m_TargetButtonList.Add(uiImageSprite("AndroidMainMenu/btnAchievement"));
        m_TargetButtonList.Add(uiImageSprite("AndroidMainMenu/btnAppPlus"));
        m_TargetButtonList.Add(uiImageSprite("AndroidMainMenu/btnSoundConfig"));
        m_TargetButtonList.Add(uiImageSprite("AndroidMainMenu/btnSoundConfig/backgraund"));
        m_TargetButtonList.Add(uiImageSprite("AndroidMainMenu/btnSoundConfig/backgraund/Checkmark"));
        m_TargetButtonList.Add(uiImageSprite("AndroidMainMenu/btnNoAds"));
        m_TargetButtonList.Add(uiImageSprite("AndroidMainMenu/btnShare"));
        m_TargetButtonList.Add(uiImageSprite("AndroidMainMenu/btnRanking"));
        m_TargetButtonList.Add(uiImageSprite("AndroidMainMenu/btnFavorite"));
        m_TargetButtonList.Add(uiImageSprite("AndroidMainMenu/btnHelp"));

        m_TargetButtonList.Add(uiImageSprite("IOSMainMenu/btnAchievement"));
        m_TargetButtonList.Add(uiImageSprite("IOSMainMenu/btnAppPlus"));
        m_TargetButtonList.Add(uiImageSprite("IOSMainMenu/btnSoundConfig"));
        m_TargetButtonList.Add(uiImageSprite("IOSMainMenu/btnSoundConfig/backgraund"));
        m_TargetButtonList.Add(uiImageSprite("IOSMainMenu/btnSoundConfig/backgraund/Checkmark"));
        m_TargetButtonList.Add(uiImageSprite("IOSMainMenu/btnNoAds"));
        m_TargetButtonList.Add(uiImageSprite("IOSMainMenu/btnShare"));
        m_TargetButtonList.Add(uiImageSprite("IOSMainMenu/btnRanking"));
        m_TargetButtonList.Add(uiImageSprite("IOSMainMenu/btnFavorite"));
        m_TargetButtonList.Add(uiImageSprite("IOSMainMenu/btnHelp"));
        m_TargetButtonList.Add(uiImageSprite("IOSMainMenu/btnRestoreIAP"));

        // Drops the nulls returned by uiImageSprite so SetSprite can dereference every entry.
        m_TargetButtonList.RemoveAll(sp => sp == null);
    }

    /// <summary>
    /// Finds the object by hierarchy path and returns its Image, logging and returning null when
    /// either the object or the Image is missing.
    /// </summary>
    internal Image uiImageSprite(string hierarchy_name)
    {
        var obj = GameObject.Find(hierarchy_name);
        if (obj == null)
        {
            UnityEngine.Debug.Log(hierarchy_name + ": obj - not exists.");
            return null;
        }
        var img = obj.GetComponent<Image>();
        if (img == null)
        {
            UnityEngine.Debug.Log(hierarchy_name + ": img - not exists.");
            return null;
        }
        return img;
    }

    internal void SetupIconResource(UserData.GameTimeZone timezone, string path)
    {
        Dictionary<string, Sprite> rc = new Dictionary<string, Sprite>();
        // Loads every sprite sliced from the sheet at this path. Dictionary.Add throws if two
        // sprites share a name, and m_IconRes.Add throws if this zone was already set up.
        var sps = Resources.LoadAll<Sprite>(path);
        foreach (var sp in sps)
        {
            rc.Add(sp.name, sp);
        }
        m_IconRes.Add(timezone, rc);
        rc = null;
        sps = null;
    }

    private void SetSprite(UserData.GameTimeZone timezone)
    {
        GetComponent<SpriteRenderer>().sprite = m_Res[timezone];
        for (int i = 0; i < m_TargetButtonList.Count; i++)
        {
            // Swapping goes by name: a button changes only if the target zone's sheet has a sprite
            // with its current name, e.g. a button showing the day sheet's sprite X becomes the
            // night sheet's X, so later switches rely on the sheets reusing names.
            var imgname = m_TargetButtonList[i].sprite.name;
            if (m_IconRes[timezone].ContainsKey(imgname))
            {
                m_TargetButtonList[i].sprite = m_IconRes[timezone][imgname];
            }
        }
    }

    public void OnNextPlay()
    {
        // Runs for a new play so the visuals follow a time zone that may have changed since Start.
        SetSprite(SingletonMono<UserData>.I().GetGameTimeZone());
    }

    // Use this for initialization
    void Start () {
        SetSprite(SingletonMono<UserData>.I().GetGameTimeZone());
    }
}
