/*
 * Loads scenes asynchronously through one persistent instance, holding each load at Unity's 0.9
 * progress mark until activation is allowed. Each Load method marks the loader busy and starts a
 * coroutine. That coroutine either releases activation itself or waits for ActivateScene or
 * TransScene to do it, then marks the loader idle once the scene is done.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using System.Collections;


public class SceneLoader : SingletonMono<SceneLoader>
{
    public static readonly float FADE_SECTIME = 0.667f;

    private bool isFading = false;

    public enum Op
    {
        Nop,
        SceneTransition,
    }
    private Op operation = Op.Nop;

    /// <summary>
    /// False from the moment a Load method is called until its coroutine sees the scene finish,
    /// including any time spent waiting for activation.
    /// </summary>
    public static bool isStable
    {
        get { return Instance.operation == Op.Nop; }
    }

	private AsyncOperation async_ope = null;

	/// <summary>
	/// Rescales Unity's progress, which stops at 0.9 while activation is held, to the range 0 to 1:
	/// 0.45 gives 0.5 and 0.9 gives 1. Reports 1 before any load has started.
	/// </summary>
	public static float loadProgress {
		get {
			return Instance.async_ope != null ? Mathf.Min(Instance.async_ope.progress / 0.9f, 1f) : 1f;
		}
	}

	public static bool isLoaded {
		get {return loadProgress >= 1f;}
	}
	
	/// <summary>
	/// Releases activation of the latest load at once; a load must have been started first.
	/// </summary>
	public static void TransScene()
	{
		Instance.async_ope.allowSceneActivation = true;
	}

	public void Awake()
	{
		if (this.CheckAlreadyExists()) {
			return;
		}

        // 死なない
        DontDestroyOnLoad(this.gameObject);
	}

	/// <summary>
	/// Does nothing until the held load reports 0.9, so it can be called every frame until the
	/// scene switches.
	/// </summary>
	public static void ActivateScene()
	{
		if (Instance.async_ope == null) {
			return;
		}

		if (isLoaded) {
			Instance.async_ope.allowSceneActivation = true;
		}
	}



    // 直接切り替える かつ裏でロード処理がかかる（CutOut切り替えに使用）
    public static void LoadAsync(string scene)
    {
        if (Instance.operation == Op.SceneTransition)
        {
            // 移行中
            Debug.LogError("シーンの移行中にフェード処理が変更されました.");
        }

        // 先にセットしないと初回フレームのUpdateが走ってしまう
        Instance.operation = Op.SceneTransition;

        Instance.StartCoroutine(Instance.TransScene(scene, false));
    }


    // フェードを介さずに直接切り替える
    public static void LoadAsyncTransitionImmediately(string scene)
    {
        if (Instance.operation == Op.SceneTransition)
        {
            // 移行中
            Debug.LogError("シーンの移行中にフェード処理が変更されました.");
        }

        // 先にセットしないと初回フレームのUpdateが走ってしまう
        Instance.operation = Op.SceneTransition;

        Instance.StartCoroutine(Instance.TransScene(scene, true));
    }

    // Note : ロード中に別々のシーンを読みにいくと壊れる
    private IEnumerator TransScene(string scene, bool transition_imm)
    {
        // Waits for an unfinished earlier load to reach its hold point before starting this one.
        if (async_ope != null) 
		{
			if(!async_ope.isDone)
			{
				while (async_ope.progress < 0.9f) yield return 0;
			}
        }
        
        async_ope = SceneManager.LoadSceneAsync(scene, LoadSceneMode.Single);
		async_ope.allowSceneActivation = false;

        while (async_ope.progress < 0.9f) yield return 0;

        // Otherwise activation stays held and the loader stays busy until ActivateScene or
        // TransScene is called.
        if (transition_imm)
		{
			async_ope.allowSceneActivation = true;
		}

		// 完了待ち
        while (!async_ope.isDone) yield return 0;
        operation = Op.Nop;
    }



	// 直接切り替える かつ裏でロード処理がかかる（CutOut切り替えに使用）
	public static void LoadAdditiveAsync(string scene)
	{
		if (Instance.operation == Op.SceneTransition)
		{
			// 移行中
			Debug.LogError("シーンの移行中にフェード処理が変更されました.");
		}
		
		// 先にセットしないと初回フレームのUpdateが走ってしまう
		Instance.operation = Op.SceneTransition;
		
		Instance.StartCoroutine(Instance.TransSceneAdditive(scene, false));
	}
	
	
	// フェードを介さずに直接切り替える
	public static void LoadAdditiveAsyncTransitionImmediately(string scene)
	{
		if (Instance.operation == Op.SceneTransition)
		{
			// 移行中
			Debug.LogError("シーンの移行中にフェード処理が変更されました.");
		}
		
		// 先にセットしないと初回フレームのUpdateが走ってしまう
		Instance.operation = Op.SceneTransition;
		
		Instance.StartCoroutine(Instance.TransSceneAdditive(scene, true));
	}
	
	// Note : ロード中に別々のシーンを読みにいくと壊れる
	// 加算読み込みに変更した
	private IEnumerator TransSceneAdditive(string scene, bool transition_imm)
	{
		// Unlike the single-mode coroutine, this starts at once without waiting for an earlier
		// load.
		async_ope = SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
		async_ope.allowSceneActivation = false;
		
		while (async_ope.progress < 0.9f) yield return 0;
		
		if (transition_imm)
		{
			async_ope.allowSceneActivation = true;
		}
		
		// 完了待ち
		while (!async_ope.isDone) yield return 0;
		operation = Op.Nop;
	}



	public static void Unload(string scene)
	{
		SceneManager.UnloadScene(scene);
	}
}
