// Stands in for Unity Ads 1.x/2.x (UnityEngine.Advertisements): after Initialize the ads are ready while the device
// is online; Show plays one and reports Finished to the ShowOptions callback after a fixed time.
using System;
using StubSupport;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        const float VideoSeconds = 5.0f;
        static string s_GameId;

        public static bool isInitialized
        {
            get { return s_GameId != null; }
        }

        public static bool isShowing { get; private set; }

        public static void Initialize(string gameId, bool testMode = false)
        {
            s_GameId = gameId;
            isShowing = false;
            SdkRunner.Print("[UnityAds] initialized " + gameId);
        }

        /// <summary>
        /// Readiness ignores placementId here, while Unity Ads tracks it per placement.
        /// </summary>
        public static bool IsReady(string placementId = null)
        {
            return isInitialized && !isShowing && SdkRunner.Online;
        }

        public static void Show(string placementId = null, ShowOptions options = null)
        {
            Action<ShowResult> callback = options != null ? options.resultCallback : null;
            string placement = placementId ?? "defaultVideoAndPictureZone";
            if (!IsReady(placementId))
            {
                SdkRunner.Print("[UnityAds] not ready (" + placement + ")");
                if (callback != null)
                {
                    callback(ShowResult.Failed);
                }
                return;
            }
            isShowing = true;
            SdkRunner.Print("[UnityAds] video shown (" + placement + ")");
            // Always reports Finished after VideoSeconds, while the real SDK can also report
            // Skipped or Failed.
            SdkRunner.After(VideoSeconds, () =>
            {
                isShowing = false;
                SdkRunner.Print("[UnityAds] video finished (" + placement + ")");
                if (callback != null)
                {
                    callback(ShowResult.Finished);
                }
            });
        }
    }
}
