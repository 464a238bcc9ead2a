/*
 * Runs the title scene as one MonoBehaviour driven by a table of state handlers. Start finds the
 * scene objects, registers one method per State in m_State and enters Setup; Update then runs the
 * active handler every frame. Setup works through purchase, sign-in and achievement checks while a
 * percentage climbs to 100, then hands over to Playable, which handles the shop slide, the
 * full-screen ad and the present box. Button callbacks, dialog delegates and coroutines change the
 * state or write m_State.Step. PlayIdle, toContinue and toRestart share the continue-kit and
 * ad-continue fields that decide what happens after a miss.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class TitleScene : MonoBehaviour
{
    /// <summary>
    /// Upper bound on the kit cost of one continue: m_ReqUseContinueKit goes 1, 2, 3 and then stays
    /// at 3 however many more continues are paid with kits.
    /// </summary>
    private const int MAX_REQEST_CONTINUE_KIT = 3;
    
    /// <summary>
    /// Chooses the caption and colour in SetProgressText: checking shows a fixed label, and
    /// complete shows the enum name itself.
    /// </summary>
    enum SetupProgress
    {
        checking,
        complete,
    }
    /// <summary>
    /// Caption and percentage colour while setup is below 100 percent; FinishTextColor replaces it
    /// once the value reaches 100 or the text is set to complete.
    /// </summary>
    readonly Color SetupTextColor = new Color((float)(75) / 255, (float)(80) / 255, (float)(84) / 255);
    readonly Color FinishTextColor = new Color((float)(251) / 255, (float)(238) / 255, (float)(237) / 255);

    /// <summary>
    /// Keys of the handler table filled in Start; every member here has a handler registered there,
    /// and m_State.Set is how the code moves between them.
    /// </summary>
    enum State
    {
        Setup,

        PresentBox,
        Playable,

        PlayGame,
        PlayIdle,

        toAchievement,
        toRanking,
        toConfig,

        iapProcessNoAds,
        toRestore,

        toRestart,
        toContinue,

        toShare,
    }
    /// <summary>
    /// Sub-step numbers read through m_State.Step, which is an int, so each member is cast. Values
    /// are per state: Setup steps run from 0 to 12, while Playable_Idle, StageSelect_WaitExit,
    /// Achievement_Idle and Config_WaitExit all equal 0 as the first step of their own state, and
    /// Config_Nop becomes 1. Several handlers use bare numbers such as 2, 5, 10 and 16 instead of
    /// members.
    /// </summary>
    enum Step
    {
        Setup_Init,
        Setup_Purchase,
        Setup_MetroAds,
        Setup_OtherAds,
        Setup_Login,
        Setup_RestoreAchieve,
        Setup_WaitStageLoading,
        Setup_WaitProgress,
        Setup_Complete,
        Setup_PlayAnim,
        Setup_HomeDisplay,
        Setup_CheckNewApp,
        Setup_DisplayNewApp,

        Playable_Idle = 0,

        StageSelect_WaitExit = 0,
        Achievement_Idle = 0,
        Config_WaitExit = 0,
        Config_Nop,
    }
    /// <summary>
    /// Shared state machine; Update calls m_State.Update each frame, which runs the handler of the
    /// current State, and handlers read Step, StepTime and Is1stUpdate from it.
    /// </summary>
    TState<State> m_State = new TState<State>();

    //メトロアドのタイトル画面での表示フラグ
    //ゲーム開始時や、GAMEOVER画面に移る時にtrueにしておく
    bool m_MetroAdsEnableOnTitle = false;


    /// <summary>
    /// Keeps the visible world width fixed at m_ScrollDistanceX (1334) units whatever the screen
    /// aspect, and recomputes only when the size differs from the last one seen. Half-width is
    /// orthographicSize times aspect, which the formula makes 375 × (1334/750) = 667. For 1334×750
    /// the size is exactly 375. For 1024×768 the aspect is 1.333 and wrldxScale is about 1.334, so
    /// the size is about 500: a 4:3 screen shows more height rather than less width.
    /// </summary>
    private void UpdateCameraSetting()
    {
        if (m_PrevScreenHeight != Screen.height || m_PrevScreenWidth != Screen.width)
        {
            //orthographicSizeは倍数で処理されるので
            //適当な世界サイズを作っておく
            float worldTW = 750.0f;     //ワールドの横ピクセル数
            // Ratio of the shop scroll distance to the reference width, 1334/750 ≈ 1.779; it
            // equals the screen aspect at which wrldxScale becomes exactly 1.
            float scn2wld = m_ScrollDistanceX / worldTW;
            float scrH = Screen.height;
            float scrW = Screen.width;
            float scn2scnHeight = scrW / scrH;

            float wrldxScale = scn2wld / scn2scnHeight;

            float worldTH = 375.0f;     //ワールドの縦ピクセル数

            Camera.main.orthographicSize = worldTH * wrldxScale;

            // mRuleComp is assigned only in the first Setup step, so the call from Start skips
            // this; later resizes let the rule component rescale its record line to the new camera
            // size.
            if (mRuleComp != null)
            {
                mRuleComp.UpdateWorldToRecordLineScale();
            }

            // Stored after the update so that later frames with an unchanged size leave the camera
            // alone. Both fields start at 0, which forces a computation on the first call.
            m_PrevScreenHeight = scrH;
            m_PrevScreenWidth = scrW;
        }
    }

    /// <summary>
    /// Builds the scene before any state runs. The lookups by path must succeed, because later code
    /// uses their results without checks. m_PlayerMgr has to be found before ReloadPlayerAvater,
    /// which parents the new graphic under it. Every handler must be added before
    /// m_State.Set(Setup) starts the machine.
    /// </summary>
    void Start()
    {
        UpdateCameraSetting();

        GameObject canvas_object = GameObject.Find("/TitleScene/Canvas");       //利用必須シーン構成時は必ずCanvasという名称で作っておく
        m_ProgressText = GameObject.Find("/TitleScene/Canvas/UI/Progress/Text").GetComponent<Text>();
        m_ProgressValue = GameObject.Find("/TitleScene/Canvas/UI/Progress/Value").GetComponent<Text>();
        m_ProgressIndicator = GameObject.Find("/TitleScene/Canvas/UI/Progress/Indicator").GetComponent<Image>();
        m_OffsetTargetRoot = GameObject.Find("/TitleScene/Canvas/UI/OffsetTargetRoot");
        m_PlayButton = GameObject.Find("/TitleScene/Canvas/UI/btnPlay");
        m_ShopButton = GameObject.Find("/TitleScene/Canvas/UI/btnShop");
        m_ScrollBG = GameObject.Find("ScrollBG").GetComponent<ScrollBG2>();

        //ヘルプを閉じた状態にする
        m_HelpPage.SetActive(false);

        //プレゼントボックスComponentを取得しておく
        m_PresentBox = GameObject.Find("PresentBox").GetComponent<PresentBox>();
        m_PresentBox.gameObject.SetActive(false);


        //広告読み込み開始
        m_MetroAdsObject = GameObject.Instantiate(m_MetroAdsPrefab) as GameObject;
        // The ad object is created once, parented under the canvas at its origin and kept
        // inactive. Later steps only call Show on its MetroAds component and poll isHidden.
        m_MetroAdsObject.transform.SetParent(canvas_object.transform);
        m_MetroAdsObject.transform.SetLocalPosition(0.0f, 0.0f, 0.0f);
        m_MetroAdsObject.SetActive(false);


        m_AndroidMainMenuRoot.SetActive(false);
        m_IOSMainMenuRoot.SetActive(false);

        m_PlayButton.SetActive(false);
        m_ShopButton.SetActive(false);


        // The popup component is cached so that PlayIdle can read isHidden, answer and type from
        // it after the dialog closes; the object itself starts inactive.
        m_ContinueDialog = m_ContinueDialogObj.GetComponent<ContinuePopup>();
        if (m_ContinueDialog == null)
        {
            Debug.Log("Not found m_ContinueDialog");
        }
        m_ContinueDialogObj.SetActive(false);


        GameObject player_object = GameObject.Find("Player");
        if (player_object != null)
        {
            m_PlayerMgr = player_object.GetComponent<PlayerMgr>();
        }

        // The ad frame is found by path; SetAdsFrame toggles it and shifts m_OffsetTargetRoot
        // along with it.
        m_AdsInnerFrame = GameObject.Find("TitleScene/Canvas/AdsInnerFrame");
        if (m_AdsInnerFrame == null)
        {
            Debug.Log("not found 「m_AdsInnerFrame」");
        }
        m_ProgressIndicator.enabled = false;
        ReloadPlayerAvater();

        m_GameOverMask_Filter.SetActive(false);
        m_ContinueMask_Filter.SetActive(false);

        m_UI = GameObject.Find("/TitleScene/Canvas/UI");
        m_2DCamera = GameObject.Find("2DCamera");

        m_ShopUI = GameObject.Find("/TitleScene/Canvas/ShopUI");        //シーン構成依存！修正の可能性あり
        m_ShopUI.SetActive(false);

        //状態作成
        m_State.Add(TitleScene.State.Setup, StateSetup);
        m_State.Add(TitleScene.State.Playable, StatePlayable);
        m_State.Add(TitleScene.State.PresentBox, StatePresentBox);
        m_State.Add(TitleScene.State.PlayGame, StatePlayGame);
        m_State.Add(TitleScene.State.PlayIdle, StatePlayIdle);
        m_State.Add(TitleScene.State.toAchievement, StateToAchievement);
        m_State.Add(TitleScene.State.toRanking, StateToRanking);
        m_State.Add(TitleScene.State.toConfig, StateToConfig);
        m_State.Add(TitleScene.State.iapProcessNoAds, StateIAPProcess);
        m_State.Add(TitleScene.State.toRestore, StateToRestore);
        m_State.Add(TitleScene.State.toRestart, StateToRestart);
        m_State.Add(TitleScene.State.toContinue, StateToContinue);
        m_State.Add(TitleScene.State.toShare, StateToShare);

        m_NewRecord.SetActive(false);

        // The sound toggle is taken from the Android menu root and set from the current mute
        // state, so OnSoundToggle reads the same isOn value the user sees.
        m_SoundToggle = m_AndroidMainMenuRoot.transform.Find("btnSoundConfig").gameObject;
        if (m_SoundToggle == null)
        {
            Debug.Log("m_SoundToggle");
        }
        if (m_SoundToggle.GetComponent<Toggle>() == null)
        {
            Debug.Log("m_SoundToggle.GetComponent<UnityEngine.UI.Toggle>()");
        }
        if (Sound.player == null)
        {
            Debug.Log("Sound.player");
        }
        m_SoundToggle.GetComponent<Toggle>().isOn = Sound.player.isMute;

        //デフォルトは「一時停止ボタンOFF」
        m_PauseToggle.SetActive(false);

        //プログレス表示
        m_ProgressRoot.SetActive(true);

        //状態スタート
        m_State.Set(TitleScene.State.Setup);

        //タイトルに入ったのでブート終了フラグ
        SingletonMono<UserData>.I().isBooted = true;
        //バナー広告の初期化
        SingletonMono<BannerAdsMgr>.I().SetCheckNoAdsFunction(SingletonMono<UserData>.I().CheckNoAds);

        // Users who already own no-ads start with the ad frame hidden and the menu bar lowered by
        // 50.
        if (SingletonMono<UserData>.I().CheckNoAds())
        {
            SetAdsFrame(false);
        }

        // Continue bookkeeping for the first run: the kit cost starts at 1 and ad continue is off
        // until the last Setup step re-evaluates it from the kit count.
        m_AbleAdsContinue = false;
        m_ReqUseContinueKit = 1;
        m_ContinueCnt = 0;
    }

    /// <summary>
    /// Each frame refreshes the present-box countdown, runs the current state handler with the
    /// frame time, toggles a debug pause on Space and re-checks the screen size.
    /// </summary>
    void Update()
    {
        UpdatePresentTimer();
        m_State.Update(Time.deltaTime);

        if (Input.GetKeyDown(KeyCode.Space))
        {
            // Space flips timeScale between 0 and 1. Since the shop slide steps in Playable add
            // Time.deltaTime, a zero timeScale also freezes that slide.
            m_SpaceKeyPause = !m_SpaceKeyPause;

            if (m_SpaceKeyPause == true)
            {
                Time.timeScale = 0.0f;
            }
            else
            {
                Time.timeScale = 1.0f;
            }
            
        }


        UpdateCameraSetting();
    }

    /// <summary>
    /// Shows or hides the inner ad frame and moves the offset root: y is 0 while the frame is
    /// visible and −50 when it is hidden. Only y changes; the x of the anchored position is kept.
    /// </summary>
    void SetAdsFrame(bool onoff)
    {
        m_AdsInnerFrame.SetActive(onoff);

        Vector2 pos = m_OffsetTargetRoot.GetComponent<RectTransform>().anchoredPosition;
        if (onoff == true)
        {
            pos.y = 0.0f;
            m_OffsetTargetRoot.GetComponent<RectTransform>().anchoredPosition = pos;
        }
        else
        {
            pos.y = -50.0f;
            m_OffsetTargetRoot.GetComponent<RectTransform>().anchoredPosition = pos;
        }
    }

    /// <summary>
    /// Removes every child named Player_graphic from the Player object. Unity defers Destroy to the
    /// end of the frame, so the index loop still sees all children. A graphic added by
    /// ReloadPlayerAvater in the same frame exists alongside the old one until then.
    /// </summary>
    void DestroyPlayerAvater()
    {
        GameObject player_object = GameObject.Find("Player");
        if (player_object != null)
        {
            for (int i = 0; i < player_object.transform.childCount; i++)
            {
                GameObject obj = player_object.transform.GetChild(i).gameObject;
                if (obj.name == "Player_graphic")
                {
                    GameObject.Destroy(obj);
                    obj = null;
                }
            }
        }
    }

    /// <summary>
    /// Loads the avatar prefab chosen by the saved avatar id and attaches it under the player
    /// manager. image_id is padded to two digits, so id 3 loads PlayerShop/avater/Player_ROBO_03.
    /// The object is renamed Player_graphic because DestroyPlayerAvater finds it by that name; the
    /// restart, shop-exit and continue paths pair the two calls.
    /// </summary>
    void ReloadPlayerAvater()
    {
        AvatarInfo.ItemData info = AvatarInfo.Get(SingletonMono<UserData>.I().avatarId);

        GameObject prefab = Resources.Load<GameObject>("PlayerShop/avater/"
            + "Player_ROBO_" + string.Format("{0:00}", info.image_id));      //シーン構成依存 ..PlayerShop..

        // The manager is set up from the avatar info before the new graphic is parented to it.
        m_PlayerMgr.SetupAvatarInfo();

        //GraphicObjectの差し替え
        GameObject new_obj = GameObject.Instantiate(prefab) as GameObject;
        new_obj.transform.SetParent(m_PlayerMgr.transform);
        // The horizontal offset of each avatar comes from info.graphicOffsetX; y and z stay 0.
        new_obj.transform.SetLocalPosition(info.graphicOffsetX, 0.0f, 0.0f);
        new_obj.name = "Player_graphic";
    }

    /// <summary>
    /// Clamps the value to 0..100 and writes it as, for example, 42%. The colour switches to
    /// FinishTextColor only at 100, so −5 shows 0% in the setup colour and 120 shows 100% in the
    /// finish colour.
    /// </summary>
    void SetProgressValue(int percent)
    {
        if (percent < 0)
        {
            percent = 0;
        }

        if (percent >= 100)
        {
            percent = 100;
            m_ProgressValue.color = FinishTextColor;
        }
        else
        {
            m_ProgressValue.color = SetupTextColor;
        }

        m_ProgressValue.text = percent.ToString() + "%";
    }

    /// <summary>
    /// The caption is a fixed label while checking and the enum name otherwise, so complete shows
    /// the word complete in the finish colour.
    /// </summary>
    void SetProgressText(SetupProgress progress)
    {
        if (progress == SetupProgress.checking)
        {
            m_ProgressText.text = "Stage Setup";
        }
        else
        {
            m_ProgressText.text = progress.ToString();
        }

        if (progress == SetupProgress.complete)
        {
            m_ProgressText.color = FinishTextColor;
        }
        else
        {
            m_ProgressText.color = SetupTextColor;
        }
    }

    //----
    public void StartExitAnimation()        //シーン切り替え前の遷移アニメ
    {
    }
    public void StartEnterAnimation()       //シーン入った時の遷移アニメ
    {
    }

    /// <summary>
    /// Starts an asynchronous load through SceneLoader, additive when asked. StateToConfig uses the
    /// additive form, so the title stays loaded beneath Config.
    /// </summary>
    void LoadNextScene(string scene_name, bool additive = false)
    {
        if (additive == true)
        {
            SceneLoader.LoadAdditiveAsync(scene_name);
        }
        else
        {
            SceneLoader.LoadAsync(scene_name);
        }
    }

    bool IsEndMenuAnimation()
    {
        return (true);
    }
    /// <summary>
    /// Ready as soon as SceneLoader reports the pending load as finished.
    /// </summary>
    bool IsReadyNextScene()
    {
        if (SceneLoader.isLoaded == false)
        {
            return (false);
        }
        return (true);
    }
    //------------------

    internal GameObject GetUserGemRoot(GameObject main_menu_root)
    {
        return (main_menu_root.transform.Find("UserGemRoot").gameObject);
    }
    /// <summary>
    /// Writes the gem count into the first NumImgCtrl found under the menu's UserGemRoot; the uint
    /// is cast to int and imm is passed on to Set unchanged.
    /// </summary>
    internal void SetUserGemNumUI(GameObject main_menu_root, uint num, bool imm = false)
    {
        GameObject base_obj = GetUserGemRoot(main_menu_root);

        NumImgCtrl num_image = base_obj.GetComponentInChildren<NumImgCtrl>();
        num_image.Set((int)num, imm);
    }

    //プレゼントボックスのタイマー表示更新
    public void UpdatePresentTimer()
    {
        // The text is updated only while the timer object is active; StatePresentBox deactivates
        // it on entry and StatePlayable reactivates it.
        if (m_PresentBoxTimer.activeSelf == true)
        {
            string timer_text = SingletonMono<UserData>.I().GetPresentBoxTimerString();
            GameObject timer_obj = m_PresentBoxTimer.transform.Find("Timer").gameObject;
            timer_obj.GetComponent<Text>().text = timer_text;
        }
    }

    //--------------
    enum RETRY_KIND
    {
        NONE,
        ADS,
        MAX,
    }

    /// <summary>
    /// Boot sequence, run once per frame. Each step sets m_ProgressLimit, and the block after the
    /// switch raises m_Progress by 1 per frame toward that limit. The bar therefore advances one
    /// percent per frame and never outruns the step reached. The waits for purchase readiness,
    /// sign-in and achievement loading each give up after 3 seconds of StepTime. Once m_Progress
    /// reaches 100 a sound plays, and after the ad check the default branch hands over to
    /// PresentBox or Playable.
    /// </summary>
    private void StateSetup()
    {
        if (m_State.Is1stUpdate() == true)
        {
            SetProgressText(SetupProgress.checking);
        }

        switch (m_State.Step)
        {
        // First step: enable and cache the rule component, scale its record line, set up the
        // stage, stop any activity indicator and request sign-in.
        case (int)Step.Setup_Init:
            m_GameRuleRoot.SetActive(true);
            mRuleComp = m_GameRuleRoot.GetComponent<RunRULE>();
            mRuleComp.UpdateWorldToRecordLineScale();
            mRuleComp.StageSetup();

            //アクティビティインジケータ強制停止
            Handheld.StopActivityIndicator();
            //最初だけは強制的にサインインを行う
            SingletonMono<ElnebexGameCenter>.I().SignIn();
            m_State.Step = (int)Step.Setup_Purchase;
            m_ProgressLimit = 20;
            break;


        case (int)Step.Setup_Purchase:
            //購入処理の初期化が終わるのを待つ
            //常識的にありえない3秒でタイムアウト
            if (SingletonMono<PurchaseMgr>.I().isReady == true || m_State.StepTime > 3.0f)
            {
                m_State.Step = (int)Step.Setup_MetroAds;
                m_ProgressLimit = 30;
            }
            break;

        case (int)Step.Setup_MetroAds:
            //広告の読み込みももうタイトルじゃ待たない
            m_State.Step = (int)Step.Setup_OtherAds;
            m_ProgressLimit = 40;
            break;

        case (int)Step.Setup_OtherAds:
            m_State.Step = (int)Step.Setup_Login;
            m_ProgressLimit = 60;
            break;

        // After readiness or the 3-second timeout, a signed-in user loads achievements first with
        // a limit of 80. Otherwise the limit jumps to 100 and the achievement restore is skipped.
        case (int)Step.Setup_Login:
            if (SingletonMono<ElnebexGameCenter>.I().isReady == true || m_State.StepTime > 3.0f)
            {
                if (SingletonMono<ElnebexGameCenter>.I().isSignin == true)
                {
                    SingletonMono<ElnebexGameCenter>.I().LoadAchievement();
                    m_State.Step = (int)Step.Setup_RestoreAchieve;
                    m_ProgressLimit = 80;
                }
                else
                {
                    m_State.Step = (int)Step.Setup_WaitStageLoading;
                    m_ProgressLimit = 100;
                }

            }
            break;

        case (int)Step.Setup_RestoreAchieve:
            //サインインしない限り来ない場所なのでその信頼を使う
            if (SingletonMono<ElnebexGameCenter>.I().isLoadedAchievement == true || m_State.StepTime > 3.0f)
            {
                // Restore also runs when the 3-second timeout passed before the achievements
                // finished loading.
                SingletonMono<AchievementCtrl>.I().Restore();
                m_State.Step = (int)Step.Setup_WaitStageLoading;
                m_ProgressLimit = 100;
            }
            break;


        case (int)Step.Setup_WaitStageLoading:
            m_State.Step = (int)Step.Setup_WaitProgress;
            break;

        // Holds here until the per-frame counter catches up; with a limit of 100 that takes at
        // least 100 frames from the start of setup.
        case (int)Step.Setup_WaitProgress:
            if (m_Progress >= 100)
            {

                Sound.player.Play("soundeffectlab_decision9", 1.0f, 1.0f, false);
                SetProgressText(SetupProgress.complete);
                m_State.Step = (int)Step.Setup_PlayAnim;
            }
            break;

        case (int)Step.Setup_PlayAnim:
            //アニメーションプレイ

            if (m_State.StepTime >= 1.5f)
            {
                // After 1.5 seconds in this step the progress UI is hidden and setup moves on.
                m_ProgressRoot.SetActive(false);
                m_State.Step = (int)Step.Setup_Complete;
            }
            break;


        case (int)Step.Setup_Complete:
            m_State.Step = (int)Step.Setup_HomeDisplay;
            break;

        case (int)Step.Setup_HomeDisplay:
            m_State.Step = (int)Step.Setup_CheckNewApp;
            break;

        //Main menu
        case (int)Step.Setup_CheckNewApp:
            {
                m_State.Step = (int)Step.Setup_DisplayNewApp;

                // The ad is shown only to users who have played before; DisplayNewApp then waits
                // for its isHidden flag before the menu opens.
                if (UserData.savedata.play_count > 0)
                {
                    m_MetroAdsObject.GetComponent<MetroAds>().Show();
                }
            }
            break;

        case (int)Step.Setup_DisplayNewApp:
            if (m_MetroAdsObject.GetComponent<MetroAds>().isHidden == true)
            {
                // −1 matches no case, so the next frame runs the default branch, which finishes
                // setup.
                m_State.Step = -1;
            }
            break;
        //-------------------------------

        default:
            //バナー広告表示再開
            SingletonMono<BannerAdsMgr>.I().Show(BannerAdsMgr.Type.BannerBottom);

            // Last setup frame: the banner is already back, the player is reset for the title, and
            // the caption is set to complete again.
            m_PlayerMgr.OnTitleStart();

            SetProgressText(SetupProgress.complete);

            //------
            //Main menu
            //------
            //広告の再生条件初期化

            if (UserData.savedata.continue_kit <= 0)
            {
                // With zero kits an ad may pay for the first continue; with kits, kits are used
                // first and the ad continue stays off. In both cases the next continue costs 1
                // kit.
                m_AbleAdsContinue = true;
                m_ReqUseContinueKit = 1;
                m_ContinueCnt = 0;
            }
            else
            {
                m_ReqUseContinueKit = 1;
                m_ContinueCnt = 0;
                m_AbleAdsContinue = false;
            }

            // A present box that is already available takes precedence over the plain menu.
            if (SingletonMono<UserData>.I().isAvailablePresentBox)
            {
                m_PresentBox.Available();
                m_State.Set(State.PresentBox);
            }
            else
            {
                m_State.Set(State.Playable);
            }
            break;
        }

        //プログレス更新
        int vprev = m_Progress;
        // m_Progress moves by at most 1 per frame and only while it is below the current limit.
        // The indicator is turned off at 100, and the text is rewritten only when the value
        // actually changed.
        if (m_Progress < m_ProgressLimit)
        {
            m_Progress += 1;

            if (m_Progress >= 100)
            {
                m_ProgressIndicator.enabled = false;
            }
        }

        if (vprev != m_Progress)
        {
            SetProgressValue(m_Progress);
        }
    }

    /// <summary>
    /// Hides the countdown on entry, then polls the present box and returns to Playable once its
    /// component is no longer active and enabled.
    /// </summary>
    void StatePresentBox()
    {
        //プレゼントは1回のみ開けて良い
        //プレゼントに入ったらすぐにタイマーは隠す
        if (m_State.Is1stUpdate() == true)
        {
            m_PresentBoxTimer.SetActive(false);
        }

        //プレゼントが終了したらPlayable状態へ
        if (m_PresentBox.isActiveAndEnabled == false)
        {
            m_State.Set(State.Playable);
        }
    }

    /// <summary>
    /// Shows or hides the menu root, the play and shop buttons and the offset root together.
    /// </summary>
    public void SetDisplayTitleUI(bool enable)
    {
        if (m_AndroidMainMenuRoot != null)
        {
            m_AndroidMainMenuRoot.SetActive(enable);
        }
        m_PlayButton.SetActive(enable);
        m_ShopButton.SetActive(enable);
        m_OffsetTargetRoot.SetActive(enable);
    }

    /// <summary>
    /// Main menu. The first frame refreshes timers, shows the UI and decides on the full-screen ad
    /// and the banner before setting up the map. After that, Step selects a sub-mode: 10 waits for
    /// the ad to close, 2 to 4 slide into the shop, and 5 and 6 slide back out. Any other value, 0
    /// in practice, checks for a newly available present box.
    /// </summary>
    void StatePlayable()
    {
        //タイトルに来たら回復時刻を更新する
        if (m_State.Is1stUpdate() == true)
        {
            SingletonMono<UserData>.I().UpdateTimerData();
            SetDisplayTitleUI(true);
            m_PresentBoxTimer.SetActive(true);

            UISupport.SetCanvasRaycasterEnable(true);

            // StateToRestart sets this flag, so this ad decision is made only when returning from
            // a finished run. If the ad object is not hidden, it is shown again only when offline
            // and the play count is a multiple of 3 (0, 3, 6 …). If it is hidden, showing it needs
            // all of these: no-ads not owned, the interstitial closed, at least 5 plays in total,
            // more than one play today, and the previous distance equal to today's.
            if(m_MetroAdsEnableOnTitle == true)
            {
                if(m_MetroAdsObject.GetComponent<MetroAds>().isHidden == false)
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable && (UserData.savedata.play_count % 3) == 0)
                    {
                        m_MetroAdsObject.GetComponent<MetroAds>().Show();
                    }
                }
                else 
                {
                    if (SingletonMono<UserData>.I().CheckNoAds() == false 
                        && SingletonMono<InterstitialAdsMgr>.I().IsClosedIntersticial() == true 
                        && UserData.savedata.play_count >= 5
                        && UserData.savedata.daily_play_count > 1
                        && UserData.savedata.migration_length_prev == UserData.savedata.migration_length_daily)
                    {
                        m_MetroAdsObject.GetComponent<MetroAds>().Show();
                    }

                }
            }

            // A visible ad hides the banner, clears the flag so the ad appears at most once per
            // return, and parks the state in step 10 until the ad closes.
            if (m_MetroAdsObject.GetComponent<MetroAds>().isHidden == true)
            {
                SingletonMono<BannerAdsMgr>.I().Show(BannerAdsMgr.Type.BannerBottom);
            }
            else
            {
                SingletonMono<BannerAdsMgr>.I().Hide(BannerAdsMgr.Type.BannerBottom);
                //一回表示したらもう表示は行わない
                m_MetroAdsEnableOnTitle = false;
                //広告が閉じるのを待つ
                m_State.Step = 10;
            }

            mRuleComp.MapSetup();
        }

        switch (m_State.Step)
        {
        // Once the ad closes the banner comes back and the menu drops to its idle step.
        case 10:
            if (m_MetroAdsObject.GetComponent<MetroAds>().isHidden == true)
            {
                SingletonMono<BannerAdsMgr>.I().Show(BannerAdsMgr.Type.BannerBottom);
                m_State.Step = (int)Step.Playable_Idle;
            }
            break;

        // Set by OnShop. The slide starts only after SceneLoader reports loaded; then the shop
        // objects are enabled and the curve parameter is reset.
        case 2:
            if (SceneLoader.isLoaded == true)
            {
                m_State.Step = 3;

                m_CameraScrollCurveParam = 0.0f;
                m_PlayerMgr.OnShopEnter();
                m_ShopRoot.SetActive(true);
                m_ShopUI.SetActive(true);
            }
            break;
        // Slide into the shop over one second: the parameter grows by π/2 per second, is clamped
        // at π/2, and the camera x is −1334 × sin(p). At p = π/4 the camera is at about −943 and
        // the main UI moves +943 so it appears fixed. The shop UI then sits at −1334 + 943 = −391,
        // and it reaches 0 when the slide ends.
        case 3:
            {
                Vector3 dist = new Vector3(-m_ScrollDistanceX, 0, 0);
                bool done = false;

                m_CameraScrollCurveParam += Time.deltaTime * Mathf.PI * 0.5f;
                if (m_CameraScrollCurveParam >= Mathf.PI * 0.5f)
                {
                    m_CameraScrollCurveParam = Mathf.PI * 0.5f;
                    done = true;

                }
                float cameraOffset = Mathf.Sin(m_CameraScrollCurveParam) * dist.x;
                m_2DCamera.transform.SetLocalPositionX(cameraOffset);

                RectTransform uirect = m_UI.transform as RectTransform;
                uirect.anchoredPosition = new Vector2(-cameraOffset, 0);
                m_ShopUI.GetComponent<RectTransform>().anchoredPosition =
                    new Vector2(-m_ScrollDistanceX - cameraOffset, 0.0f);

                // At the end the camera snaps to exactly −1334, input is re-enabled, and step 4
                // becomes the idle shop that isShopActive reports.
                if (done == true)
                {
                    m_2DCamera.transform.localPosition = dist;
                    UISupport.SetCanvasRaycasterEnable(true);
                    m_CameraScrollCurveParam = 0.0f;
                    m_State.Step = 4;
                }
            }
            break;
        case 4:
            break;


        // Leaving the shop, set by OffShop: saved data is reloaded and the avatar rebuilt, since
        // the shop may have changed avatarId; input stays blocked for the return slide.
        case 5:
            SingletonMono<UserData>.I().Load();

            DestroyPlayerAvater();
            ReloadPlayerAvater();

            m_PlayerMgr.OnShopExit();
            UISupport.SetCanvasRaycasterEnable(false);
            m_State.Step = 6;
            break;

        // Reverse slide over one second: camera x = 1334 × sin(p) − 1334 moves from −1334 to 0,
        // and both UIs are offset the same way as on entry. When done, the shop is disabled, the
        // camera is set to 0 and a garbage collection runs before the menu returns to idle.
        case 6:
            {
                Vector3 dist = new Vector3(0, 0, 0);
                bool done = false;

                m_CameraScrollCurveParam += Time.deltaTime * Mathf.PI * 0.5f;
                if (m_CameraScrollCurveParam >= Mathf.PI * 0.5f)
                {
                    m_CameraScrollCurveParam = Mathf.PI * 0.5f;
                    done = true;
                }
                float cameraOffset = Mathf.Sin(m_CameraScrollCurveParam) * m_ScrollDistanceX - m_ScrollDistanceX;
                m_2DCamera.transform.SetLocalPositionX(cameraOffset);
                RectTransform uirect = m_UI.transform as RectTransform;
                uirect.anchoredPosition = new Vector2(-cameraOffset, 0);
                m_ShopUI.GetComponent<RectTransform>().anchoredPosition =
                    new Vector2(-m_ScrollDistanceX - cameraOffset, 0.0f);

                if (done == true)
                {
                    m_ShopRoot.SetActive(false);
                    m_ShopUI.SetActive(false);
                    m_2DCamera.transform.localPosition = dist;
                    UISupport.SetCanvasRaycasterEnable(true);
                    m_CameraScrollCurveParam = 0.0f;

                    System.GC.Collect();
                    m_State.Step = (int)Step.Playable_Idle;
                }
            }
            break;
        //----
        default:
            // Idle menu: if a present box becomes available here, the menus and buttons are hidden
            // and PresentBox takes over.
            if (SingletonMono<UserData>.I().isAvailablePresentBox)
            {
                m_IOSMainMenuRoot.SetActive(false);
                m_AndroidMainMenuRoot.SetActive(false);
                m_PlayButton.SetActive(false);
                m_ShopButton.SetActive(false);

                m_PresentBox.Available();
                m_State.Set(State.PresentBox);
            }
            else
            {
                //通常タイトルで何もしない
            }
            break;

        }
    }

    /// <summary>
    /// True only in Playable at step 4, the idle step reached after the shop slide-in.
    /// </summary>
    public bool isShopActive
    {
        get
        {
            return (m_State.Is(State.Playable, 4));
        }
    }

    /// <summary>
    /// Step 0 waits until the rule component finishes stage setup, then starts the player and the
    /// game and moves to PlayIdle. Step 1 only advances to 2, and other steps do nothing.
    /// </summary>
    void StatePlayGame()
    {
        switch (m_State.Step)
        {
        case 1:
            m_State.Step = 2;
            break;
        case 0:
            //ゲームを開始したらStateをPlayIdleにする
            if(mRuleComp.isFinishedStageSetup())
            {
                m_State.Step = 3;
                m_State.Set(State.PlayIdle);

                m_PlayerMgr.OnRunningStart();

                mRuleComp.GameStart();
            }
            break;

        default:
            break;

        }
    }


    /// <summary>
    /// Running game. Step 0 watches for a new record and for a miss; on a miss it picks ad
    /// continue, kit use, a kit purchase offer or the result screen. Coroutines and callbacks then
    /// write the step. Step 2 reads the popup answer, 4 and 5 load results after 0.25 s or 1.25 s,
    /// 10 hands over to toContinue, and 16 re-checks kits after a purchase attempt. Steps 1, 3, 6
    /// and 15 only wait.
    /// </summary>
    void StatePlayIdle()
    {
        switch (m_State.Step)
        {
        case 0:
            //最高記録解除演出
            if (m_NewRecord.activeSelf == false && SingletonMono<UserData>.I().migration_length > UserData.savedata.migration_length)
            {
                // Shown once the current distance passes the saved best; it stays up until the
                // result loads or the run restarts.
                m_NewRecord.SetActive(true);
            }


            //ゲームオーバーチェック
            if (SingletonMono<UserData>.I().miss == true)
            {
                //リザルトが開くまでの間はポーズ出来ない
                //pauseメニューの状態もリセット
                m_PauseToggle.GetComponent<PauseToggle>().SetPause(false, false);
                m_PauseToggle.SetActive(false);

                //net環境状況
                bool online = Application.internetReachability != NetworkReachability.NotReachable;

                float migration_length_max = (float)UserData.savedata.migration_length;
                float migration_length_now = (float)SingletonMono<UserData>.I().migration_length;

                // A run qualifies for a continue offer at 65 % of the saved best or at 4000 units.
                // Best 3000 and now 2000 gives 0.667, which qualifies; best 3000 and now 1500
                // gives 0.5, which does not unless the run passed 4000. With no saved best the
                // ratio is 0, so only the 4000 rule applies.
                float ratio = migration_length_max > 0 ? (migration_length_now / migration_length_max) : 0.0f;
                float th_ratio = 0.65f;

                bool get_continue_kit = false;
                bool able_continue = false;

                if (ratio >= th_ratio || migration_length_now >= 4000.0f)
                {
                    get_continue_kit = true;
                    able_continue = true;
                }

                mRuleComp.GameOver();

                // Offline goes straight to the longer-delay result path; no continue is offered.
                if (online == false)
                {
                    m_State.Step = 5;
                }
                else
                {
                    // Ad continue needs zero kits, the ad flag still on and a qualifying run. If
                    // the ad service is usable, the popup opens as Ads; if not, the ad flag is
                    // dropped and a kit purchase at the current cost is offered.
                    if (UserData.savedata.continue_kit <= 0 && m_AbleAdsContinue == true && able_continue == true)
                    {
                        //広告再生権利
                        bool able = UpdateVideoAdsInfo();
                        if (able == true)
                        {
                            m_State.Step = 1;

                            StartCoroutine(LoadStageCoroutine(ContinuePopup.Type.Ads, 0, 1.0f));
                        }
                        else if (get_continue_kit == true)
                        {
                            m_State.Step = 1;

                            //広告再生出来ないので、広告フラグはfalseにしておく
                            m_AbleAdsContinue = false;
                            StartCoroutine(LoadStageCoroutine(ContinuePopup.Type.BuyKit, m_ReqUseContinueKit, 1.0f));
                        }
                        else
                        {
                            //---ゲームオーバー
                            m_State.Step = 5;
                        }
                    }
                    else
                    {
                        // Otherwise kits are used whenever enough are owned for the current cost,
                        // even on a run that does not qualify. A qualifying run that is short of
                        // kits gets a purchase offer, and anything else ends the game.
                        if(m_ReqUseContinueKit <= UserData.savedata.continue_kit)
                        {
                            m_State.Step = 1;
                            StartCoroutine(LoadStageCoroutine(ContinuePopup.Type.UseKit, m_ReqUseContinueKit, 1.0f));
                        }
                        else if(get_continue_kit == true)
                        {
                            m_State.Step = 1;
                            StartCoroutine(LoadStageCoroutine(ContinuePopup.Type.BuyKit, m_ReqUseContinueKit, 1.0f));
                        }
                        else
                        {
                            //---ゲームオーバー
                            m_State.Step = 5;
                        }
                    }
                }
            }
            break;


        case 1:
            break;

        case 2:
            if (m_ContinueDialog.isHidden == true)
            {
                ContinuePopup.Answer answer = m_ContinueDialog.answer;
                if(answer == ContinuePopup.Answer.Yes)
                {
                    // An ad continue blocks input and plays the video; OnVideoAdsEnd later sets
                    // step 10 on success or 4 on failure.
                    if(m_ContinueDialog.type == ContinuePopup.Type.Ads)
                    {
                        UISupport.SetCanvasRaycasterEnable(false);
                        //広告開始
                        m_VideoAds.Play(0);
                    }
                    else if (m_ContinueDialog.type == ContinuePopup.Type.UseKit)
                    {
                        // Kit use reloads save data before subtracting, then saves. The cost then
                        // rises by 1 up to 3: with 5 kits the first continue costs 1 (4 left), the
                        // second costs 2 (2 left), and the third would need 3, which is not
                        // enough.
                        SingletonMono<UserData>.I().Load();

                        UserData.savedata.continue_kit = (UserData.savedata.continue_kit - m_ReqUseContinueKit);
                        SingletonMono<UserData>.I().Save();

                        m_ReqUseContinueKit += 1;
                        if(m_ReqUseContinueKit > MAX_REQEST_CONTINUE_KIT)
                        {
                            m_ReqUseContinueKit = MAX_REQEST_CONTINUE_KIT;
                        }

                        m_State.Step = 10;
                    }
                    else
                    {
                        //コンティニュー出来るキットを購入
                        m_State.Step = 15;
                        // Step 15 only waits; both outcomes of the purchase dialog later set step
                        // 16.
                        StartBuyContinueKitProcess();
                    }
                }
                else if(answer == ContinuePopup.Answer.No)
                {
                    //結果画面　へ
                    m_State.Step = 4;
                }
                m_ContinueDialog.Reset();
                m_ContinueDialogObj.SetActive(false);
            }
            break;

        case 3:
            break;

        // Both result paths start LoadResult once and move to step 6, which no case handles, so
        // the coroutine is started only once.
        case 4:
            StartCoroutine(LoadResult(0.25f));
            m_State.Step = 6;
            break;
        case 5:
            StartCoroutine(LoadResult(1.25f));
            m_State.Step = 6;
            break;

        // Step 10 switches to toContinue, which rebuilds the stage for the continued run.
        case 10:
            m_State.Set(State.toContinue);
            break;
        case 15:
            break;
        // After a purchase attempt or a cancel, the kit count is checked again at the current
        // cost. If there are enough kits they are spent exactly as in the UseKit branch; otherwise
        // the result screen loads.
        case 16:
            if (m_ReqUseContinueKit <= UserData.savedata.continue_kit)
            {
                SingletonMono<UserData>.I().Load();

                UserData.savedata.continue_kit = (UserData.savedata.continue_kit - m_ReqUseContinueKit);
                SingletonMono<UserData>.I().Save();

                m_ReqUseContinueKit += 1;
                if(m_ReqUseContinueKit > MAX_REQEST_CONTINUE_KIT)
                {
                    m_ReqUseContinueKit = MAX_REQEST_CONTINUE_KIT;
                }

                m_State.Step = 10;
            }
            else
            {
                m_State.Step = 4;
            }
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// On entry, shows achievements when signed in, or else a localized notice whose OK returns to
    /// Playable. After that, step 0 returns to Playable as soon as sign-in is true, which for a
    /// signed-in user is the next frame.
    /// </summary>
    void StateToAchievement()
    {
        if (m_State.Is1stUpdate() == true)
        {
            if (SingletonMono<ElnebexGameCenter>.I().isSignin == true)
            {
                SingletonMono<ElnebexGameCenter>.I().ShowAchievement();
            }
            else
            {
                if (Application.systemLanguage == SystemLanguage.Japanese)
                {
                    string txt = "Google Play ゲームに接続されていません";
                    PlatformDialog.SetButtonLabel("OK", null);
                    PlatformDialog.Show(txt, PlatformDialog.Type.SubmitOnly, delegate (){ m_State.Set(State.Playable); }, null);
                }
                else
                {
                    string txt = "Please login to \"Google Play Games\".";
                    PlatformDialog.SetButtonLabel("OK", null);
                    PlatformDialog.Show(txt, PlatformDialog.Type.SubmitOnly, delegate (){ m_State.Set(State.Playable); }, null);
                }
            }
        }
        else
        {
            switch (m_State.Step)
            {
            case (int)Step.Achievement_Idle:
                //loginが終わったら戻る
                if (SingletonMono<ElnebexGameCenter>.I().isSignin == true)
                {
                    m_State.Set(State.Playable);
                }
                break;
            }

        }
    }


    /// <summary>
    /// Same flow as StateToAchievement but opening the leaderboard; it reuses the Achievement_Idle
    /// step value, which is 0.
    /// </summary>
    void StateToRanking()
    {
        if (m_State.Is1stUpdate() == true)
        {
            if (SingletonMono<ElnebexGameCenter>.I().isSignin == true)
            {
                SingletonMono<ElnebexGameCenter>.I().ShowLeaderboard();
            }
            else
            {
                if (Application.systemLanguage == SystemLanguage.Japanese)
                {
                    string txt = "Google Play ゲームに接続されていません";
                    PlatformDialog.SetButtonLabel("OK", null);
                    PlatformDialog.Show(txt, PlatformDialog.Type.SubmitOnly, delegate (){ m_State.Set(State.Playable); }, null);
                }
                else
                {
                    string txt = "Please login to \"Google Play Games\".";
                    PlatformDialog.SetButtonLabel("OK", null);
                    PlatformDialog.Show(txt, PlatformDialog.Type.SubmitOnly, delegate (){ m_State.Set(State.Playable); }, null);
                }
            }
        }
        else
        {
            switch (m_State.Step)
            {
            case (int)Step.Achievement_Idle:
                //loginが終わったら戻る
                if (SingletonMono<ElnebexGameCenter>.I().isSignin == true)
                {
                    m_State.Set(State.Playable);
                }
                break;
            }
        }
    }

    /// <summary>
    /// On entry, starts an additive load of Config. Step 0 waits for the load and calls TransScene;
    /// step 1 polls until no valid Config scene remains, then returns to Playable.
    /// </summary>
    void StateToConfig()
    {
        if (m_State.Is1stUpdate() == true)
        {
            StartExitAnimation();

            LoadNextScene("Config", true);
        }

        switch (m_State.Step)
        {
        case (int)Step.Config_WaitExit:
            if (this.IsReadyNextScene() == true)
            {
                SceneLoader.TransScene();

                m_State.Step = (int)Step.Config_Nop;
            }
            break;

        case (int)Step.Config_Nop:
            if (UnityEngine.SceneManagement.SceneManager.GetSceneByName("Config").IsValid() == false)
            {
                m_State.Set(State.Playable);
            }
            break;
        }
    }

    /// <summary>
    /// Buys the no-ads item and polls isPurchasing once per frame until it clears, whatever the
    /// outcome. Input is re-enabled, and the ad frame is hidden only if no-ads is now owned. The
    /// state returns to Playable in every case.
    /// </summary>
    IEnumerator coroutine_IAPProcess()
    {
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
        SingletonMono<PurchaseMgr>.I().Purchase(PurchaseMgr.ItemName.NoAds);

        while (SingletonMono<PurchaseMgr>.I().isPurchasing == true)
        {
            yield return 0;
        }

        Debug.Log("IAP Process through.");
        UISupport.SetCanvasRaycasterEnable(true);

        //処理成功からくるプロトコルで合ったかどうか確認する
        if (SingletonMono<UserData>.I().CheckNoAds() == true)
        {
            //枠の非表示
            SetAdsFrame(false);
        }

        m_State.Set(State.Playable);
    }

    /// <summary>
    /// Blocks input and starts the purchase coroutine once; the coroutine itself leaves the state.
    /// </summary>
    void StateIAPProcess()
    {
        if (m_State.Is1stUpdate() == true)
        {
            UISupport.SetCanvasRaycasterEnable(false);
            StartCoroutine(coroutine_IAPProcess());
        }
    }

    /// <summary>
    /// Step 0 sets −1 before showing the dialog, so the dialog is shown only once. OK moves to step
    /// 1 and starts the restore; Cancel returns to Playable with input re-enabled.
    /// </summary>
    void StateToRestore()
    {
        switch (m_State.Step)
        {
        case 0:
            m_State.Step = -1;
            string txt = string.Empty;
            if (Application.systemLanguage == SystemLanguage.Japanese)
            {
                txt = "アプリ内で購入したアイテム「Remove Ads」を復元しますか？";
            }
            else
            {
                txt = "Would you like to recover purchased item \"Remove Ads\"??";
            }
            PlatformDialog.SetButtonLabel("OK", "Cancel");
            PlatformDialog.Show(txt, PlatformDialog.Type.OKCancel, delegate(){
                    m_State.Step = 1;
                    SingletonMono<PurchaseMgr>.I().Restore();
            },
            delegate(){
                m_State.Set(State.Playable);
                UISupport.SetCanvasRaycasterEnable(true);
            });
            break;

        // Once restoring ends, step −1 prevents re-entry and the message comes from restoreState.
        // Success reports recovery and hides the ad frame if no-ads is owned; Nop and Failure
        // report failure. Closing the message returns to Playable.
        case 1:
            if (SingletonMono<PurchaseMgr>.I().isRestoring == false)
            {
                m_State.Step = -1;
                string error_msg = string.Empty;
                switch (SingletonMono<PurchaseMgr>.I().restoreState)
                {
                case PurchaseMgr.RestoreState.Success:
                    if (Application.systemLanguage == SystemLanguage.Japanese)
                    {
                        error_msg = "正常にリストアされました";
                    }
                    else
                    {
                        error_msg = "Recovered";
                    }

                    //処理成功からくるプロトコルで合ったかどうか確認する
                    if (SingletonMono<UserData>.I().CheckNoAds() == true)
                    {
                        SetAdsFrame(false);
                    }

                    break;

                case PurchaseMgr.RestoreState.Nop:
                case PurchaseMgr.RestoreState.Failure:
                    if (Application.systemLanguage == SystemLanguage.Japanese)
                    {
                        error_msg = "リストアに失敗しました";
                    }
                    else
                    {
                        error_msg = "Failed to Recover";
                    }
                    break;
                }

                PlatformDialog.SetButtonLabel("OK", null);
                PlatformDialog.Show(error_msg, PlatformDialog.Type.SubmitOnly,
                ()=>
                {
                    m_State.Set(State.Playable);
                    UISupport.SetCanvasRaycasterEnable(true); 
                }, null
                );

            }
            break;
        }
    }

    //ここからメニューボタンが来る
    public void OnContinuePlay()
    {
        // Ignored unless the state is toContinue; there it sets step 2, which resumes the run.
        if (m_State.Is(State.toContinue) == true)
        {
            Sound.player.Play("decide__DM-CGS-28", 1.0f, 1.0f, false);
            m_State.Step = 2;
        }
    }

    /// <summary>
    /// Turns the pause toggle on in the unpaused state and enters PlayGame, which starts the run
    /// once stage setup has finished.
    /// </summary>
    public void OnPlay()
    {
        Sound.player.Play("decide__DM-CGS-28", 1.0f, 1.0f, false);
        //ポーズボタンをOFF状態でオン化
        m_PauseToggle.SetActive(true);
        m_PauseToggle.GetComponent<PauseToggle>().SetPause(false, false);
        //ステート変更
        m_State.Set(State.PlayGame);
    }

    /// <summary>
    /// Input stays blocked until Playable's first frame turns it back on after Config closes.
    /// </summary>
    public void OnConfig()
    {
        Sound.player.Play("decide__DM-CGS-28", 1.0f, 1.0f, false);
        UISupport.SetCanvasRaycasterEnable(false);
        m_State.Set(State.toConfig);
    }

    /// <summary>
    /// Input stays blocked until the achievement state returns to Playable, whose first frame
    /// re-enables it.
    /// </summary>
    public void OnAchievement()
    {
        Sound.player.Play("decide__DM-CGS-28", 1.0f, 1.0f, false);
        UISupport.SetCanvasRaycasterEnable(false);
        m_State.Set(State.toAchievement);
    }

    public void OnRanking()
    {
        Sound.player.Play("decide__DM-CGS-28", 1.0f, 1.0f, false);
        UISupport.SetCanvasRaycasterEnable(false);
        m_State.Set(State.toRanking);
    }

    /// <summary>
    /// Only plays the button sound.
    /// </summary>
    public void OnAdsToGem()
    {
        Sound.player.Play("decide__DM-CGS-28", 1.0f, 1.0f, false);
    }

    public void OnAppAdd()
    {
        Sound.player.Play("decide__DM-CGS-28", 1.0f, 1.0f, false);
        URLSupport.JumpToArtistPage();
    }

    /// <summary>
    /// Logs a Shop visit event with the value 1, blocks input and sets step 2, where Playable waits
    /// for SceneLoader before sliding.
    /// </summary>
    public void OnShop()
    {
        Sound.player.Play("decide__DM-CGS-28", 1.0f, 1.0f, false);
        
        UISupport.SetCanvasRaycasterEnable(false);

        string eventname = "Shop";
        Dictionary<string, object> eventValue = new Dictionary<string, object>();
        eventValue.Add("Visit", 1);
        ElnebexAnalytics.CustomEvent(eventname, eventValue);
        m_State.Step = 2;
    }

    /// <summary>
    /// Acts only in Playable; step 5 reloads data and starts the slide back from the shop.
    /// </summary>
    public void OffShop()
    {
        if (m_State.GetState() == State.Playable)
        {
            m_State.Step = 5;
        }
    }
    public void OnNoAds()
    {
        Sound.player.Play("decide__DM-CGS-28", 1.0f, 1.0f, false);
        m_State.Set(State.iapProcessNoAds);
    }

    public void OnHelp()
    {
        Sound.player.Play("decide__DM-CGS-28", 1.0f, 1.0f, false);
        m_HelpPage.SetActive(true);
    }

    /// <summary>
    /// The toggle's isOn means muted. It is applied to the sound player and the player manager,
    /// then saved after reloading save data so the other saved fields are current.
    /// </summary>
    public void OnSoundToggle()
    {
        bool isOn = m_SoundToggle.GetComponent<Toggle>().isOn;
        Sound.player.SetMute(isOn);
        Sound.player.Play("decide__DM-CGS-28", 1.0f, 1.0f, false);
        m_PlayerMgr.OnMuteChanged(isOn);

        SingletonMono<UserData>.I().Load();
        UserData.savedata.isMute = isOn;
        SingletonMono<UserData>.I().Save();
    }

    /// <summary>
    /// Input stays blocked through the restore dialogs; each exit path of StateToRestore re-enables
    /// it.
    /// </summary>
    public void OnRestore()
    {
        Sound.player.Play("decide__DM-CGS-28", 1.0f, 1.0f, false);
        UISupport.SetCanvasRaycasterEnable(false);
        m_State.Set(State.toRestore);
    }

    public void OnReview()
    {
        Sound.player.Play("decide__DM-CGS-28", 1.0f, 1.0f, false);
        URLSupport.JumpToReviewPage();
    }


    //状態指示読み取り
    void StateToRestart()
    {
        // Returns from the result screen to a fresh title in a single frame. It reloads data,
        // unloads Result, resets the stage and per-run user data, resets the continue rules as in
        // setup, rebuilds the avatar and backgrounds, saves, and clears the pause and record
        // display. It also arms m_MetroAdsEnableOnTitle so that StatePlayable's first frame may
        // show the full-screen ad, then goes to PresentBox or Playable.
        SingletonMono<UserData>.I().Load();

        SingletonMono<BannerAdsMgr>.I().SetCheckNoAdsFunction(SingletonMono<UserData>.I().CheckNoAds);

        //リザルト前の状態に戻す
        SceneLoader.Unload("Result");

        //ステージ等の子オブジェクトを破棄
        //ステージ等の初期化
        mRuleComp.GameReset();

        //ユーザデータの中で各ゲーム開始前にリセットしておくものを明示的にリセット
        SingletonMono<UserData>.I().GameDataRestart();

        //広告の再生条件初期化
        if (UserData.savedata.continue_kit <= 0)
        {
            m_AbleAdsContinue = true;
            m_ReqUseContinueKit = 1;
            m_ContinueCnt = 0;
        }
        else
        {
            m_ReqUseContinueKit = 1;
            m_ContinueCnt = 0;
            m_AbleAdsContinue = false;
        }

        //マスクデフォルト表示オブジェ
        m_GameOverMask_Filter.SetActive(false);

        //プレイヤー再読み込み
        DestroyPlayerAvater();
        ReloadPlayerAvater();

        //プレイヤーの初期化 (動作系だけ)
        m_PlayerMgr.OnTitleStart();

        //ゲーム開始時刻は状態遷移ではなく、ここで設定する
        SingletonMono<UserData>.I().UpdateGameTimeZone();

        //バックグラウンド再描画
        m_Background.OnNextPlay();

        m_ScrollBG.OnNextPlay();

        SingletonMono<UserData>.I().Save();

        //Continue直後に強制ポーズを起こさせないように、表示前に状態初期化
        m_PauseToggle.GetComponent<PauseToggle>().SetPause(false, false);
        m_PauseToggle.SetActive(false);

        m_NewRecord.SetActive(false);

        m_MetroAdsEnableOnTitle = true;

        //タイトル画面に帰還
        if (SingletonMono<UserData>.I().isAvailablePresentBox)
        {
            m_OffsetTargetRoot.SetActive(true);
            m_PresentBox.Available();
            m_State.Set(State.PresentBox);
        }
        else
        {
            m_State.Set(State.Playable);
        }
    }

    /// <summary>
    /// Entry point for other code to request a restart; the work happens when StateToRestart runs.
    /// </summary>
    public void StateChangeToRestart()
    {
        m_State.Set(State.toRestart);
    }

    /// <summary>
    /// Rebuilds the run for a continue. Step 0 prepares the rule component, removes the avatar and
    /// clears the miss flag. Step 5 calls SetupContinueStage every frame until a safe block can be
    /// touched, then restores the avatar, shows the continue mask and waits at step 1.
    /// OnContinuePlay sets step 2, which returns to PlayIdle and resumes the player and the rules.
    /// </summary>
    void StateToContinue()
    {
        switch (m_State.Step)
        {
        case 0:
            mRuleComp.SetupGameContinue();
            DestroyPlayerAvater();

            SingletonMono<UserData>.I().miss = false;

            m_State.Step = 5;
            break;
        case 1:
            break;
        case 2:
            m_State.Set(State.PlayIdle);

            //マスクもずらしていたので直す
            m_ContinueMask_Filter.SetActive(false);

            //pauseメニューのリセットとON
            m_PauseToggle.GetComponent<PauseToggle>().SetPause(false, false);
            m_PauseToggle.SetActive(true);

            //ゲームコンティニュー
            m_PlayerMgr.OnContinueRun();
            mRuleComp.GameContinue();
            break;

        case 5:
            mRuleComp.SetupContinueStage();

            //足場に触れられる状態になったらプレイヤーを出す
            if (mRuleComp.IsTouchSafeBlock() == true)
            {
                ReloadPlayerAvater();
                m_PlayerMgr.WaitCountinuePlayer();

                m_ContinueMask_Filter.SetActive(true);
                m_State.Step = 1;
            }
            break;

        default:
            break;
        }
    }


    public void StateChangeToContinue()
    {
        m_State.Set(State.toContinue);
    }
    //リザルト画面に行く前に止まった瞬間を表示させる
    IEnumerator LoadStageCoroutine(ContinuePopup.Type continue_type, int use_kit_num, float wait_sec)
    {
        // Waits wait_sec, activates the dialog, waits one more frame, then opens it with the type
        // and kit cost. Step 2 is set only if the state is still PlayIdle when the coroutine
        // reaches that point.
        yield return new WaitForSeconds(wait_sec);

        m_ContinueDialogObj.SetActive(true);

        yield return null;

        m_ContinueDialog.Open(continue_type, use_kit_num);

        if (m_State.Is(State.PlayIdle) == true)
        {
            m_State.Step = 2;
        }
    }

    /// <summary>
    /// Blocks input, starts a large activity indicator and enters toShare.
    /// </summary>
    public void OnShare()
    {
        UISupport.SetCanvasRaycasterEnable(false);

        Sound.player.Play("decide__DM-CGS-28", 1.0f, 1.0f, false);
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
        Handheld.StartActivityIndicator();
        m_State.Set(State.toShare);
        
    }
    /// <summary>
    /// Step 0 waits one second, requests a screenshot and returns. From step 1 on, each frame polls
    /// isCaptured. Once it is set, the indicator stops and the best saved distance is put into a
    /// localized message and shared. Unused assets are then unloaded and memory collected, input
    /// returns, and the state goes to Playable.
    /// </summary>
    void StateToShare()
    {
        switch (m_State.Step)
        {
        case 0:
            if (m_State.StepTime >= 1.0f)
            {
                SingletonMono<ElnebexShare>.I().CaptureScreenshot();
                m_State.Step = 1;
            }
            return;
        }

        if (SingletonMono<ElnebexShare>.I().isCaptured == true)
        {
            Handheld.StopActivityIndicator();
            string txt = string.Empty;
            uint dist = UserData.savedata.migration_length;
            if (Application.systemLanguage == SystemLanguage.Japanese)
            {
                txt = string.Format("#Journey {0}まで到達したんだよ！", dist);
            }
            else
            {
                txt = string.Format("I just reached {0} in #Journey !", dist);
            }
            SingletonMono<ElnebexShare>.I().Share(txt);

            Resources.UnloadUnusedAssets();
            System.GC.Collect();

            UISupport.SetCanvasRaycasterEnable(true);
            m_State.Set(State.Playable);
        }

    }

    /// <summary>
    /// After wait_sec the game-over mask appears, the record banner hides and Result loads
    /// additively.
    /// </summary>
    IEnumerator LoadResult(float wait_sec)
    {
        yield return new WaitForSeconds(wait_sec);

        m_GameOverMask_Filter.SetActive(true);
        m_NewRecord.SetActive(false);
        // result data load
        SceneLoader.LoadAdditiveAsyncTransitionImmediately("Result");
    }
    /// <summary>
    /// Callback from the video ad. Success uses up the ad continue (flag off) and sets PlayIdle
    /// step 10, so the run continues; failure sets step 4 to load results. PlayIdle is re-entered
    /// only if the state changed in the meantime; then the pause is cleared and input enabled.
    /// </summary>
    void OnVideoAdsEnd(bool success)
    {
        if (success == true)
        {
            m_AbleAdsContinue = false;

            if (m_State.Is(State.PlayIdle) == false)
            {
                m_State.Set(State.PlayIdle);
            }
            m_State.Step = 10;
        }
        else
        {
            if (m_State.Is(State.PlayIdle) == false)
            {
                m_State.Set(State.PlayIdle);
            }
            m_State.Step = 4;
        }

        m_PauseToggle.GetComponent<PauseToggle>().SetPause(false, false);
        UISupport.SetCanvasRaycasterEnable(true);
    }

    //ビデオ広告取得権限を持っているかどうか確認する
    bool UpdateVideoAdsInfo()
    {
        // Creates a new dispatcher on each call, using the auth flag from user data. Only the two
        // listed service types count as playable, and for them OnVideoAdsEnd is hooked as the
        // finish callback; any other type returns false.
        m_VideoAds = new VideoAdsDispatcher(SingletonMono<UserData>.I().CheckAuth_ShopAdsToGem());
        switch (m_VideoAds.adsServiceType)
        {
            case VideoAdsDispatcher.AdsServiceType.AdColony:
            case VideoAdsDispatcher.AdsServiceType.UnityAds:
                m_VideoAds.onVideoFinish = OnVideoAdsEnd;
                return (true);
        }
        return (false);
    }
    /// <summary>
    /// True while an ad-paid continue is still allowed in this run. It is set from the kit count at
    /// setup and restart, and cleared after an ad is used or found unavailable.
    /// </summary>
    private bool m_AbleAdsContinue;
    /// <summary>
    /// Reset to 0 together with the other continue fields.
    /// </summary>
    private int m_ContinueCnt;

    /// <summary>
    /// Buys the ContinueKit3 item and polls until purchasing ends. It then restores input and the
    /// pause state and sets PlayIdle step 16, which decides from the actual kit count whether the
    /// continue goes ahead.
    /// </summary>
    IEnumerator BuyContinueKitProcess()
    {
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
        SingletonMono<PurchaseMgr>.I().Purchase(PurchaseMgr.ItemName.ContinueKit3);

        while (SingletonMono<PurchaseMgr>.I().isPurchasing == true)
        {
            yield return 0;
        }

        Debug.Log("IAP Process through.");
        UISupport.SetCanvasRaycasterEnable(true);
        m_PauseToggle.GetComponent<PauseToggle>().SetPause(false, false);

        if (m_State.Is(State.PlayIdle) == false)
        {
            m_State.Set(State.PlayIdle);
        }
        m_State.Step = 16;
    }

    /// <summary>
    /// Shows the purchase confirmation. OK blocks input and runs the purchase coroutine; Cancel
    /// restores input and pause and sets step 16 directly, so both paths end in the same kit check.
    /// </summary>
    void StartBuyContinueKitProcess()
    {
        PlatformDialog.SetButtonLabel(TextData.purchaseNotice_Yes, TextData.purchaseNotice_No);
        PlatformDialog.Show(TextData.purchaseNotice, PlatformDialog.Type.OKCancel
         , ()=>
            {
                UISupport.SetCanvasRaycasterEnable(false);
                StartCoroutine(BuyContinueKitProcess());
         }
         , ()=>
            {
                UISupport.SetCanvasRaycasterEnable(true);
                m_PauseToggle.GetComponent<PauseToggle>().SetPause(false, false);
                if (m_State.Is(State.PlayIdle) == false)
                {
                    m_State.Set(State.PlayIdle);
                }
                m_State.Step = 16;
            });
    }

    /// <summary>
    /// When the app goes to the background during an active run (PlayIdle step 0 with the player
    /// playing), the pause toggle is set to paused. On resume the user data is reloaded.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (true == pause)
        {
            // プレイ中ならポーズ
            if (m_State.Is(State.PlayIdle, 0) && m_PlayerMgr.isPlaying == true)
            {
                m_PauseToggle.GetComponent<PauseToggle>().SetPause(true, false);
            }
        }
        else
        {
            // ユーザーデータ
            SingletonMono<UserData>.I().Load();
        }
    }

    /// <summary>
    /// Debug pause flag that Update flips on Space.
    /// </summary>
    bool m_SpaceKeyPause = false;


    //ショップ遷移のカメラスクロール用パラメータ
    private float m_CameraScrollCurveParam = 0.0f;

    //WorldToRATIO
    const float m_ScrollDistanceX = 1334.0f;

    //プログレスバー
    [SerializeField] private GameObject m_ProgressRoot = null;
    private Text m_ProgressText = null;
    private Text m_ProgressValue = null;
    private Image m_ProgressIndicator = null;

    /// <summary>
    /// Displayed percentage and the ceiling set by the current Setup step; the percentage climbs by
    /// 1 per frame up to the ceiling.
    /// </summary>
    private int m_Progress = 0;
    private int m_ProgressLimit = 0;

    /// <summary>
    /// Kits needed for the next continue, from 1 up to MAX_REQEST_CONTINUE_KIT.
    /// </summary>
    int m_ReqUseContinueKit = 1;

    //ゲームプレイのルール
    private RunRULE mRuleComp = null;
    [SerializeField] private GameObject m_GameRuleRoot = null;

    /// <summary>
    /// Last screen size used for the camera; UpdateCameraSetting compares it each frame.
    /// </summary>
    private float m_PrevScreenHeight = 0.0f;
    private float m_PrevScreenWidth = 0.0f;

    //プレーヤー参照
    PlayerMgr m_PlayerMgr = null;

    //AdsInnderFrame
    GameObject m_AdsInnerFrame = null;

    GameObject m_UI = null;

    GameObject m_ShopUI = null;

    //2DCameraオブジェクト (ショップにカメラをスライドさせる)
    GameObject m_2DCamera = null;

    //ショップ画面のControl
    [SerializeField] private GameObject m_ShopRoot = null;

    //背景
    [SerializeField] private BackgroundImage m_Background = null;

    [SerializeField] private GameObject m_GameOverMask_Filter = null;
    [SerializeField] private GameObject m_ContinueMask_Filter = null;

    GameObject m_SoundToggle = null;


    //メトロアド
    [SerializeField] private GameObject m_MetroAdsPrefab = null;
    /// <summary>
    /// Instance of m_MetroAdsPrefab created in Start.
    /// </summary>
    GameObject m_MetroAdsObject = null;

    [SerializeField] private GameObject m_PresentBoxTimer = null;
    /// <summary>
    /// Found by name in Start; Available is called on it before the state enters PresentBox.
    /// </summary>
    PresentBox m_PresentBox = null;

    //最高記録更新表示
    [SerializeField] private GameObject m_NewRecord = null;

    //ヘルプページ
    [SerializeField] private GameObject m_HelpPage = null;

    //コンティニュー実行権利を付与するAds
    VideoAdsDispatcher m_VideoAds = null;

    //iOS用メインメニュー
    [SerializeField] private GameObject m_IOSMainMenuRoot = null;

    //Android用メインメニュー
    [SerializeField] private GameObject m_AndroidMainMenuRoot = null;

    //タイトル画面の表示バーのポジションをAdsが稼働していない場合下に移動させるために使うゲームオブジェクト
    GameObject m_OffsetTargetRoot = null;

    //プレイボタン
    GameObject m_PlayButton = null;

    //ショップボタン
    GameObject m_ShopButton = null;

    //コンティニューダイアログ
    [SerializeField] private GameObject m_ContinueDialogObj = null;
    ContinuePopup m_ContinueDialog = null;


    /// <summary>
    /// Pause button object. It is hidden outside a run and reset to unpaused before being shown.
    /// </summary>
    [SerializeField] private GameObject m_PauseToggle = null;

    //スクロール処理付き背景画像
    private ScrollBG2 m_ScrollBG = null;
}
