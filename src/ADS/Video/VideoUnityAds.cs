/*
 * Keeps one Unity Ads instance alive across scenes, starts the SDK in Start with the Android game
 * id, and plays either a plain video or the rewarded placement. Every play request reports back
 * through onFinish. It reports false when the SDK is not ready, and otherwise reports whether the
 * viewer watched to the end.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class VideoUnityAds : SingletonMono<VideoUnityAds>
{
	[SerializeField]
	string AndroidGameID = "YOUR_UNITYADS_ANDROID_GAME_ID";

	// 報酬付き動画のプレースメント
	const string RewardedPlacementID = "rewardedVideo";

	void Awake()
	{
		// このクラスのインスタンスが他に無いかチェック
		if (this != Instance) {
			// 他に存在するならGameObjectを破棄する
			DestroyOnAwake();
			return;
		}

		// Sceneをまたいでも破棄しない
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		// Without Initialize, isInitialized stays false, so IsRewardedReady and every Play report
		// not ready.
		if (string.IsNullOrEmpty(AndroidGameID) || AndroidGameID == "unused") {
			return;
		}
		Advertisement.Initialize(AndroidGameID);
	}

	/// <summary>
	/// 報酬付き動画の再生可能チェック
	/// </summary>
	public bool IsRewardedReady()
	{
		return Advertisement.isInitialized && Advertisement.IsReady(RewardedPlacementID);
	}

	/// <summary>
	/// スキップ可能な動画広告を再生（onFinish: 最後まで見たか。null可）
	/// </summary>
	public void PlayVideoSimple(System.Action<bool> onFinish)
	{
		// Passes null as the placement id instead of the rewarded placement.
		Play(null, onFinish);
	}

	/// <summary>
	/// 報酬付き動画広告を再生（onFinish: 最後まで見たか）
	/// </summary>
	public void PlayVideoRewarded(System.Action<bool> onFinish)
	{
		Play(RewardedPlacementID, onFinish);
	}

	void Play(string placementId, System.Action<bool> onFinish)
	{
		// When not ready, onFinish(false) is called synchronously, before Play returns.
		if (!Advertisement.isInitialized || !Advertisement.IsReady(placementId)) {
			Debug.Log("UnityAds is not ready yet.");
			if (onFinish != null) {
				onFinish(false);
			}
			return;
		}

		ShowOptions options = new ShowOptions();
		options.resultCallback = (ShowResult result) => {
			if (onFinish != null) {
				// Only Finished counts as watched, so Skipped and Failed both give false.
				onFinish(result == ShowResult.Finished);
			}
		};
		Advertisement.Show(placementId, options);
	}
}
