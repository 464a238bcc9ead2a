/*
 * Saves a screenshot under the app's persistent data folder and opens Android's share chooser with
 * a text and, if that screenshot exists, the image. CaptureScreenshot deletes any old file and
 * sets m_Requested. The engine writes the new file later, so isCaptured turns true only once the
 * file appears, and a Share called before then sends text only. Share builds an ACTION_SEND intent
 * through Unity's Java bridge and starts a chooser from the current activity.
 */
using System.IO;
using UnityEngine;

// テキストと最後のスクリーンショットを端末の共有シートで共有する（Android の ACTION_SEND インテント）
public class ElnebexShare : SingletonMono<ElnebexShare>
{
    const string ScreenshotFileName = "share_screenshot.png";
    const string ACTION_SEND = "android.intent.action.SEND";
    const string EXTRA_TEXT = "android.intent.extra.TEXT";
    const string EXTRA_STREAM = "android.intent.extra.STREAM";

    bool m_Requested = false;

    void Awake()
    {
        if (CheckAlreadyExists())
        {
            return;
        }
        DontDestroyOnLoad(gameObject);
    }

    string screenshotPath
    {
        get { return Path.Combine(Application.persistentDataPath, ScreenshotFileName); }
    }

    // エンジンは persistentDataPath からの相対パスに書き出す
    public void CaptureScreenshot()
    {
        // Deleting the old file keeps isCaptured from taking an earlier screenshot for this one.
        if (File.Exists(screenshotPath))
        {
            File.Delete(screenshotPath);
        }
        m_Requested = true;
        Application.CaptureScreenshot(ScreenshotFileName);
    }

    public bool isCaptured
    {
        get { return m_Requested && File.Exists(screenshotPath); }
    }

    public void Share(string text)
    {
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent");
        intent.Call<AndroidJavaObject>("setAction", ACTION_SEND);
        intent.Call<AndroidJavaObject>("putExtra", EXTRA_TEXT, text);
        if (isCaptured)
        {
            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uri = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + screenshotPath);
            intent.Call<AndroidJavaObject>("putExtra", EXTRA_STREAM, uri);
            intent.Call<AndroidJavaObject>("setType", "image/png");
        }
        else
        {
            intent.Call<AndroidJavaObject>("setType", "text/plain");
        }
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intent, "Share");
        activity.Call("startActivity", chooser);
    }
}
