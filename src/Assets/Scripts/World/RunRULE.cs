/*
 * Runs a side-scrolling course by scrolling a fixed ring of six stage tiles left each frame and
 * refilling any tile that has fully scrolled off with a newly chosen prefab, height and hazards.
 * Scrolled pixels build up in m_GamePoint and are turned into the distance score and the positions
 * of the previous, daily and best record markers. StageSetup must run before MapSetup or
 * GameReset, because it fills the prefab lists those methods index into. GameStart then moves the
 * state machine through GameStart and GamePlay into Idle, and only Idle does the scrolling.
 * GameOver parks it in WaitResult; continuing uses SetupGameContinue, per-frame
 * SetupContinueStage, then GameContinue.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Expects its parent transform to carry a TitleScene component, which Start reads to hide the
/// title UI when a run begins.
/// </summary>
public class RunRULE : MonoBehaviour
{
    /// <summary>
    /// Idle is the state that scrolls the course and scores distance; Stop and WaitResult have
    /// empty handlers, so nothing moves in them.
    /// </summary>
    private enum State
    {
        Stop = 0,
        Idle,
        GameStart,
        GamePlay,
        WaitResult,
    }

    /// <summary>
    /// Each time a tile is refilled while m_MapCreateNum is a multiple of this, a flag stage is
    /// used instead of a random one. It is also the size of m_FlagIndexList, whose slots are filled
    /// from the last digit of flag prefab names.
    /// </summary>
    public const uint FLAG_INTERVAL_MAP_NUM = 5;

    /// <summary>
    /// Scroll pixels per distance unit: 1000 scrolled pixels count as 50.
    /// </summary>
    public const int JourneyPerDistance = 20;


    /// <summary>
    /// One slot of the scrolling ring. index is the prefab index shared by m_StageParts and
    /// StagePrefabTable. isRockFall marks a falling-rock trap that waits until the tile comes on
    /// screen.
    /// </summary>
    private class ScrollStage
    {
        public float	offset;
        public GameObject	obj;
        public int	index;
        public StageBasePoint	comp;
        public bool isRockFall;

        public ScrollStage()
        {
            offset		= 0.0f;
            obj			= null;
	        index		= -1;
	        comp		= null;
            isRockFall = false;
        }
    }

    // "STAGE_SET",一つの地形タイルのサイズ
    private const int MAP_SIZE = 6;
    /// <summary>
    /// Rest x of the player and of the continue-point seeker; also used when converting m_GamePoint
    /// into a player position.
    /// </summary>
    private float CHARACTER_POSTION_X = -60.0f;
    /// <summary>
    /// Equal to BASE_SCREEN_WIDTH. The opening tiles start this far right, behind the title tile
    /// that sits at x 0.
    /// </summary>
    private float	NEXT_STAGE_LOAD_1ST_OFFSET   = 1334;
    // 1秒に何pixel移動するか
    private float CONTINUE_GAME_OFFSET_SPEED = 150.0f;


    /// <summary>
    /// Start registers the state handlers; GameStart and Idle also get init callbacks.
    /// </summary>
    TState<State>						m_State = new TState<State>();
    /// <summary>
    /// After MapSetup this holds MAP_SIZE entries: five generated tiles plus the title tile.
    /// Refilling reuses slots, so the count never changes during a run.
    /// </summary>
    List<ScrollStage>					m_Stages = new List<ScrollStage>();
    /// <summary>
    /// X at which the next refilled tile is placed. Scrolling lowers it and each appended tile
    /// raises it by that tile's length, so it always follows the end of the chain.
    /// </summary>
    private float						m_Offset_Stage = 0.0f;
    private bool						isEndLoading = false;
    private TitleScene					m_TitleScene = null;
    private ColContinuePoint			m_ContinuePointSeek = null;
    List<GameObject>					m_StageResource = null;
    List<GameObject>					m_StageParts = null;
    List<StageBasePoint>				m_StagePartsComp = null;
    /// <summary>
    /// Passed into every SetDamageBlock call and replaced by its return value, so each tile's
    /// damage layout can depend on the one before.
    /// </summary>
    StageBasePoint.DamageBlockPattern	m_PreviousDamageBlockPattern;
    GameObject				m_StartPanel = null;
    FallingRockMgr			m_RockTrap = null;
    EnemyMgr				m_EnemyTrap = null; 
	ScrollBG2 m_ScrollBG = null; // 背景スクロール
    // 見えているステージのインデックス
    private int	m_FrontMapIdx = 0;
    // ゲームスタートからのマップ生成数
    private uint m_MapCreateNum = 0;

	/// <summary>
	/// Half of this minus CHARACTER_POSTION_X (667 + 60 = 727) is subtracted from m_GamePoint.
	/// Distance therefore starts counting only after 727 pixels have scrolled.
	/// </summary>
	const float BASE_SCREEN_WIDTH = 1334f;

    private GameObject m_Player;
    private GameObject m_PartsParent;
    /// <summary>現在のポイント</summary>
    private float m_GamePoint = 0;
    private GameObject m_DispPoint = null;
    private PointCnt m_DispPointComp = null;
    private PointCnt m_DispDistanceComp = null;

    ////////////////////
    // FLAG

    // 誤差による２個目が生成されるのを防ぐため
    private int m_FlagIndexSwitch = 0;
	// FLAGSTAGE 通過判定用
	List<int>	m_FlagIndexList = new List<int>();

    //////////////////////////////
    // スコアログライン.

    [SerializeField]
    GameObject m_RecordLine;
    GameObject m_PrevLine;
    Text m_PrevLineText;
    /// <summary>
    /// Each m_Over flag makes the crossing sound play once per run for its line;
    /// SetRecordLineEnable(true) clears it.
    /// </summary>
    bool m_OverPrevLine;

    GameObject m_DailyLine;
    Text m_DailyLineText;
    bool m_OverDailyLine;

    GameObject m_BestLine;
    Text m_BestLineText;
    bool m_OverBestLine;

    // UIのキャンバスの拡大率分と直線が既に継承してくれていますので
    // キャンバスの拡大率を再計算して反映するだけで大丈夫です
	float m_ScaleWorldToRecordLineScale = 1.0f;
    
    //////////////////////////////
    // プリファブから自動生成する

    // 作成したベース
    [SerializeField]
    GameObject PartsRoot;  // Assingg GameObject PartsRoot from Inspector

    // スタートプレハブ　NOTEプレハブ
    // サバンナ
    [SerializeField]
    GameObject StartStage;  // Assingg GameObject StartStage from Inspector

    // タイトルステージ
    int TitleStageIndex = -1;

    /// <summary>
    /// Set once, to the first child of PartsRoot whose name does not start with "STAGE_", and never
    /// reset.
    /// </summary>
    int FirstStageIndex = -1;

    /// <summary>
    /// Set by ListupStageObjects and read through isFinishedStageSetup.
    /// </summary>
    bool listupStageFinished = false;

	void Awake() {

	}

    // Use this for initialization
    void Start() {
        // Every lookup here is by scene name or path, so renaming or moving those objects breaks
        // them; most failures are only logged.
        GameObject StageSet = GameObject.Find("/STAGE_SET");
        m_Player = GameObject.Find("Player");
        if (m_Player == null) {
            UnityEngine.Debug.Log("not found 「Player」");
        }
        m_PartsParent = GameObject.Find("STAGE_SPRITE");
        if (m_PartsParent == null) {
            UnityEngine.Debug.Log("not found 「m_PartsParent」");
        }
        // スコア用ポイント
        m_DispPoint = GameObject.Find("DropBoxPoint");
        if (m_DispPoint == null) {
            UnityEngine.Debug.Log("not found 「m_DispPoint」");
        }
        m_DispPointComp = m_DispPoint.GetComponent<PointCnt>();
        if (m_DispPointComp == null) {
            UnityEngine.Debug.Log("not found 「m_DispPointComp」");
        }
        // Shows the saved total box count before any run has started.
        m_DispPointComp.SetPoint(UserData.savedata.step_box_total);

        // スコア用ポイント
        GameObject dispDistance = GameObject.Find("DistancePoint");
        if (dispDistance == null) {
            UnityEngine.Debug.Log("not found 「dispDistance」");
        }
        m_DispDistanceComp = dispDistance.GetComponent<PointCnt>();
        if (m_DispDistanceComp == null) {
            UnityEngine.Debug.Log("not found 「m_DispDistanceComp」");
        }

        m_ContinuePointSeek = GameObject.Find("STAGE_SPRITE/seek_continue_point").GetComponent<ColContinuePoint>();
        if (m_ContinuePointSeek == null) {
            UnityEngine.Debug.Log("not found 「m_ContinuePointSeek」");
        }

        m_RockTrap = GameObject.Find("FallingRock").GetComponent<FallingRockMgr>();
        if (m_RockTrap == null) {
            Debug.LogError("not found 「m_RockTrap」");
        }

        m_EnemyTrap = GameObject.Find("EnemyMgr").GetComponent<EnemyMgr>();
        if (m_EnemyTrap == null) {
            Debug.LogError("not found 「m_EnemyTrap」");
        }

        m_TitleScene = transform.parent.GetComponent<TitleScene>();
        if (m_TitleScene == null) {
            Debug.LogError("not found 「m_TitleScene」");
        }

        // Keeps the continue-point seeker at the player's rest x.
        m_ContinuePointSeek.gameObject.transform.SetPositionX(CHARACTER_POSTION_X);

        m_ScrollBG = GameObject.Find("ScrollBG").GetComponent<ScrollBG2>();

        // SetupRecordLine must come first, because it assigns the line objects and texts that
        // SetRecordLineEnable uses.
        SetupRecordLine();
        SetRecordLineEnable(false);

        m_State.Add(State.Stop, StateStop);
        m_State.Add(State.GameStart, StateGameStartInit, StateGameStart);
        m_State.Add(State.GamePlay, StateGamePlay);
        m_State.Add(State.Idle, StateIdleInit, StateIdle);
        m_State.Add(State.WaitResult, StateWaitResult);
        // The machine starts in Stop, so nothing scrolls until GameStart is called.
        m_State.Set(State.Stop);

        m_GamePoint = 0.0f;
    }

    void Update()
    {
        // Forwards frame time to the state machine, which runs the current state's handler.
        m_State.Update(Time.deltaTime);
    }

    /// <summary>
    /// The float is cast to uint before the integer division, so fractions are dropped: 1234.7
    /// becomes 1234 / 20 = 61. StateIdle clamps negative input to 0 before calling.
    /// </summary>
    uint DistanceToDistanceScore(float _forDistanceScore)
    {
        return (uint)_forDistanceScore / JourneyPerDistance;
    }


    /// <summary>
    /// Call this again after either camera's orthographic size changes, or the record lines will
    /// drift from the course.
    /// </summary>
    public void UpdateWorldToRecordLineScale()
    {
        Camera uiCamera = GameObject.Find("UICamera").GetComponent<Camera>();
        Camera camera_2d = GameObject.Find("2DCamera").GetComponent<Camera>();

        // Ratio that converts course pixels into record-line UI units; for example, a UI size of 5
        // over a 2D size of 10 gives 0.5.
        m_ScaleWorldToRecordLineScale = uiCamera.orthographicSize / camera_2d.orthographicSize;
    }

    //----------------------------------------
    //////////////////////////////
    // スコアログライン.
    void SetupRecordLine() {
        // The scale has to exist before UpdateRecordLine places any line. The three markers are
        // children named prev, daily and best under m_RecordLine.
        UpdateWorldToRecordLineScale();

        m_PrevLine = m_RecordLine.transform.Find("prev").gameObject;
        m_PrevLineText = m_PrevLine.GetComponentInChildren<Text>();
        m_PrevLineText.text = "Previous\n" + ((int)UserData.savedata.migration_length_prev);

        m_DailyLine = m_RecordLine.transform.Find("daily").gameObject;
        m_DailyLineText = m_DailyLine.GetComponentInChildren<Text>();
        m_DailyLineText.text = "Daily Best\n" + ((int)UserData.savedata.migration_length_daily);

        m_BestLine = m_RecordLine.transform.Find("best").gameObject;
        m_BestLineText = m_BestLine.GetComponentInChildren<Text>();
        m_BestLineText.text = "Best\n" + ((int)UserData.savedata.migration_length);
    }

    public void SetRecordLineEnable(bool onoff) {

        // Before the first completed play there are no records, so the lines stay hidden whatever
        // the caller asks.
        if(UserData.savedata.play_count == 0) {
            onoff = false;
        }

        m_RecordLine.SetActive(onoff);

        // スタート時は無効.
        if(onoff) {
            // Previous is drawn only when positive and different from both daily and best, so two
            // equal records never show as two markers.
            if(UserData.savedata.migration_length_prev > 0 &&
                UserData.savedata.migration_length_prev != UserData.savedata.migration_length_daily &&
                UserData.savedata.migration_length_prev != UserData.savedata.migration_length) {
                m_PrevLine.SetActive(true);
                m_PrevLine.GetComponent<Image>().enabled = true;
                Vector2 vec = m_PrevLine.GetComponent<RectTransform>().anchoredPosition;
                // Each enable puts the marker back at x 2 and re-arms its crossing sound, so every
                // run starts from the same layout.
                vec.x = 2.0f;
                m_PrevLine.GetComponent<RectTransform>().anchoredPosition = vec;
                m_OverPrevLine = false;

                m_PrevLineText.text = "Previous\n" + ((int)UserData.savedata.migration_length_prev);
            } else {
                m_PrevLine.SetActive(false);
            }

            // Daily is drawn only when positive and different from best.
            if(UserData.savedata.migration_length_daily > 0 && UserData.savedata.migration_length_daily != UserData.savedata.migration_length) {
                m_DailyLine.SetActive(true);
                m_DailyLine.GetComponent<Image>().enabled = true;
                Vector2 vec = m_DailyLine.GetComponent<RectTransform>().anchoredPosition;
                vec.x = 2.0f;
                m_DailyLine.GetComponent<RectTransform>().anchoredPosition = vec;
                m_OverDailyLine = false;

                m_DailyLineText.text = "Daily Best\n" + ((int)UserData.savedata.migration_length_daily);
            } else {
                m_DailyLine.SetActive(false);
            }

            // Best is drawn whenever it is positive.
            if(UserData.savedata.migration_length > 0) {
                m_BestLine.SetActive(true);
                m_BestLine.GetComponent<Image>().enabled = true;
                Vector2 vec = m_BestLine.GetComponent<RectTransform>().anchoredPosition;
                vec.x = 2.0f;
                m_BestLine.GetComponent<RectTransform>().anchoredPosition = vec;
                m_OverBestLine = false;

                m_BestLineText.text = "Best\n" + ((int)UserData.savedata.migration_length);
            } else {
                m_BestLine.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Record-line layout: playerPosM is the distance already run (m_GamePoint minus 727, over 20).
    /// kScreenWidth is 667 + 60 + 3 = 730, kLeft_Line_Distance is (730 + 60) / 20 truncated to 39,
    /// and kRight_Line_Distance is -(int)(670 / 20) = -33. A line is placed only while its
    /// remaining distance lies between -33 and 39. Once it falls below -33 it is deactivated for
    /// the rest of the run.
    /// </summary>
    void UpdateRecordLine() {
        // ラインが存在しない時は処理を抜ける
        if(UserData.savedata.migration_length_prev == 0 && UserData.savedata.migration_length == 0) {
            // The exit tests only the previous and best records; the daily record is not part of
            // this test.
            return;
        }

        // プレイヤーの位置
        float playerPosX = m_GamePoint - (BASE_SCREEN_WIDTH * 0.5f - CHARACTER_POSTION_X);
        // プレイヤーの y m位置
        float playerPosM = playerPosX / JourneyPerDistance;

        // プレイヤーの y m位置 マイナス数値はない為0で上書き
        float playerDistanceM = Mathf.Max(playerPosM, 0);

        // ここから記録ラインの更新処理
        float baseDistance = JourneyPerDistance;

        // スクリーンサイズ + (スクロール分 + スコアライン分)
        float kScreenWidth = (BASE_SCREEN_WIDTH * 0.5f - CHARACTER_POSTION_X) + 1f + 2.0f;

        // ラインが見えなくなった時の計算 スクロール限界位置
        int kLeft_Line_Distance = (int)((kScreenWidth - (CHARACTER_POSTION_X)) / baseDistance);

        // ラインが見えくる時の計算 スクロール限界位置
        int kRight_Line_Distance = -(int)((kScreenWidth + (CHARACTER_POSTION_X)) / baseDistance);

        // ライン数値設定
        if(m_PrevLine.activeSelf) {
            // Same procedure as the daily and best blocks below.
            float line_Distance = (float)UserData.savedata.migration_length_prev;
            // posDistance is then recomputed from the unclamped playerPosM. Early in a run it can
            // therefore be larger than the record itself.
            float posDistance = line_Distance - playerDistanceM;

            // プレイヤーの位置で距離を再計算
            posDistance = line_Distance - playerPosM;

            // **************************
            // 表示外なら無効
            if(posDistance < kRight_Line_Distance) {
                m_PrevLine.SetActive(false);
            }
                // **************************
                // 表示域にあったら更新させる
            else if(posDistance <= kLeft_Line_Distance) {
                // Plays when the player reaches the record (remaining distance at or below 0); the
                // flag stops it repeating.
                if(!m_OverPrevLine && posDistance <= 0) {
                    Sound.player.Play("OverRecordLine");
                    m_OverPrevLine = true;
                }

                Vector2 vec = m_PrevLine.GetComponent<RectTransform>().anchoredPosition;
                // 距離を変換し座標スケールをし適正な位置計算を行う
                float posScreen = kScreenWidth - (posDistance * baseDistance);

                vec.x = -(m_ScaleWorldToRecordLineScale * posScreen);
                m_PrevLine.GetComponent<RectTransform>().anchoredPosition = vec;
            }
        }

        // ライン数値設定
        if(m_DailyLine.activeSelf) {
            float line_Distance = (float)UserData.savedata.migration_length_daily;
            float posDistance = line_Distance - playerDistanceM;

            // プレイヤーの位置で距離を再計算
            posDistance = line_Distance - playerPosM;

            // **************************
            // 表示外なら無効
            if(posDistance < kRight_Line_Distance) {
                m_DailyLine.SetActive(false);
            }
                // **************************
                // 表示域にあったら更新させる
            else if(posDistance <= kLeft_Line_Distance) {
                if(!m_OverDailyLine && posDistance <= 0) {
                    Sound.player.Play("OverRecordLine");
                    m_OverDailyLine = true;
                }

                Vector2 vec = m_DailyLine.GetComponent<RectTransform>().anchoredPosition;
                // 距離を変換し座標スケールをし適正な位置計算を行う
                float posScreen = kScreenWidth - (posDistance * baseDistance);

                vec.x = -(m_ScaleWorldToRecordLineScale * posScreen);
                m_DailyLine.GetComponent<RectTransform>().anchoredPosition = vec;
            }
        }

        // ライン数値設定
        if(m_BestLine.activeSelf) {
            float line_Distance = (float)UserData.savedata.migration_length;
            float posDistance = line_Distance - playerDistanceM;

            // プレイヤーの位置で距離を再計算
            posDistance = line_Distance - playerPosM;

            // **************************
            // 表示外なら無効
            if(posDistance < kRight_Line_Distance) {
                m_BestLine.SetActive(false);
            }
                // **************************
                // 表示域にあったら更新させる
            else if(posDistance <= kLeft_Line_Distance) {
                if(!m_OverBestLine && posDistance <= 0) {
                    Sound.player.Play("OverRecordLine");
                    m_OverBestLine = true;
                }

                Vector2 vec = m_BestLine.GetComponent<RectTransform>().anchoredPosition;
                // 距離を変換し座標スケールをし適正な位置計算を行う
                float posScreen = kScreenWidth - (posDistance * baseDistance);

                vec.x = -(m_ScaleWorldToRecordLineScale * posScreen);
                m_BestLine.GetComponent<RectTransform>().anchoredPosition = vec;
            }
        }
    }

    //----------------------------------------
    public void ListupStageObjects()
    {
        // Assumes StageSetup has already created m_StageParts and m_StagePartsComp;
        // m_StagePartsComp is only appended to here.
        m_StageParts.Clear();

        // Resets the flag slots to -1 before the children are scanned again.
        m_FlagIndexList.Clear();
        for (int _index = 0; _index < FLAG_INTERVAL_MAP_NUM; _index++)
        {
            m_FlagIndexList.Add(-1);
        }
        // パーツの作成
        // シーン拡張ツールで必要なゲームオブジェクトを作成する
        PartsRoot.SetActive(true); // Show
        // 項目数
        int prefabSizeCount = PartsRoot.transform.childCount;
        // Child order under PartsRoot sets the prefab index used by m_StageParts, m_StagePartsComp
        // and StagePrefabTable, so reordering children changes which tile each index means.
        for (int index = 0; index < prefabSizeCount; index++)
        {
            GameObject obj = PartsRoot.transform.GetChild(index).gameObject;

            // stage point に配置情報を覚えさせる
            StageBasePoint compStagePoint = obj.GetComponent<StageBasePoint>();
            StagePrefabTable.SetStageInfo(index, compStagePoint.GetStageApperInfo());

            // Every part starts at unit scale, at the origin and inactive; MapSetup and refilling
            // activate the ones in use.
            obj.transform.SetLocalScale(1, 1, 1);
            obj.transform.SetLocalPosition(0, 0, 0);
            obj.SetActive(false);

            m_StageParts.Add(obj);
            m_StagePartsComp.Add(compStagePoint);

            // カテゴリ分け情報を集める

            if (obj.name.StartsWith("STAGE_"))
            {
                // The last character of a flag stage's name is its slot: a name ending in 1 fills
                // slot 1, which the flag branch of StateIdle reads.
                if (obj.name.Contains("Flag"))
                {
                    int flag_num = -1;
                    string flag_char = obj.name.Substring(obj.name.Length - 1);
                    if (int.TryParse(flag_char,out flag_num))
                    {
                        m_FlagIndexList[flag_num] = index;
                    }
                    else
                    {
                        Debug.LogError("Unknown Flag Stage: " + flag_char);
                    }
                }
                else if (obj.name.EndsWith("START"))
                {
                    // The STAGE_ child whose name ends with START becomes the title tile that
                    // MapSetup places at x 0.
                    this.TitleStageIndex = index;
                }
            }
            else
            {
                // スタートステージは名前がランダムで指定し難いので最初のステージ情報をスタートステージと見做す

                if (this.FirstStageIndex == -1)
                {
                    this.FirstStageIndex = index;
                }
            }
        }

        // FIRST_STAGE is switched off by MapSetup and on by GameReset.
        m_StartPanel = GameObject.Find("FIRST_STAGE");

        listupStageFinished = true;
    }

    //---------------------------------
    // このインスタンスでの最初のゲームスタートの直前で呼ぶ
    public void StageSetup()
    {
        // Creates the part lists or empties them so that ListupStageObjects can append to them.
        if (m_StageParts != null)
        {
            if (m_StageParts.Count > 0)
            {
                m_StageParts.Clear();
            }
        }
        else
        {
            m_StageParts = new List<GameObject>();
        }

        if (m_StagePartsComp != null)
        {
            if (m_StagePartsComp.Count > 0)
            {
                m_StagePartsComp.Clear();
            }
        }
        else
        {
            m_StagePartsComp = new List<StageBasePoint>();
        }

        ListupStageObjects();

        isEndLoading = true; 
    }


    /// <summary>
    /// Requests GamePlay at once; the rest of the method still runs, resetting the score, hiding
    /// the title UI and showing the record lines.
    /// </summary>
    void StateGameStartInit()
    {
        m_State.Set(State.GamePlay);

        m_GamePoint = 0;

        m_TitleScene.SetDisplayTitleUI(false);
        SetRecordLineEnable(true);
    }

    void StateGameStart()
    {
        Debug.Log("StateGameStart");
    }

    //--------------------------
    // ゲームスタートしてまだスクロールが始まっていないタイミング
    void StateGamePlay()
    {
        // Step 0 slides the player right at the scroll speed of the level chosen by
        // now_flag_count. When it passes CHARACTER_POSTION_X it is clamped there and the step
        // becomes 1.
        if (m_State.Step == 0)
        {
            TerritoryData.LevelData now_level = TerritoryData.GetLevelData((int)SingletonMono<UserData>.I().now_flag_count);
            var mp = m_Player.transform as RectTransform;
            var back_speed = now_level.GetScrollSpeed();
            m_Player.transform.SetLocalPosition(
                m_Player.transform.localPosition.x + back_speed * Time.deltaTime,
                m_Player.transform.localPosition.y,
                m_Player.transform.localPosition.z
                );
            if (m_Player.transform.localPosition.x > CHARACTER_POSTION_X)
            {
                m_Player.transform.SetLocalPosition(CHARACTER_POSTION_X, m_Player.transform.localPosition.y, m_Player.transform.localPosition.z);
                m_State.Step = 1;
            }
        }

        // Because this follows the step 0 block, the switch to Idle happens in the same frame the
        // player reaches rest x.
        if (m_State.Step == 1)
        {
            m_State.Set(State.Idle);
            m_State.Step = 2;
        }
    }

    // Idleに入った時１回呼ばれる処理
    void StateIdleInit()
    {

    }


    // 敵トラップ
    void AppearEnemy(GameObject parentStage, float stageLengthPx, int lineIndex)
    {
        // Picks a target at a random 35–65% of the tile's length and a height of 150 + 120 per
        // lane + 30. For example, rate 0.4 on a 1000 px tile in lane 1 gives x 400, y 300, a move
        // distance of 200, and a start moving right, since 0.4 is at most 0.5.
        const float moveTargetPosOffsetRate = 0.15f;    // 雑魚が動く目標位置。ステージコライダーの中心からの比率
        const float enemyCreateWidth = 30.0f;    // Y軸座標 目標位置に対する
        float createPosLaneRate = Random.Range(0.5f - moveTargetPosOffsetRate, 0.5f + moveTargetPosOffsetRate);
        float moveTargetPosX = createPosLaneRate * stageLengthPx;
        float moveTargetPosY = 150.0f + lineIndex * 120.0f + enemyCreateWidth;

        EnemyState.SubState direction = EnemyState.SubState.MoveLeft;
        float moveDistance = stageLengthPx * 0.2f;  // 浮くの移動距離
        float moveChengeDistance = moveTargetPosX - moveDistance;   // 移動分岐点
        float moveEndDistance = moveTargetPosX + moveDistance;    // 移動限界点

        if (createPosLaneRate <= 0.5f)
        {
            direction = EnemyState.SubState.MoveRight;
        }

        // moveDistance is passed in two argument positions, with 0 between them.
        m_EnemyTrap.SetEnemy(parentStage, moveTargetPosX, moveTargetPosY, direction, moveDistance, 0.0f, moveDistance);

        Sound.player.Play("kurage_metal03_enemy_signal", 0.5f);
    }


    //--------------------------
    void StateIdle()
    {
        // Unlike StateGamePlay, the level here comes from game_difficult.
        int _diff = (int)SingletonMono<UserData>.I().game_difficult;
        TerritoryData.LevelData now_level = TerritoryData.GetLevelData(_diff);
        float BACK_SPEED = now_level.GetScrollSpeed() * Time.deltaTime;
        float MOVE_SPEED = now_level.GetScrollSpeed() * Time.deltaTime;

        // The append point moves left with the tiles so it stays at the end of the chain.
        m_Offset_Stage -= MOVE_SPEED;

        // For example, m_GamePoint 1727 gives a player position of 1000 px and a distance score of
        // 50.
        m_GamePoint += MOVE_SPEED;

        float playerPosX = m_GamePoint - (BASE_SCREEN_WIDTH * 0.5f - CHARACTER_POSTION_X);
        if (playerPosX<0)
        {
            playerPosX = 0;
        }
        // ポイント表示更新
        uint distanceScore = DistanceToDistanceScore(playerPosX);
        // The distance display shows the value stored on the previous frame; the new score is
        // written just below.
        m_DispPointComp.SetPoint(SingletonMono<UserData>.I().step_box + UserData.savedata.step_box_total);
        m_DispDistanceComp.SetPoint(SingletonMono<UserData>.I().migration_length);

        // 移動距離カウント
        SingletonMono<UserData>.I().migration_length = distanceScore;
        UpdateRecordLine();

        // その他のスクロール
        // 一定位置に戻す


        const float kDistance_Margin = 0f;


        // The player drifts back toward rest x at scroll speed from either side and is clamped
        // there, so it never overshoots.
        if (m_Player.transform.localPosition.x < CHARACTER_POSTION_X - kDistance_Margin)
        {
            m_Player.transform.SetLocalPosition(
                m_Player.transform.localPosition.x + BACK_SPEED,
                m_Player.transform.localPosition.y,
                0);
            if (m_Player.transform.localPosition.x > CHARACTER_POSTION_X)
            {
                m_Player.transform.SetLocalPosition(CHARACTER_POSTION_X, m_Player.transform.localPosition.y, 0);
            }
        }
        if (m_Player.transform.localPosition.x > CHARACTER_POSTION_X + kDistance_Margin)
        {
            m_Player.transform.SetLocalPosition(
                m_Player.transform.localPosition.x - BACK_SPEED,
                m_Player.transform.localPosition.y,
                 0);
            if (m_Player.transform.localPosition.x < CHARACTER_POSTION_X)
            {
                m_Player.transform.SetLocalPosition(CHARACTER_POSTION_X, m_Player.transform.localPosition.y, 0);
            }
        }

        // ステージを動かす
        for (int i = 0; i < m_Stages.Count; i++)
        {
            // Each tile moves by the same amount as the append point, keeping the chain without
            // gaps.
            m_Stages[i].obj.transform.AddLocalPositionX(-MOVE_SPEED);
            m_Stages[i].offset -= MOVE_SPEED;

            float length = StagePrefabTable.GetStageLength(m_Stages[i].index);

            // ステージの最後尾が消えた
            if (m_Stages[i].obj.transform.localPosition.x < -length)
            {
                // Reached once the tile's local x is below minus its length. The tile is reset and
                // hidden, and its slot is refilled in place.
                StageBasePoint sp = m_Stages[i].obj.GetComponent<StageBasePoint>();
                sp.ResetStage();
                m_Stages[i].obj.SetActive(false);


                // フラッグステージが生成される周期のマップ番号か
				if (m_MapCreateNum % FLAG_INTERVAL_MAP_NUM == 0)
                {
                    // m_FlagIndexSwitch toggles between 0 and 1, so flag tiles alternate between
                    // slots 0 and 1. MapSetup leaves m_MapCreateNum at 5, so the first refill is a
                    // flag tile, the fifth after it is the next one, and so on.
                    int createIndex = m_FlagIndexList[m_FlagIndexSwitch];
                    m_Stages[i].obj = m_StageParts[createIndex];
                    m_FlagIndexSwitch = m_FlagIndexSwitch ^ 1;

                    // リセットしたStageを起点にステージブロックを生成する
                    float startOffset = m_Offset_Stage;

                    // 最後のステージデータとの整合を取る
                    int lastStageIndex = m_Stages[m_FrontMapIdx].index;
                    // m_FrontMapIdx points at the most recently appended tile, so the new height
                    // follows on from it.
                    bool isEmptyStage = StagePrefabTable.IsEmptyStage(lastStageIndex);
                    int lastHeightIndex = StagePrefabTable.GetHeightIndex(lastStageIndex);

                    int nextHeightIndex = now_level.LotNextStageHeight(lastHeightIndex, isEmptyStage);

                    StagePrefabTable.SetFlagStageData(createIndex, nextHeightIndex);

                    sp = m_Stages[i].obj.GetComponent<StageBasePoint>();
                    // The flag number shown is one above game_difficult.
                    sp.SetFlagNumber((int)SingletonMono<UserData>.I().game_difficult + 1);
                    sp.SetupStageBlock(createIndex, startOffset, true);
                    m_Stages[i].obj.SetActive(true);

                    ++m_MapCreateNum;
                    m_Stages[i].index = createIndex;

                    // Flag tiles can get an enemy but never a falling rock.
                    int enemyTrap = now_level.LotEnemyTrap();
                    if (enemyTrap > 0)
                    {
                        StageApperInfo appearInfo = sp.GetStageApperInfo();
                        float spawnTargetStageLengthPx = StagePrefabTable.GetStageLength(createIndex);
                        // The enemy's lane is the higher of the first left-end and right-end
                        // values from the tile's layout.
                        int enemyLineIndex = System.Math.Max(appearInfo.leftEnd[0], appearInfo.rightEnd[0]); // 雑魚の生成Y軸位置、上段or中段

                        this.AppearEnemy(m_Stages[i].obj, spawnTargetStageLengthPx, enemyLineIndex);
                    }

                    // ステージ難易度でscrollBg => //遷移フラグ
                    uint id = SingletonMono<UserData>.I().game_difficult + 1;
                    // Each flag tile moves the chain table and the background group to difficulty
                    // + 1; MapSetup sets both back to 0.
                    StagePrefabTable.ChainTable(id);
                    m_ScrollBG.ChangeGroup((int)id);
                }
                else {
                    // 直前のステージと被らないようにする
                    int[] exclusive_indexs = new int[MAP_SIZE];
                    // Excludes the indices currently held by all six slots, including the tile
                    // being replaced and the title tile, so m_Stages must hold at least MAP_SIZE
                    // entries.
                    for (int j = 0; j < exclusive_indexs.Length; j++)
                    {
                        exclusive_indexs[j] = m_Stages[j].index;
                    }

                    // 直前のステージと被らないようにする
                    int nextStageIndex = SelectStageWeightRatioExclusive(_diff,exclusive_indexs);

                    float startOffset = m_Offset_Stage;

                    // リセットしたStageを起点にステージブロックを生成する
                    {
                        m_Stages[i].obj = m_StageParts[nextStageIndex];

                        sp = m_Stages[i].obj.GetComponent<StageBasePoint>();

                        // 最後のステージデータとの整合を取る
                        int lastStageIndex = m_Stages[m_FrontMapIdx].index;
                        bool isEmptyStage = StagePrefabTable.IsEmptyStage(lastStageIndex);
                        int lastHeightIndex = StagePrefabTable.GetHeightIndex(lastStageIndex);

                        // All three lots are drawn on every refill, even when the empty-block
                        // result overrides the other two.
                        int nextHeightIndex		= now_level.LotNextStageHeight(lastHeightIndex, isEmptyStage);
                        int	emptyBlockSeriesNo	= now_level.LotEmptyBlock(isEmptyStage);
                        int	normalBlockSeriesNo	= now_level.LotNormalBlock();

                        // An empty-block series keeps the previous height and takes the place of
                        // the normal series.
                        if (emptyBlockSeriesNo > 0)
                        {
                            nextHeightIndex		= lastHeightIndex;
                            normalBlockSeriesNo	= emptyBlockSeriesNo;
                        }

                        // ステージの生成
                        StagePrefabTable.SetStageData(nextStageIndex
                                                      , nextHeightIndex
                                                      , normalBlockSeriesNo
                                                      , emptyBlockSeriesNo>0 );
                        // false marks the tile as not a flag stage, unlike the flag branch above.
                        sp.SetupStageBlock(nextStageIndex, startOffset, false);

                        StageApperInfo stageInfo = sp.GetStageApperInfo();

                        m_Stages[i].obj.SetActive(true);
                        m_Stages[i].index = nextStageIndex;
                        ++m_MapCreateNum;

                        // ステージ上のアイテム配置
						// 空き場所ステージじゃ無ければ普通にまかす
						bool is_placed_trap = false;
						// Only non-empty tiles get gems and damage blocks. A tile that got damage
						// blocks gets no enemy or rock as well.
						if(emptyBlockSeriesNo == 0)
						{
	                        int nextGemIndex = now_level.LotGem();
	                        sp.SetGemBlock(nextGemIndex);

	                        int damageBlockNum = now_level.LotDamageBlock();
	                        m_PreviousDamageBlockPattern = sp.SetDamageBlock( damageBlockNum, m_PreviousDamageBlockPattern );

							// ダメージ分配置してたらもう配置しない
							is_placed_trap = damageBlockNum > 0;
						}


                        // Enemy first; a rock is drawn only when no enemy was chosen, and neither
                        // is placed on tiles whose layout is empty.
                        if( !is_placed_trap )
                        {

                            // ステージ場所情報からエネミートラップの生成
                            if (!stageInfo.isEmpty)
                            {
                            // エネミーか、落石か

                            // エネミー抽選
                            int enemyTrap = now_level.LotEnemyTrap();
                            if (enemyTrap > 0)
                            {
                                float spawnTargetStageLengthPx = StagePrefabTable.GetStageLength(nextStageIndex);
                                int enemyLineIndex = System.Math.Max(stageInfo.leftEnd[0], stageInfo.rightEnd[0]); // 雑魚の生成Y軸位置、上段or中段

                                this.AppearEnemy(m_Stages[i].obj, spawnTargetStageLengthPx, enemyLineIndex);
                            }
                            else
                            {
                                int rockFallTrap = now_level.LotRockTrap();
                                if (rockFallTrap > 0)
                                {
                                    // The rock is only marked here; it triggers when the tile's x
                                    // drops below the screen width.
                                    m_Stages[i].isRockFall = true;
                                }
                            }
                        }
                        }
                    }



                }

                // マップ配列を増やさない
                m_FrontMapIdx = (m_FrontMapIdx + 1) % MAP_SIZE;
                // m_FrontMapIdx has just stepped one slot around the ring (4 after MapSetup, then
                // 5, then 0). The append point then moves past the new tile, so the next refill
                // lands right behind it.
                m_Offset_Stage += StagePrefabTable.GetStageLength(m_Stages[i].index);
                    m_Stages[i].offset = StagePrefabTable.GetStageLength(m_Stages[m_FrontMapIdx].index);
            }

            // Fires once per marked tile, as soon as its x enters the screen width; the flag is
            // cleared first.
            if (m_Stages[i].obj.transform.localPosition.x < BASE_SCREEN_WIDTH && m_Stages[i].isRockFall)
            {
                m_Stages[i].isRockFall = false;

                m_RockTrap.SetTrap(m_Stages[i].obj, 1, 0.0f); // 最初の場所しかトラップ生成しないから配置関数を通らず落盤する。

                Sound.player.Play("sml_rock_rustle_01");
            }
        }
    }

    // ゲームオーバー
    // ゲームオーバーになった時最後に進んでいた距離保存
    public void GameOver()
    {
        // WaitResult has an empty handler, so scrolling and scoring stop; the displays are
        // refreshed with the final values.
        m_State.Set(State.WaitResult);
        m_DispPointComp.SetPoint(SingletonMono<UserData>.I().step_box + UserData.savedata.step_box_total);
        m_DispDistanceComp.SetPoint(SingletonMono<UserData>.I().migration_length);
    }

    void StateWaitResult()
    {
    }

    void StateStop() { }


    //-----------
    // 外部クラス
    public bool isFinishedStageSetup()
    {
        // True only after ListupStageObjects has run.
        return listupStageFinished;
    }

    // ゲームフレームのスタート
    public bool GameStart()
    {
        // Always returns true.
        m_State.Set(State.GameStart);
        return true;
    }

    public void MapSetup()
    {
        // チェインテーブルのリセット
        StagePrefabTable.ChainTable(0);
		// Brings the chain table and background back to group 0, which flag tiles raise during a
		// run.
		m_ScrollBG.ResetBG();
		m_ScrollBG.ChangeGroup(0);

        if (m_Stages.Count != 0)
        {
            m_Stages.Clear();
        }

        // Filled with each chosen index in turn and passed as the exclusion list for the next
        // choice.
        int[] stage_indexs = new int[MAP_SIZE];
        for (int i = 0; i < MAP_SIZE; i++)
        {
            stage_indexs[i] = -1;
        }

        // Restarts the ring. m_MapCreateNum ends at 5 after the loop, which makes the first refill
        // a flag tile.
        m_MapCreateNum = 0;
        m_Offset_Stage = 0;
        m_FrontMapIdx = 0;
        float tmp_Offset_Now = 0;

        // 先頭から次に入るステージ、ゲームスタート時の5つまで
        // 最初の1つはシフトしない
        for (int i = 0; i < MAP_SIZE - 1; i++)
        {
            // Builds MAP_SIZE - 1 (5) tiles; the sixth slot goes to the title tile below.
            ScrollStage add_stage = new ScrollStage();

            // 生成済みステージとかぶらない様に排除する
            int setStageIndex = SelectStageWeightRatioExclusive(0, stage_indexs);
            // The opening tiles always use level 0 data, whatever the difficulty.
            TerritoryData.LevelData now_level = TerritoryData.GetLevelData(0);

            // The first tile has a fixed height index of 2; later ones chain from the tile before.
            if (i == 0)
            {
                // ゲームスタート条項の最初のステージだけ高さ固定して生成する
                int nextHeightIndex = 2;
                int normalBlockPatternIndex = now_level.LotNormalBlock();

                StagePrefabTable.SetStageData(setStageIndex
                                        , nextHeightIndex
                                        , normalBlockPatternIndex
                                        , false);
            }
            else
            {
                // 直前のステージと繋がる様に生成を行う


                // 直前ステージ情報を取得して空き地シリーズかどうかを判定する
                int lastStageIndex = m_Stages[m_FrontMapIdx].index;
                // m_FrontMapIdx is set to i at the end of each pass, so this reads the previous
                // opening tile.
                bool isEmptyStage = StagePrefabTable.IsEmptyStage(lastStageIndex);
                int lastHeightIndex = StagePrefabTable.GetHeightIndex(lastStageIndex);

                int nextHeightIndex		= now_level.LotNextStageHeight(lastHeightIndex, isEmptyStage);
                int	emptyBlockSeriesNo	= now_level.LotEmptyBlock(isEmptyStage);
                int	normalBlockSeriesNo	= now_level.LotNormalBlock();

                if (emptyBlockSeriesNo > 0)
                {
                    nextHeightIndex		= lastHeightIndex;
                    normalBlockSeriesNo	= emptyBlockSeriesNo;
                }

				// ステージの生成
				StagePrefabTable.SetStageData(setStageIndex
											  , nextHeightIndex
											  , normalBlockSeriesNo
											  , emptyBlockSeriesNo>0 );
            }

            add_stage.index = setStageIndex;


            add_stage.obj = m_StageParts[add_stage.index];
            StageBasePoint stageComp = add_stage.obj.GetComponent<StageBasePoint>();

            // Tiles are laid end to end starting at 1334: with lengths 800 and 600 the first two
            // start at 1334 and 2134, and the third at 2734.
            add_stage.offset = tmp_Offset_Now + NEXT_STAGE_LOAD_1ST_OFFSET;
            stageComp.SetupStageBlock(setStageIndex, add_stage.offset, false);
            float add_Distance = StagePrefabTable.GetStageLength(add_stage.index);
            tmp_Offset_Now += add_Distance;

            // 取得したステージデータを生成したことにして、最後から次のステージを生成
            add_stage.obj.SetActive(true);

            int nextGemIndex = now_level.LotGem();
            // Only the opening tiles get this call; refills in StateIdle do not.
            stageComp.SetupNormalBlockList(); // ステージ生成時に通常ステージのリストを作る(オペレータを使用する事を極力避けるためint=>enumを避ける
            stageComp.SetGemBlock(nextGemIndex);
            int damageBlockNum = now_level.LotDamageBlock();
            m_PreviousDamageBlockPattern = stageComp.SetDamageBlock(damageBlockNum, m_PreviousDamageBlockPattern);

            stage_indexs[i] = setStageIndex;
            m_FrontMapIdx = i;
            m_Stages.Add(add_stage);
            // After the loop m_FrontMapIdx is set to 4, the last generated tile, because the title
            // tile takes slot 5.
            ++m_MapCreateNum;
        }
        // スクロール開始前なので、配列が先頭だけ使われていない
        m_FrontMapIdx = MAP_SIZE - 2;

        // ゲームスタート前はカバーする土台を配置する
        m_StartPanel.SetActive(false);
        {
            // The title tile sits at the origin, in front of the opening tiles. The append point
            // is then set to the total opening length plus 1334, where the first refill goes.
            ScrollStage add_stage = new ScrollStage();

            add_stage.index = this.TitleStageIndex;
            add_stage.obj = m_StageParts[add_stage.index];
            add_stage.obj.transform.SetLocalScale(1, 1, 1);
            add_stage.obj.transform.SetLocalPosition(0, 0, 0);
            add_stage.obj.SetActive(true);
            add_stage.offset = NEXT_STAGE_LOAD_1ST_OFFSET;


            m_Stages.Add(add_stage);


            m_Offset_Stage = tmp_Offset_Now + NEXT_STAGE_LOAD_1ST_OFFSET;
        }
    }

    /// <summary>
    /// 除外インデックス指定つきで重み係数から乱数でステージインデックスを返す
    /// </summary>
    int SelectStageWeightRatioExclusive(int current_difficulty, int[] exclusive_indexs)
    {
        // Only the exclusion list is passed on; the choice of index is made by StagePrefabTable.
        return StagePrefabTable.GetNextStageIndex(exclusive_indexs);
    }

    public void GameReset()
    {
        // Puts the time scale back to 1 in case it was changed while the run was over.
        Time.timeScale = 1.0f;

        m_GamePoint = 0;

        // MapSetup activates the opening tiles; the loops below then reset and hide every part,
        // including those tiles.
        MapSetup();

        m_StartPanel.SetActive(true);

        for (int i = 0; i < m_StagePartsComp.Count; i++)
        {
            m_StagePartsComp[i].ResetStage();
        }

        for (int i = 0; i < m_StageParts.Count; i++)
        {
            m_StageParts[i].SetActive(false);
        }



        // Also resets the player, the distance display, both trap managers and the record lines.
        m_Player.GetComponent<PlayerMgr>().ResetPlayer();

        m_DispDistanceComp.SetPoint(0);
        m_RockTrap.ResetTrap();
        m_EnemyTrap.ResetTrap();

        SetRecordLineEnable(false);
    }

    //-------------------------
    /// <summary>
    /// 途中から開始用の各ステージを後退
    /// </summary>
    public void SetupContinueStage()
    {
        // Moves the tiles and the append point left by 150 px per second, about 2.5 px per call at
        // 60 fps. m_GamePoint is not changed, so this movement earns no distance.
        float movePosX = CONTINUE_GAME_OFFSET_SPEED * Time.deltaTime;

        for (int i = 0; i < m_Stages.Count; i++)
        {
            m_Stages[i].obj.transform.AddLocalPositionX(-movePosX);
            m_Stages[i].offset -= movePosX;
        }
        m_Offset_Stage -= movePosX;
    }

    /// <summary>
    /// 安全地帯直前にきたか
    /// </summary>
    /// <returns></returns>
    public bool IsTouchSafeBlock()
    {
        // With no seeker this returns true, so callers go on as if the safe block had been
        // reached.
        if (m_ContinuePointSeek != null)
        {
            return m_ContinuePointSeek.isTouchedSafedBlock();
        }
        else 
        {
            return true;
        }
    }

    public void SetupGameContinue()
    {
        // Each tile is also told to restore itself for the continue, and enemies are cleared.
        m_RockTrap.ResetTrap(); // トラップを残しておくと生きた状態になるので消しておく
        for (int i = 0; i < m_Stages.Count; i++)
        {
            m_Stages[i].obj.GetComponent<StageBasePoint>().ContinueStage();
        }

        m_EnemyTrap.ResetTrap();
    }

	public void GameContinue()
	{
		// Idle resumes scrolling from the current tile positions and score.
		m_State.Set(State.Idle);
	}
}
