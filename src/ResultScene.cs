/*
 * Builds the result screen after a run. Start checks the run values with CheckCheat, zeroing them
 * if implausible and reloading the save otherwise, then shows the distance, block and gem scores,
 * updates records, flag count, totals and gems, saves once, fixes the ad timing and switches to
 * Main. Update advances the TState each frame, and StateMain then reveals the canvas, captures a
 * screenshot, shows the button set chosen by the record flags and posts leaderboards over three
 * steps. The public button handlers act only while the state is Main, and OnShare also needs that
 * screenshot.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ResultScene : MonoBehaviour
{
	//!< ステート
	private enum State
	{
		Ads		= 0,		//!< 広告
		Main	= 1,		//!< メイン
	}
	/// <summary>
	/// Holds the current state with its elapsed Time and Step; each state method is registered in
	/// Start before the first Set.
	/// </summary>
	private TState<State>	m_State = new TState<State>();
	private enum AdsTiming
	{
		None		= 0,	// 表示対象外
		IntersticialPicture,	// インタースティシャル広告(画像)
	}

	[SerializeField]
	private	GameObject				m_ResultUIRoot;

	private GameObject				m_Canvas;
	private GameObject				m_CanvasBase;
	private GameObject				m_DistanceScore;				//距離の表示
	private GameObject				m_BoxScore;						//積み上げた数の表示
	private GameObject				m_GemScore;						//獲得したコインの表示
	[SerializeField]
	private GameObject				m_NewRecord_Distance;
	[SerializeField]
	private GameObject				m_NewRecord_Block;

	private ClcResultPoint			m_DistanceScoreComp;
	private ClcResultPoint			m_BoxScoreComp;
	private ClcResultPoint			m_GemScoreComp;	
	private GameObject				m_Buttons_NotHighScore;			//ゲーム終了時に表示するボタン群
	private GameObject				m_Buttons_HighScore;			//ゲーム終了時に表示するボタン群
	private GameObject				m_ContinueButtons_NotHighScore;	//ゲーム終了時に表示する「続ける」ボタン
	private GameObject				m_ContinueButtons_HighScore;	//ゲーム終了時に表示する「続ける」ボタン

	private TitleScene				m_TitleComp;

	/// <summary>
	/// Set by the record checks in Start; together they choose the button set, the new-record
	/// badges and the record sound.
	/// </summary>
	private bool					isHighScore_Distance;
	private bool					isHighScore_BoxNum;

	private AnimatorEx				m_Anim;

	private VideoAdsDispatcher		m_VideoAds;
	/// <summary>
	/// Fixed once in Start and read by OnRetry and CheckFreeGemDisplayTiming.
	/// </summary>
	private AdsTiming				m_AdsTiming;

	/// <summary>
	/// Positions for three, two or one info items, all at y -165 and symmetric about x 0.
	/// </summary>
	private readonly List<Vector2>	InfoPositions3 = new List<Vector2>{ new Vector2( -240, -165 ), new Vector2( 0, -165 ),  new Vector2( 240, -165 )};
	private readonly List<Vector2>	InfoPositions2 = new List<Vector2>{ new Vector2( -150, -165 ), new Vector2( 150, -165 ) };
	private readonly List<Vector2>	InfoPositions1 = new List<Vector2>{ new Vector2( 0, -165 ) };

	#region Original Function
	
	//!< 広告の表示タイミングを確認
	private AdsTiming CheckAdsDisplayTiming()
	{
		const int	AdsDisplayScore	= 6;	// 広告表示スコア
		// An interstitial is chosen only once the saved score reaches 6; e.g. 5 returns None, as
		// do no network and an unloaded ad.
		if (UserData.savedata.intersticial_ads_score >= AdsDisplayScore)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				return AdsTiming.None;
			}
			if (SingletonMono<UserData>.I().isBooted && SingletonMono<InterstitialAdsMgr>.I().isLoadedInterstitial)
			{
				return AdsTiming.IntersticialPicture;
			}
		}
		return AdsTiming.None;
	}
	
	//!< 無償ジェム加算ボタン表示可能タイミングを確認
	private bool CheckFreeGemDisplayTiming()
	{
		return (m_AdsTiming != AdsTiming.None);
	}
	
	//!< ビデオ広告ボタン表示可能タイミングを確認
	private bool CheckAdsToGemDisplayTiming()
	{
		//タップで進む回数が表示されないときのみ
		if ((UserData.savedata.play_count & 3) == 0)
		{
			//無償ジェム加算ボタンが表示されるときは表示しない
			if (CheckFreeGemDisplayTiming())
			{
				return false;
			}
			//ビデオ広告出来ない国名なら対象外
			if (m_VideoAds.adsServiceType == VideoAdsDispatcher.AdsServiceType.None)
			{
				return false;
			}
			// Reached only when the low two bits of play_count are zero, i.e. every fourth play
			// such as 8 or 12, with no interstitial timing and a video service available.
			return true;
		}
		return false;
	}


	internal void SetGemButtonActive( GameObject root, string name, bool active )
	{
		// FindChild takes a child path relative to root, and a missing child makes the next line
		// throw.
		var go = root.transform.FindChild( name );
		go.gameObject.SetActive( active );
	}
	internal void SetGemButtonInteractive( GameObject root, string name, bool interactive)
	{
		var go = root.transform.FindChild( name ).gameObject;
		var btn = go.GetComponent<Button>();
		btn.interactable = interactive;
		// GetComponentInParent also checks the button's own object. Disabling the Animator leaves
		// its last applied scale, so the parent is reset to one and the push icon hidden.
		var anm = go.GetComponentInParent<Animator>();
		anm.enabled = false;
		go.transform.parent.localScale = Vector3.one;
		var ico = go.transform.FindChild( "contents/push_icon" ).gameObject;
		ico.SetActive( false );
	}

	internal GameObject GetUserGemRoot( GameObject root )
	{
		return null;
	}
	internal void SetUserGemNumUI( GameObject ui_root, uint num, bool imm=false )
	{
		// GetUserGemRoot as shown returns null, so this update is skipped.
		if (GetUserGemRoot(ui_root) != null)
		{
			GetUserGemRoot(ui_root).GetComponentInChildren<NumImgCtrl>().Set( (int)num, imm );
		}
	}

	private void OnVideoAdsEnd(bool success)
	{
		if (success)
		{
			const string EventName = "OnAdsToGameContinue";
			Dictionary<string, object> args = new Dictionary<string, object>();
			args.Add("Continue", 1);
			ElnebexAnalytics.CustomEvent(EventName, args);

			UISupport.SetCanvasRaycasterEnable(false);

			m_TitleComp.StateChangeToContinue();

			GC.Collect();		// ReLoadSceneの時にメモリ確保出来なくならないよう
		}
		// Reached on both outcomes, so taps are re-enabled whether or not the video finished.
		UISupport.SetCanvasRaycasterEnable(true);
	}

	//!< セーブデータ不正防止用簡易チェック
	private bool CheckCheat()
	{
		const int	NowStage_AdHocValue	= 1;	// 最大取得距離算出に使用する段数、コンプリートした段数で算出すべき…
		const int	TripRate		= 5;
		const int	ONE_STAGE_BLOCK		= 50;

		// 積んだ段数を超えることはない
		uint	check_val;
		// The limit is (now_flag_count + 1) × 50 × 5; e.g. 2 flags give 750, so 750 or more blocks
		// counts as cheating.
		check_val = (SingletonMono<UserData>.I().now_flag_count + NowStage_AdHocValue) * ONE_STAGE_BLOCK * TripRate;
		if (SingletonMono<UserData>.I().step_box >= check_val)
		{
			Debug.Log("cheat!("+SingletonMono<UserData>.I().step_box+"/"+check_val+")");
			return true;
		}

		// 移動距離がおかしい場合は警告
		check_val = (check_val * 20) / 20;
		if (SingletonMono<UserData>.I().migration_length >= check_val)
		{
			Debug.Log("cheat!("+SingletonMono<UserData>.I().migration_length+"/"+check_val+")");
			return true;
		}

		return false;
	}
	#endregion

	void Start()
	{
		isHighScore_Distance = false;
		isHighScore_BoxNum = false;

		m_VideoAds = new VideoAdsDispatcher(true);
		// Only the two listed services get the completion callback; any other type leaves
		// OnVideoAdsEnd unhooked.
		switch (m_VideoAds.adsServiceType)
		{
			case VideoAdsDispatcher.AdsServiceType.AdColony:
			case VideoAdsDispatcher.AdsServiceType.UnityAds:
				m_VideoAds.onVideoFinish = OnVideoAdsEnd;
				break;
			default:
				break;
		}

		m_CanvasBase = GameObject.Find("ResultScene/Canvas");
		m_Canvas = GameObject.Find("ResultScene/CanvasMain");

		m_Buttons_NotHighScore = m_ResultUIRoot.transform.FindChild("buttons").gameObject;
		m_Buttons_HighScore = m_ResultUIRoot.transform.FindChild("buttons_HighScore").gameObject;

		//表示に関係のあるオブジェクトを検索
		m_DistanceScore = GameObject.Find("ResultScene/CanvasMain/ButtonRoot/PlayerUI/Distance_Score_Root");
		m_BoxScore = GameObject.Find("ResultScene/CanvasMain/ButtonRoot/PlayerUI/Box_Score_Root");
		m_GemScore = GameObject.Find("ResultScene/CanvasMain/ButtonRoot/PlayerUI/Gem_num_Root");

		m_TitleComp = GameObject.Find("TitleScene_Script").GetComponent<TitleScene>();

		//リザルト用クラスにリンク
		m_DistanceScoreComp = m_DistanceScore.GetComponent<ClcResultPoint>();
		//リザルト用クラスにリンク
		m_BoxScoreComp = m_BoxScore.GetComponent<ClcResultPoint>();
		//リザルト用クラスにリンク
		m_GemScoreComp = m_GemScore.GetComponent<ClcResultPoint>();

		//影の表示を一旦reset
		GameObject[] Shadows;
		// Shadow-tagged objects found active here are hidden; inactive ones are not returned by
		// the search.
		Shadows = GameObject.FindGameObjectsWithTag("Shadow");
		foreach (GameObject obj in Shadows)
		{
			obj.SetActive(false);
		}

		//ステート登録
		m_State.Add(State.Ads, StateAds);
		m_State.Add(State.Main, StateMain);

		//クリアしている場合もカウントは進めるが、スコアは登録しない。（Replay表示を後でなくす前提)
		if (CheckCheat())
		{
			//セーブデータのチートを行わせない為(カウントは最低限行わせる）
			SingletonMono<UserData>.I().migration_length = 0;
			SingletonMono<UserData>.I().step_box = 0;
			SingletonMono<UserData>.I().add_gem = 0;
		}
		else
		{
			// A plausible run reloads the save before the record checks, while a flagged run goes
			// on with its zeroed values.
			SingletonMono<UserData>.I().Load();
		}

		//取得データによって表示
		m_DistanceScoreComp.SetPoint(SingletonMono<UserData>.I().migration_length);
		m_BoxScoreComp.SetPoint(SingletonMono<UserData>.I().step_box);
		m_GemScoreComp.SetPoint(SingletonMono<UserData>.I().add_gem);
		// The run values are copied into the save as the previous run before the record checks
		// compare them.
		UserData.savedata.migration_length_prev = SingletonMono<UserData>.I().migration_length;
		UserData.savedata.step_box_prev = SingletonMono<UserData>.I().step_box;

		//「続ける」ボタン無しに設定
		{
			// Both button sets start hidden, and SetMenuButtonDisplay shows one of them in
			// StateMain step 1.
			m_Buttons_HighScore.SetActive( false );
			m_Buttons_NotHighScore.SetActive( false );
		}

		//記録が更新されて いたら フラグを1に（Box＝段数）← 「Count」
		//記録が更新されて いたら フラグを1に（Distance＝距離）← 「Count」
		{
			if (SingletonMono<UserData>.I().UpdateBlockRecord(SingletonMono<UserData>.I().step_box))
			{
				// Only the block record also copies step_box into the save here.
				UserData.savedata.step_box = SingletonMono<UserData>.I().step_box;
				isHighScore_BoxNum = true;

				const string EventName = "blocks";
				Dictionary<string, object> args = new Dictionary<string, object>();
				args.Add("high", SingletonMono<UserData>.I().step_box);
				ElnebexAnalytics.CustomEvent(EventName, args);
			}
			m_NewRecord_Block.SetActive(isHighScore_BoxNum);

			if (SingletonMono<UserData>.I().UpdateDistanceRecord(SingletonMono<UserData>.I().migration_length))
			{
				isHighScore_Distance = true;

				const string EventName = "distance";
				Dictionary<string, object> args = new Dictionary<string, object>();
				args.Add("high", SingletonMono<UserData>.I().migration_length);
				ElnebexAnalytics.CustomEvent(EventName, args);
			}
			m_NewRecord_Distance.SetActive(isHighScore_Distance);
			
			if (SingletonMono<UserData>.I().UpdateDistanceDailyRecord(SingletonMono<UserData>.I().migration_length))
			{
			}

		}
		//プレイ回数カウント
		SingletonMono<UserData>.I().UpdatePlayCount(isHighScore_BoxNum);

		//無償ジェム加算ボタン表示可否の確認
		m_AdsTiming = CheckAdsDisplayTiming();

		//プレイ回数カウント
		{
			const string EventName = "PlayCount";
			Dictionary<string, object> args = new Dictionary<string, object>();
			args.Add("count", UserData.savedata.play_count);
			ElnebexAnalytics.CustomEvent(EventName, args);
		}
		// Only a flag count higher than the saved one is stored and reported.
		if(SingletonMono<UserData>.I().now_flag_count > UserData.savedata.flag_count)
		{
			UserData.savedata.flag_count = SingletonMono<UserData>.I().now_flag_count;
			const string EventName = "flag";
			Dictionary<string, object> args = new Dictionary<string, object>();
			args.Add("reach", UserData.savedata.flag_count);
			ElnebexAnalytics.CustomEvent(EventName, args);
		}


		{
			//ブロック積み総数
			UserData.savedata.step_box_total += SingletonMono<UserData>.I().step_box;

			//ルシニアを返すカウントをプラス
			UserData.savedata.beginer_cnt++;

			// The run's gems are added after the scores were displayed, and the single Save below
			// persists all these changes.
			SingletonMono<UserData>.I().AddUserGem( SingletonMono<UserData>.I().add_gem );

			{
				//UserSave
				SingletonMono<UserData>.I().Save();
			}
		}

		// The bottom banner is swapped for the rectangle ad on this screen, and OnRetry hides the
		// rectangle again.
		SingletonMono<BannerAdsMgr>.I().Hide(BannerAdsMgr.Type.BannerBottom);
		SingletonMono<BannerAdsMgr>.I().Show(BannerAdsMgr.Type.Rectangle);
		// Main is entered directly, so StateMain's step 0 runs on the first Update.
		m_State.Set(State.Main);
	}
	
	void Update()
	{
		m_State.Update(Time.deltaTime);
	}

	//!< 広告
	private void StateAds()
	{
		//表示を回避
		if (SingletonMono<UserData>.I().CheckNoAds())
		{
			m_State.Set(State.Main);
			return;
		}
		// The ad is requested once, on the state's first update, and with none loaded the state
		// moves on immediately.
		if (m_State.Is1stUpdate())
		{
			if (SingletonMono<UserData>.I().isBooted && SingletonMono<InterstitialAdsMgr>.I().isLoadedInterstitial)
			{
				SingletonMono<InterstitialAdsMgr>.I().ShowInterstitial();
			}
			else
			{
				m_State.Set(State.Main);
				return;
			}
		}
		// After at least 0.5 s in this state, it waits for the interstitial to report closed.
		if (m_State.Time >= 0.5f)
		{
			if (SingletonMono<InterstitialAdsMgr>.I().IsClosedIntersticial())
			{
				m_State.Set(State.Main);
				return;
			}
		}
	}

	private void SetMenuButtonDisplay(bool enable)
	{

		// A record by a beginner still gets the normal set, only non-beginners with a record see
		// the high-score set, and no record gives the normal set.
		if( isHighScore_BoxNum || isHighScore_Distance )
		{
			if( SingletonMono<UserData>.I().isBeginner() )
			{
				m_Buttons_NotHighScore.SetActive(true);
			}
			else
			{
				m_Buttons_HighScore.SetActive(true);
			}
		}
		else
		{
			m_Buttons_NotHighScore.SetActive(true);
		}
	}

	//!< メイン
	private void StateMain()
	{
		if (m_State.Is1stUpdate())
		{
			if(SingletonMono<UserData>.I().isBooted){ }
			
			SetUserGemNumUI(m_ResultUIRoot, UserData.savedata.gem, false);
		}
		// Each case ends by incrementing Step, so 0, 1 and 2 each run once and later steps match
		// no case.
		switch (m_State.Step)
		{
			case 0:		// (待ち)
				bool ready = false;
				ready = true;
				if (ready)
				{
					m_Canvas.SetActive(true);
					// OnShare requires isCaptured, so sharing relies on this capture.
					SingletonMono<ElnebexShare>.I().CaptureScreenshot();
					m_State.Step++;
				}
				break;
			case 1:		// Menu：プレイヤーのセーブ書き換え可能状態
				SetMenuButtonDisplay(true);			// メニューボタン：はじめの人、はじめの人ではない人、にわけて表示

				if (isHighScore_BoxNum || isHighScore_Distance)
				{
					Sound.player.Play("kurage_newrecord", 1f);
				}
				// The leaderboards receive this run's distance and blocks and the running block
				// total.
				SingletonMono<ElnebexGameCenter>.I().UpdateLeaderboard(ElnebexGameCenter.Leaderboards.Journey, SingletonMono<UserData>.I().migration_length);
				SingletonMono<ElnebexGameCenter>.I().UpdateLeaderboard(ElnebexGameCenter.Leaderboards.Block, SingletonMono<UserData>.I().step_box);
				SingletonMono<ElnebexGameCenter>.I().UpdateLeaderboard(ElnebexGameCenter.Leaderboards.TotalBlock, UserData.savedata.step_box_total);
				m_State.Step++;
				break;
			case 2:
				// Runs one step after the buttons appear, releasing unused assets and garbage.
				Resources.UnloadUnusedAssets();
				GC.Collect();
				m_State.Step++;
				break;
		}
	}
	#region Button Event
	public void OnRetry()
	{
		// Ignored outside Main, e.g. while the interstitial state is showing.
		if (!m_State.Is(State.Main))
		{
			return;
		}
		UISupport.SetCanvasRaycasterEnable(false);
		bool AskReview = this.AskReview();
		// The interstitial is shown only when no review prompt was raised and Start chose
		// interstitial timing; its score reset to 0 sits between Load and Save.
		if (!AskReview && m_AdsTiming == AdsTiming.IntersticialPicture)
		{
			SingletonMono<UserData>.I().Load();
			UserData.savedata.intersticial_ads_score = 0;
			SingletonMono<UserData>.I().Save();

			SingletonMono<InterstitialAdsMgr>.I().ShowInterstitial();
		}
		m_TitleComp.StateChangeToRestart();
		if(SingletonMono<UserData>.I().isBooted)
		{
			SingletonMono<BannerAdsMgr>.I().Hide(BannerAdsMgr.Type.Rectangle);
		}
	}

	public bool AskReview()
	{
		bool AskReview = false;
		// The first prompt comes at play_count 7 or more. Later prompts need (play_count - 7) to
		// be a multiple of 12, e.g. 19 or 31, and no review recorded for the current version.
		if (UserData.savedata.ask_rate_count == 0)
		{
			if (UserData.savedata.play_count >= 7)
			{
				AskReview = true;
			}
		}
		else
		{
			const int AdditionalReviewCount = 12;
			int count = UserData.savedata.play_count - 7;
			if (string.IsNullOrEmpty(UserData.savedata.reviewed_version))
			{
				if (count % AdditionalReviewCount == 0)
				{
					AskReview = true;
				}
			}
			else if (UserData.savedata.reviewed_version != Application.version)
			{
				if (count % AdditionalReviewCount == 0)
				{
					AskReview = true;
				}
			}
		}

		if (AskReview)
		{
			// Each prompt bumps ask_rate_count, so only the first uses the 7-play rule; accepting
			// stores the current version as reviewed, which stops prompts until the version
			// changes.
			SingletonMono<UserData>.I().Load();
			UserData.savedata.ask_rate_count++;
			SingletonMono<UserData>.I().Save();

			PlatformDialog.SetButtonLabel(TextData.rateItNow_Yes, TextData.rateItNow_No);
			PlatformDialog.Show(TextData.rateItNow, PlatformDialog.Type.OKCancel, () =>
			{
				SingletonMono<UserData>.I().Load();
				UserData.savedata.reviewed_version = Application.version;
				SingletonMono<UserData>.I().Save();

				URLSupport.JumpToReviewPage();
			}, () =>
			{
				// NOP
			});
		}

		// OnRetry reads this to skip the interstitial when a prompt was shown.
		return AskReview;
	}

	public void OnReview()
	{
		if (!m_State.Is(State.Main))
		{
			return;
		}
		Sound.player.Play("decide__DM-CGS-28");
		URLSupport.JumpToReviewPage();
		// Marks the current version reviewed, which stops AskReview prompts for this version.
		UserData.savedata.reviewed_version = Application.version;
		SingletonMono<UserData>.I().Save();
	}

	public void OnShop()
	{
		if (!m_State.Is(State.Main))
		{
			return;
		}
		// Taps are blocked while the shop scene loads.
		UISupport.SetCanvasRaycasterEnable(false);
		SceneLoader.LoadAsyncTransitionImmediately("Shop" );		// 回避するとメモリ不足になるのでトランジション無しでシーンを飛ばす
		Sound.player.Play("decide__DM-CGS-28");
	}
	//!< SNSを開く
	public void OnShare()
	{
		if (!m_State.Is(State.Main))
		{
			return;
		}
		if (!SingletonMono<ElnebexShare>.I().isCaptured)
		{
			return;
		}
		Sound.player.Play("decide__DM-CGS-28");
		string text = string.Empty;
		// The text is Japanese only for a Japanese system language and English otherwise, both
		// with the distance reached.
		if (Application.systemLanguage == SystemLanguage.Japanese)
		{
			uint migration_length = SingletonMono<UserData>.I().migration_length;
			text = string.Format("#Journey {0}まで到達したよ！", migration_length);
		}
		else
		{
			uint migration_length = SingletonMono<UserData>.I().migration_length;
			text = string.Format("I just reached {0} in #Journey ! yay !", migration_length);
		}
		SingletonMono<ElnebexShare>.I().Share(text);
	}

	public void OnAdsToGameContinue()
	{
		// Unlike the other handlers, this one has no Main-state check.
		m_TitleComp.StateChangeToContinue();
	}
	#endregion
}
