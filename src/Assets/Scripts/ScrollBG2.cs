/*
 * Scrolls layered parallax scenery, with clouds across the sky and ground pieces for the current
 * terrain group along the bottom, all tinted by the time of day taken from UserData. Start builds
 * pools of inactive sprite objects for every group and layer, then sets up the per-layer active
 * lists and countdowns. Update slides each active object left at its layer's speed and retires it
 * once it has passed the left edge. It then lets UpdateInterval spawn clouds on random timers and
 * ground pieces whenever ChangeGroup has raised a layer's push flag. OnNextPlay re-tints every
 * pool when the time zone changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ScrollBG2 : MonoBehaviour
{
    public enum Group
    {
        _Random = -1,
        None = 0,

        Mountain,
        Woods,
        Mosk,
        Town,
        Kyoto,
        Oranda,
        _Max,
    }

    public enum Roll
    {
        /// <summary>
        /// The values run from -10 to -7 for the four real layers, and _Add uses them as
        /// sortingOrder, so Background draws behind Foreground.
        /// </summary>
        Background = -10,
        SemiBackground,
        SemiForeground,
        Foreground,
        _Max,
    }

    /// <summary>
    /// Both constants scale a sprite's pivot.x into the distance from the object's position to its
    /// left edge, which Update uses in its off-screen test; clouds and ground use different
    /// factors.
    /// </summary>
    private const float PivotScale4Cloud = 32f;
    private const float PivotScale4Bg = 40.625f;

    private Group currentGroup;


    private enum State
    {
        Setup,
        Game,
    }
    /// <summary>
    /// Set by ChangeGroup to a value from 0 to 3, and used by GetNextCloudInterval to stretch or
    /// shrink cloud spawn gaps.
    /// </summary>
    private int m_CloudLevel = 0;

    /// <summary>
    /// Indexed by UpdateColor_: 0 for Morning, 1 for Day, 2 for Evening and any unlisted zone, 3
    /// for Night.
    /// </summary>
    Color[] m_Colors = {
        new Color( 45f/255f, 170f/255f, 194f/255f, 1.0f ),
        new Color( 187f/255f, 159f/255f, 67f/255f, 1.0f ),
        new Color( 180f/255f, 91f/255f, 79f/255f, 1.0f ),
        new Color( 76f/255f, 69f/255f, 184f/255f, 1.0f ),
    };

    Color m_Color = new Color( 42f/255f, 145f/255f, 165f/255f, 1.0f );
    /// <summary>
    /// Starts at _Max, which no real zone should match, and is updated on every UpdateColor_, so
    /// OnNextPlay can skip re-tinting when the zone has not changed.
    /// </summary>
    UserData.GameTimeZone m_LastTimeZone = UserData.GameTimeZone._Max;

    [SerializeField]
    private Material[] m_Material;

    /// <summary>
    /// One flag per layer: ChangeGroup raises all four on a group change, and UpdateInterval lowers
    /// each after placing one ground piece on that layer.
    /// </summary>
    Dictionary<Roll, bool> m_PushSwitch = new Dictionary<Roll, bool>
    {
        { Roll.Background , false },
        { Roll.SemiBackground , false },
        { Roll.SemiForeground , false },
        { Roll.Foreground , false },
    };

    // カメラ左下と右上
    Vector3 m_LeftBottom;
    Vector3 m_RightTop;
    /// <summary>
    /// Viewport x of -1 lies one screen width left of the visible edge, so on the title screen
    /// objects travel further before Update retires them.
    /// </summary>
    Vector3 m_LeftBottom_onTitle;


    // 地形グループ
    Group[] groupList = {
        Group.Mountain,
        Group.Woods,
        Group.Oranda,
        Group.Mosk,
        Group.Town,
        Group.Kyoto,

        Group.Woods,
        Group.Mountain,
        Group.Mosk,
        Group.Kyoto,
        Group.Oranda,
        Group.Town,
    };

    /// <summary>
    /// Reads the current zone once, picks the matching tint into m_Color and records the zone;
    /// objects created afterwards by _Add pick up this tint.
    /// </summary>
    void UpdateColor_()
    {
        var type = SingletonMono<UserData>.I().GetGameTimeZone();
        switch( type )
        {
        case UserData.GameTimeZone.Morning:
            m_Color = m_Colors[0];
            break;
        case UserData.GameTimeZone.Day:
            m_Color = m_Colors[1];
            break;
        case UserData.GameTimeZone.Evening:
        default:
            m_Color = m_Colors[2];
            break;
        case UserData.GameTimeZone.Night:
            m_Color = m_Colors[3];
            break;
        }
        m_LastTimeZone = type;
    }

    /// <summary>
    /// Re-tints every pooled object, whether or not it is on screen, because m_Color alone does not
    /// change sprites that already exist.
    /// </summary>
    public void OnNextPlay()
    {
        if( m_LastTimeZone == SingletonMono<UserData>.I().GetGameTimeZone() ) return;

        UpdateColor_();

        ResetColor_( m_Cloud );
        ResetColor_( m_Town );
        ResetColor_( m_Mountain );
        ResetColor_( m_Woods );
        ResetColor_( m_Mosk );
        ResetColor_( m_Kyoto );
        ResetColor_( m_Oranda );
    }


    /// <summary>
    /// Applies m_Color to both the renderer colour and its material's _Color for every object in
    /// every layer list, skipping objects without a SpriteRenderer.
    /// </summary>
    void ResetColor_( Dictionary<Roll, List<GameObject>> target )
    {
        foreach( var v in target )
        {
            foreach( var go in v.Value )
            {
                var sprite = go.GetComponent<SpriteRenderer>();
                if( sprite == null ) continue;
                sprite.color = m_Color;
                sprite.material.SetColor( "_Color", m_Color );
            }
        }
    }


    /// <summary>
    /// Difficulty must be zero or more, because a negative value gives a negative groupNum and an
    /// out-of-range index. The cloud level is (d % 10) / 3, so d = 9 gives 3 and d = 10 gives 0.
    /// The group changes every 8 steps and wraps through the 12-entry groupList, so d = 96 maps
    /// back to entry 0.
    /// </summary>
    public void ChangeGroup( int difficulty_0toX )
    {
        // 雲のレベル分け
        int cloudLevel = (difficulty_0toX % 10) / 3;
        m_CloudLevel = cloudLevel;

        // グループ分け
        int prev = (difficulty_0toX - 1) / 8;

        // Example: d = 16 gives prev = 15 / 8 = 1 and groupNum = 2, so all layers are pushed. With
        // d = 17, prev and groupNum are both 2, so nothing is pushed. At d = 0, integer division
        // gives prev = -1 / 8 = 0, which equals groupNum, so the explicit zero check is what
        // triggers the first push.
        int groupNum = difficulty_0toX / 8;
        while( groupNum >= groupList.Length ) groupNum -= groupList.Length;
        while( prev >= groupList.Length ) prev -= groupList.Length;
        if( groupNum >= groupList.Length ) groupNum = groupList.Length - 1;
        currentGroup = groupList[groupNum];

        // グループが変わった時は、全レイヤーで配置をやり直す
        if( difficulty_0toX == 0 || prev != groupNum )
        {
            m_PushSwitch[Roll.Background] = true;
            m_PushSwitch[Roll.SemiBackground] = true;
            m_PushSwitch[Roll.SemiForeground] = true;
            m_PushSwitch[Roll.Foreground] = true;
        }
    }

    /// <summary>
    /// Only ground pieces are stopped; active clouds keep scrolling. The layer keys stay in
    /// m_ActiveBG with empty lists.
    /// </summary>
    public void ResetBG()
    {
        // 再生中のを全部止める
        foreach( var v in m_ActiveBG )
        {
            foreach( var go in v.Value )
            {
                go.SetActive( false );
            }
            v.Value.Clear();
        }
    }

    /// <summary>
    /// Returns null for None, which is also currentGroup's value before the first ChangeGroup, and
    /// for any other unlisted value; PushGroundBG then places nothing.
    /// </summary>
    Dictionary<Roll, List<GameObject>> currentPartsList
    {
        get
        {
            switch( currentGroup )
            {
            case Group.Town:
                return m_Town;
            case Group.Mountain:
                return m_Mountain;
            case Group.Woods:
                return m_Woods;
            case Group.Mosk:
                return m_Mosk;
            case Group.Kyoto:
                return m_Kyoto;
            case Group.Oranda:
                return m_Oranda;
            }
            return null;
        }
    }


    // 高層・中高層・中低層・低層
    Dictionary<Roll, List<GameObject>> m_ActiveCloud = new Dictionary<Roll, List<GameObject>>();
    /// <summary>
    /// Both hold the objects currently on screen per layer; Update moves only these, while the
    /// group and cloud dictionaries below are the pools they are drawn from.
    /// </summary>
    Dictionary<Roll, List<GameObject>> m_ActiveBG = new Dictionary<Roll, List<GameObject>>();

    // 雲


    Dictionary<Roll, List<GameObject>> m_Cloud = new Dictionary<Roll, List<GameObject>>();

    // 街並み
    Dictionary<Roll, List<GameObject>> m_Town = new Dictionary<Roll, List<GameObject>>();

    Dictionary<Roll, List<GameObject>> m_Mountain = new Dictionary<Roll, List<GameObject>>();
    Dictionary<Roll, List<GameObject>> m_Woods = new Dictionary<Roll, List<GameObject>>();

    Dictionary<Roll, List<GameObject>> m_Mosk = new Dictionary<Roll, List<GameObject>>();
    Dictionary<Roll, List<GameObject>> m_Kyoto = new Dictionary<Roll, List<GameObject>>();
    Dictionary<Roll, List<GameObject>> m_Oranda = new Dictionary<Roll, List<GameObject>>();

    Dictionary<Roll, List<GameObject>> m_None = new Dictionary<Roll, List<GameObject>>();

    /// <summary>
    /// Countdowns in seconds per layer, filled by Load_Cloud and decremented by UpdateInterval; a
    /// cloud spawns when its countdown reaches zero.
    /// </summary>
    Dictionary<Roll, float> m_CloudInterval = new Dictionary<Roll, float>();
    Dictionary<Roll, float> m_BGInterval = new Dictionary<Roll, float>();

    // 雲の移動速度
    Dictionary<Roll, float> m_ScrollSpd_Cloud = new Dictionary<Roll, float>
        {
            { Roll.Background, 40f  },
            { Roll.SemiBackground, 50f  },
            { Roll.SemiForeground, 60f },
            { Roll.Foreground, 70f },
        };
    // 背景
    Dictionary<Roll, float> m_ScrollSpd = new Dictionary<Roll, float>
        {
            { Roll.Background, 30f },
            { Roll.SemiBackground, 45f },
            { Roll.SemiForeground, 60f },
            { Roll.Foreground, 75f },
        };

    /// <summary>
    /// Ratio of the 2D camera's orthographic size to 375, set in Start and used to scale the
    /// 107-unit strip kept clear above the bottom when ads are shown.
    /// </summary>
    float m_AdsAreaScale = 1;
    Vector3 m_ViewportRightBottom = new Vector3( 1, 0, 0 );

    /// <summary>
    /// Creates num hidden objects that share one sprite, parents them under this object and appends
    /// them to target's list for that layer, creating the list on first use.
    /// </summary>
    internal void _Add(
            Dictionary<Roll, List<GameObject>> target,
            Dictionary<string, Sprite> list,
            Material material,
            string name,
            Roll roll, int num
            )
    {
        if( !target.ContainsKey( roll ) )
        {
            target.Add( roll, new List<GameObject>() );
        }

        for( int i = 0; i < num; i++ )
        {
            // 画像データの登録
            var bg = new GameObject( "_" );
            bg.transform.SetParent( transform );
            var sprite_renderer = bg.AddComponent<SpriteRenderer>();
            // A name missing from the loaded sheet throws KeyNotFoundException here.
            sprite_renderer.sprite = list[name];
            sprite_renderer.sortingOrder = (int)roll;
            sprite_renderer.material = material;
            sprite_renderer.color = m_Color;
            sprite_renderer.material.SetColor( "_Color", m_Color );

            bg.transform.SetLocalPosition( 0f, 0f, 0f );

            // Objects start inactive, so PushCloud and PushGroundBG treat them as free to place.
            bg.SetActive( false );
            target[roll].Add( bg );
        }
    }

    /// <summary>
    /// Builds 6 clouds for each of the 4 layers, 24 in all, then creates the active-ground lists
    /// and both countdown tables. It must run before the first Update, because UpdateInterval
    /// indexes these tables by layer. A second call would throw on the duplicate Add calls.
    /// </summary>
    void Load_Cloud( string sprite_file )
    {
        var sprite_file_list = Resources.LoadAll<Sprite>( sprite_file );
        var list = new Dictionary<string, Sprite>();
        foreach( var data in sprite_file_list ) list.Add( data.name, data );


        for( int i = (int)Roll.Background; i < (int)Roll.Foreground + 1; i++ )
        {
            var roll = (Roll)i;
            _Add( m_Cloud, list, m_Material[0], "BG_cloud01", roll, 1 );
            _Add( m_Cloud, list, m_Material[0], "BG_cloud02", roll, 1 );
            _Add( m_Cloud, list, m_Material[0], "BG_cloud03", roll, 1 );
            _Add( m_Cloud, list, m_Material[0], "BG_cloud04", roll, 1 );
            _Add( m_Cloud, list, m_Material[0], "BG_cloud05", roll, 1 );
            _Add( m_Cloud, list, m_Material[0], "BG_cloud06", roll, 1 );
        }

        // 最初はからだけを追加しておく。
        m_ActiveBG.Add( Roll.Background, new List<GameObject>() );
        m_ActiveBG.Add( Roll.SemiBackground, new List<GameObject>() );
        m_ActiveBG.Add( Roll.SemiForeground, new List<GameObject>() );
        m_ActiveBG.Add( Roll.Foreground, new List<GameObject>() );

        // 最初は必ず出るように設定
        m_CloudInterval.Add( Roll.Background, 0f );
        // Background starts at 0 so a background cloud appears on the first interval update; the
        // other layers wait a random gap at the cloud level in force when Start runs.
        m_CloudInterval.Add( Roll.SemiBackground, GetNextCloudInterval( Roll.SemiBackground ) );
        m_CloudInterval.Add( Roll.SemiForeground, GetNextCloudInterval( Roll.SemiForeground ) );
        m_CloudInterval.Add( Roll.Foreground, GetNextCloudInterval( Roll.Foreground ) );

        // 最初は必ず出るように設定
        m_BGInterval.Add( Roll.Background, 0f );
        // GetNextBGInterval always returns 0, and ground spawning is gated only by m_PushSwitch,
        // not by this countdown.
        m_BGInterval.Add( Roll.SemiBackground, GetNextBGInterval( Roll.SemiBackground ) );
        m_BGInterval.Add( Roll.SemiForeground, GetNextBGInterval( Roll.SemiForeground ) );
        m_BGInterval.Add( Roll.Foreground, GetNextBGInterval( Roll.Foreground ) );
    }

    /// <summary>
    /// Maps sprite names to sprites for one sheet; two sprites with the same name would make Add
    /// throw.
    /// </summary>
    Dictionary<string, Sprite> _listup( string filename )
    {
        var file_list = Resources.LoadAll<Sprite>( filename );
        var list = new Dictionary<string, Sprite>();
        foreach( var data in file_list ) list.Add( data.name, data );
        return list;
    }

    /// <summary>
    /// Each group loader fills only some layers, for example Mountain only Background. Layers a
    /// group lacks get nothing from PushGroundBG. m_Material needs at least six entries, since the
    /// loaders use indices 0 to 5.
    /// </summary>
    void Load_Mountain()
    {
        var list = _listup( "Stage/bg/BG_A" );
        _Add( m_Mountain, list, m_Material[1], "BG_A_mountain", Roll.Background, 1 );
    }

    void Load_Woods()
    {
        var list = _listup( "Stage/bg/BG_A" );
        _Add( m_Woods, list, m_Material[1], "BG_A_woods", Roll.Background, 1 );
    }

    void Load_Town()
    {
        var list = _listup( "Stage/bg/BG_B" );

        _Add( m_Town, list, m_Material[2], "BG_B_town", Roll.Background, 1 );
        _Add( m_Town, list, m_Material[2], "BG_B_towers", Roll.SemiBackground, 1 );
        _Add( m_Town, list, m_Material[2], "BG_B_builds", Roll.SemiForeground, 1 );
    }

    void Load_Mosk()
    {
        var list = _listup( "Stage/bg/BG_C" );
        _Add( m_Mosk, list, m_Material[3], "BG_C_mountain", Roll.Background, 1 );
        _Add( m_Mosk, list, m_Material[3], "BG_C_castle", Roll.SemiBackground, 1 );
    }

    void Load_Kyoto()
    {
        var list = _listup( "Stage/bg/BG_D" );
        _Add( m_Kyoto, list, m_Material[4], "BG_D_mountain", Roll.Background, 1 );
        _Add( m_Kyoto, list, m_Material[4], "BG_D_tower", Roll.SemiBackground, 1 );
        _Add( m_Kyoto, list, m_Material[4], "BG_D_tera", Roll.SemiBackground, 1 );
    }

    void Load_Oranda()
    {
        var list = _listup( "Stage/bg/BG_E" );
        _Add( m_Oranda, list, m_Material[5], "BG_E_fusha", Roll.Background, 1 );
        _Add( m_Oranda, list, m_Material[5], "BG_E_flower", Roll.Background, 1 );
    }

    /// <summary>
    /// Returns the distance below the camera's top edge: Background 150 to 225, SemiBackground 75
    /// to 150, and anything else 0 to 75.
    /// </summary>
    float GetCloudOffsetY( Roll roll )
    {
        switch( roll )
        {
        case Roll.Background:
            return UnityEngine.Random.Range( 150f, 225f );
        case Roll.SemiBackground:
            return UnityEngine.Random.Range( 75f, 150f );
        }
        return UnityEngine.Random.Range( 0f, 75f );
    }

    /// <summary>
    /// Multiplies a per-layer base gap by a cloud-level factor, so higher levels spawn clouds more
    /// often. Example: Foreground's base of 15 to 20 becomes 27 to 36 seconds at level 0 and 11.25
    /// to 15 seconds at level 3. Unlisted levels use the level-1 factor of 1.4, and SemiForeground
    /// takes the fallback range of 25 to 30.
    /// </summary>
    float GetNextCloudInterval( Roll roll )
    {
        float magnification_cloudLevel = 1f;
        // 雲の補正値
        switch( m_CloudLevel )
        {
        case 0:
            magnification_cloudLevel = 1.8f;
            break;
        case 1:
        default:
            magnification_cloudLevel = 1.4f;
            break;
        case 2:
            magnification_cloudLevel = 1.0f;
            break;
        case 3:
            magnification_cloudLevel = 0.75f;
            break;
        }

        switch( roll )
        {
        case Roll.Background:
            return UnityEngine.Random.Range( 45f, 50f ) * magnification_cloudLevel;
        case Roll.SemiBackground:
            return UnityEngine.Random.Range( 35f, 40f ) * magnification_cloudLevel;
        case Roll.Foreground:
            return UnityEngine.Random.Range( 15f, 20f ) * magnification_cloudLevel;
        }
        return UnityEngine.Random.Range( 25f, 30f ) * magnification_cloudLevel;
    }

    float GetNextBGInterval( Roll roll )
    {
        return 0f;
    }


    private PlayerMgr m_Player;

    /// <summary>
    /// Awake runs before Start, so m_Player is ready for Update; a missing Player object or
    /// component throws here.
    /// </summary>
    void Awake()
    {
        m_Player = GameObject.Find( "Player" ).GetComponent<PlayerMgr>();
    }

    void Start()
    {
        var main_cam = GameObject.Find("2DCamera").GetComponent<Camera>();
        // Example: an orthographic size of 750 gives a scale of 2, so the ad strip becomes 214
        // units.
        m_AdsAreaScale = main_cam.orthographicSize / 375f;

        float ads_area_height = 107f * m_AdsAreaScale;
        // Half the screen height below the parent origin, one unit lower, places this object at
        // the bottom edge. When ads are shown, it is raised by the ad strip height.
        float dst = -Screen.height * 0.5f - 1;

        if( SingletonMono<UserData>.I().CheckNoAds() == false )
        {
            transform.SetLocalPositionY( dst+ads_area_height );
        }
        else
        {
        transform.SetLocalPositionY( dst );
        }

        m_LeftBottom = Camera.main.ViewportToWorldPoint( Vector3.zero );
        m_RightTop = Camera.main.ViewportToWorldPoint( Vector3.one );
        var _vec = Vector3.zero;
        _vec.x = -1f;
        m_LeftBottom_onTitle = Camera.main.ViewportToWorldPoint( _vec );

        // The tint is set before loading so that _Add colours each new object with the current
        // time zone.
        UpdateColor_();

        // Load_Cloud must run first because it creates the active lists and countdown tables.
        Load_Cloud( "Stage/bg/BG_02" );
        Load_Mountain();
        Load_Woods();
        Load_Town();
        Load_Mosk();
        Load_Kyoto();
        Load_Oranda();
    }


    /// <summary>
    /// Places one free cloud from the layer's pool at the right edge, offsetFromRightEdge to the
    /// left, and at a random depth below the top.
    /// </summary>
    void PushCloud( Roll roll, float offsetFromRightEdge )
    {
        // Foreground clouds are pooled and timed but never placed.
        if( roll == Roll.Foreground ) return;
        if( !m_ActiveCloud.ContainsKey( roll ) ) m_ActiveCloud.Add( roll, new List<GameObject>() );
        if( !m_Cloud.ContainsKey( roll ) ) return;

        var rightTop = Camera.main.ViewportToWorldPoint( Vector3.one );
        float right = rightTop.x;
        float top = rightTop.y;

        float offsetY = GetCloudOffsetY( roll );

        int num = m_Cloud[roll].Count;
        var activeList = m_ActiveCloud[roll];

        // The pool is tried at random up to 16 times. If every pick is already on screen, no cloud
        // appears this time, and the countdown still resets in UpdateInterval.
        int findLimit = 16;
        while( findLimit-- > 0 )
        {
            int index = UnityEngine.Random.Range( 0, num );

            var target = m_Cloud[roll][index];
            if( target.activeSelf ) continue;

            target.SetActive( true );
            target.transform.SetPositionX( right - offsetFromRightEdge );
            target.transform.SetPositionY( top - offsetY );

            activeList.Add( target );
            break;
        }
    }



    /// <summary>
    /// Places one free piece from the current group's layer at the camera's bottom-right corner,
    /// raised by the ad strip when ads are shown.
    /// </summary>
    void PushGroundBG( Roll roll, float offsetFromRightEdge )
    {
        if( !m_ActiveBG.ContainsKey( roll ) ) m_ActiveBG.Add( roll, new List<GameObject>() );
        if( currentPartsList == null || !currentPartsList.ContainsKey( roll ) ) return;

        // 右下座標
        var rightBottom = Camera.main.ViewportToWorldPoint( m_ViewportRightBottom );
        float right = rightBottom.x;
        float bottom = rightBottom.y;

        int num = currentPartsList[roll].Count;
        var activeList = m_ActiveBG[roll];

        float offsetY = 0;
        if( SingletonMono<UserData>.I().CheckNoAds() == false )
        {
            offsetY = 107f * m_AdsAreaScale;
        }

        float offsetX = 0;
        // The extra offset equals a number of seconds of travel at the layer's speed, which delays
        // when each layer enters the view. Example: SemiBackground adds 10 × 45 = 450 units, about
        // 10 seconds later than Background. SemiForeground adds 16 × 60 = 960, and Foreground adds
        // 32 × 75 = 2400.
        switch( roll )
        {
        case Roll.Background:
            offsetX = 0;
            break;
        case Roll.SemiBackground:
            offsetX = 10f * m_ScrollSpd[roll];
            break;
        case Roll.SemiForeground:
            offsetX = 16f * m_ScrollSpd[roll];
            break;
        case Roll.Foreground:
            offsetX = 32f * m_ScrollSpd[roll];
            break;
        }
        // Same bounded random search as PushCloud; with one piece per layer, a piece still on
        // screen is never placed twice.
        int findLimit = 16;
        while( findLimit-- > 0 )
        {
            int index = UnityEngine.Random.Range( 0, num );

            var target = currentPartsList[roll][index];
            if( target.activeSelf ) continue;

            target.SetActive( true );
            target.transform.SetPositionX( right - offsetFromRightEdge + offsetX );
            target.transform.SetPositionY( bottom + offsetY );

            activeList.Add( target );
            break;
        }
    }



    /// <summary>
    /// Clouds move every frame, even after a miss or during a continue wait, while ground scrolling
    /// and all spawning stop in those states.
    /// </summary>
    void Update()
    {
        var LeftBottom = m_LeftBottom;
        if( m_Player.isPlaying == false )
        {
            LeftBottom = m_LeftBottom_onTitle;
        }

        // 雲の処理
        foreach( var data in m_ActiveCloud )
        {
            float pixel = m_ScrollSpd_Cloud[data.Key] * Time.deltaTime;

            foreach( var obj in data.Value )
            {
                // Clouds move at half their table speed, so Background drifts at 20 units per
                // second rather than 40.
                obj.transform.AddLocalPositionX( -pixel * .5f );

                // The right-edge distance is the sprite width minus the scaled pivot offset.
                // Example: width 800 and pivot.x 10 give 320 and 480, so the cloud is retired once
                // its position is 480 units left of the edge.
                float offsetLeft = obj.GetComponent<SpriteRenderer>().sprite.pivot.x * PivotScale4Cloud;
                float offsetRight = obj.GetComponent<SpriteRenderer>().bounds.size.x - offsetLeft;
                if( obj.transform.position.x + offsetRight < LeftBottom.x )
                {
                    obj.SetActive( false );
                }
            }
            // Removal happens after the inner loop because changing a list while a foreach walks
            // it throws.
            data.Value.RemoveAll( obj => obj.activeSelf == false );
        }

        // 冒頭でミスった場合は、何もしない。
        if( SingletonMono<UserData>.I().miss ) return;

        if( m_Player.isContinueWait == true ) return;

        // 背景の処理
        foreach( var data in m_ActiveBG )
        {
            // Ground speeds run from 30 units per second for Background up to 75 for Foreground,
            // which produces the parallax.
            float pixel = m_ScrollSpd[data.Key] * Time.deltaTime;

            foreach(var obj in data.Value)
            {
                obj.transform.AddLocalPositionX( -pixel );
                float offsetLeft = obj.GetComponent<SpriteRenderer>().sprite.pivot.x * PivotScale4Bg;
                float offsetRight = obj.GetComponent<SpriteRenderer>().bounds.size.x - offsetLeft;
                if( obj.transform.position.x + offsetRight < LeftBottom.x )
                {
                    obj.SetActive( false );
                }
            }
            data.Value.RemoveAll( obj => obj.activeSelf == false );
        }

        // インターバルの処理
        UpdateIntervalAll();
    }


    /// <summary>
    /// Every layer gets the same frame time, so each layer can spawn at most one cloud and one
    /// ground piece per frame.
    /// </summary>
    void UpdateIntervalAll()
    {
        UpdateInterval( Roll.Background, Time.deltaTime );
        UpdateInterval( Roll.SemiBackground, Time.deltaTime );
        UpdateInterval( Roll.SemiForeground, Time.deltaTime );
        UpdateInterval( Roll.Foreground, Time.deltaTime );
    }


    void UpdateInterval( Roll roll, float time )
    {
        // The cloud countdown runs in every state Update reaches, including the title screen.
        m_CloudInterval[roll] -= time;
        if( m_CloudInterval[roll] <= 0 )
        {
            PushCloud( roll, 0 );
            m_CloudInterval[roll] = GetNextCloudInterval( roll );
        }

        // Ground pieces are placed only while the player is playing. A raised flag waits until
        // then and is cleared even if the group has nothing on that layer.
        if( m_Player.isPlaying )
        {
            m_BGInterval[roll] -= time;
            if( m_PushSwitch[roll] )
            {
            PushGroundBG( roll, 0 );
            m_BGInterval[roll] = GetNextBGInterval( roll );
                m_PushSwitch[roll] = false;
            }
        }
    }


}
