// Stands in for the nend Unity plugin (NendUnityPlugin.AD / NendUnityPlugin.Common): a banner component and the
// interstitial that load when the device is online, show, close after a fixed time, and print what they did.
using System;
using StubSupport;
using UnityEngine;

namespace NendUnityPlugin.Common
{
    public enum NendErrorCode
    {
        FailedAdRequest,
        FailedAdDownload
    }

    public class NendAdErrorEventArgs : EventArgs
    {
        public NendErrorCode ErrorCode { get; set; }
        public string Message { get; set; }
    }

    public enum NendAdInterstitialStatusCode
    {
        SUCCESS,
        INVALID_RESPONSE_TYPE,
        FAILED_AD_REQUEST,
        FAILED_AD_DOWNLOAD
    }

    public enum NendAdInterstitialShowResult
    {
        AD_SHOW_SUCCESS,
        AD_LOAD_INCOMPLETE,
        AD_REQUEST_INCOMPLETE,
        AD_DOWNLOAD_INCOMPLETE,
        AD_FREQUENCY_NOT_REACHABLE,
        AD_SHOW_ALREADY
    }

    public enum NendAdInterstitialClickType
    {
        DOWNLOAD,
        CLOSE,
        INFORMATION,
        EXIT
    }

    public class NendAdInterstitialLoadEventArgs : EventArgs
    {
        public NendAdInterstitialStatusCode StatusCode { get; set; }
        public string SpotId { get; set; }
    }

    public class NendAdInterstitialShowEventArgs : EventArgs
    {
        public NendAdInterstitialShowResult ShowResult { get; set; }
        public string SpotId { get; set; }
    }

    public class NendAdInterstitialClickEventArgs : EventArgs
    {
        public NendAdInterstitialClickType ClickType { get; set; }
        public string SpotId { get; set; }
    }
}

namespace NendUnityPlugin.AD
{
    using NendUnityPlugin.Common;

    // The banner view placed on a GameObject: it starts loading when enabled, shows once received unless hidden,
    // and retries a failed load after the refresh interval.
    public class NendAdBanner : MonoBehaviour
    {
        const float LoadSeconds = 0.5f;
        const float RetrySeconds = 60.0f;

        public bool automaticDisplay = true;    // the inspector setting: off, a loaded banner waits for Show()

        bool m_Requested;
        bool m_Loaded;
        bool m_Hidden;
        bool m_Destroyed;

        public event EventHandler AdLoaded;
        public event EventHandler AdReceived;
        public event EventHandler<NendAdErrorEventArgs> AdFailedToReceive;
        /// <summary>
        /// AdClicked and AdBacked are never raised here; the plugin raises them on a tap on the
        /// banner and on a return from the ad to the app.
        /// </summary>
        public event EventHandler AdClicked;
        public event EventHandler AdBacked;

        void OnEnable()
        {
            if (!m_Requested)
            {
                m_Requested = true;
                m_Hidden = !automaticDisplay;
                Load(LoadSeconds);
            }
        }

        void Load(float seconds)
        {
            SdkRunner.After(seconds, () =>
            {
                if (m_Destroyed || this == null)
                {
                    return;
                }
                if (SdkRunner.Online)
                {
                    bool first = !m_Loaded;
                    m_Loaded = true;
                    SdkRunner.Print("[nend] banner received (" + name + ")");
                    if (first)
                    {
                        SdkRunner.Raise(AdLoaded, h => h(this, EventArgs.Empty));
                    }
                    SdkRunner.Raise(AdReceived, h => h(this, EventArgs.Empty));
                    if (!m_Hidden)
                    {
                        SdkRunner.Print("[nend] banner shown (" + name + ")");
                    }
                }
                else
                {
                    SdkRunner.Print("[nend] banner failed to receive (" + name + ")");
                    // Every failure here is FailedAdRequest with a fixed message; the plugin can
                    // also report FailedAdDownload.
                    NendAdErrorEventArgs args = new NendAdErrorEventArgs { ErrorCode = NendErrorCode.FailedAdRequest, Message = "network unreachable" };
                    SdkRunner.Raise(AdFailedToReceive, h => h(this, args));
                    Load(RetrySeconds);
                }
            });
        }

        public void Show()
        {
            m_Hidden = false;
            if (m_Loaded && !m_Destroyed)
            {
                SdkRunner.Print("[nend] banner shown (" + name + ")");
            }
        }

        public void Hide()
        {
            if (!m_Hidden && m_Loaded && !m_Destroyed)
            {
                SdkRunner.Print("[nend] banner hidden (" + name + ")");
            }
            m_Hidden = true;
        }

        public void Destroy()
        {
            if (!m_Destroyed)
            {
                m_Destroyed = true;
                SdkRunner.Print("[nend] banner destroyed (" + name + ")");
            }
        }
    }

    // The interstitial: Load(apiKey, spotId), then Show(spotId) as often as wanted; the user closes it after a fixed time.
    public class NendAdInterstitial : MonoBehaviour
    {
        const float LoadSeconds = 0.5f;
        const float ShowSeconds = 3.0f;

        static NendAdInterstitial s_Instance;
        readonly System.Collections.Generic.HashSet<string> m_LoadedSpots = new System.Collections.Generic.HashSet<string>();
        bool m_Showing;

        public event EventHandler<NendAdInterstitialLoadEventArgs> AdLoaded;
        public event EventHandler<NendAdInterstitialClickEventArgs> AdClicked;
        public event EventHandler<NendAdInterstitialShowEventArgs> AdShown;

        public static NendAdInterstitial Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    GameObject go = new GameObject("NendAdInterstitial");
                    DontDestroyOnLoad(go);
                    s_Instance = go.AddComponent<NendAdInterstitial>();
                }
                return s_Instance;
            }
        }

        /// <summary>
        /// apiKey is ignored here; the plugin sends it with spotId to request the ad.
        /// </summary>
        public void Load(string apiKey, string spotId)
        {
            SdkRunner.After(LoadSeconds, () =>
            {
                if (this == null)
                {
                    return;
                }
                NendAdInterstitialLoadEventArgs args = new NendAdInterstitialLoadEventArgs { SpotId = spotId };
                if (SdkRunner.Online)
                {
                    m_LoadedSpots.Add(spotId);
                    args.StatusCode = NendAdInterstitialStatusCode.SUCCESS;
                    SdkRunner.Print("[nend] interstitial loaded (" + spotId + ")");
                }
                else
                {
                    args.StatusCode = NendAdInterstitialStatusCode.FAILED_AD_REQUEST;
                    SdkRunner.Print("[nend] interstitial failed to load (" + spotId + ")");
                }
                SdkRunner.Raise(AdLoaded, h => h(this, args));
            });
        }

        public void Show(string spotId)
        {
            NendAdInterstitialShowEventArgs args = new NendAdInterstitialShowEventArgs { SpotId = spotId };
            // Only AD_SHOW_ALREADY, AD_LOAD_INCOMPLETE and AD_SHOW_SUCCESS come from this stub;
            // the plugin can also report the other results, such as AD_FREQUENCY_NOT_REACHABLE
            // when the spot's show frequency isn't reached.
            if (m_Showing)
            {
                args.ShowResult = NendAdInterstitialShowResult.AD_SHOW_ALREADY;
            }
            else if (!m_LoadedSpots.Contains(spotId))
            {
                args.ShowResult = NendAdInterstitialShowResult.AD_LOAD_INCOMPLETE;
            }
            else
            {
                args.ShowResult = NendAdInterstitialShowResult.AD_SHOW_SUCCESS;
                m_Showing = true;
                SdkRunner.Print("[nend] interstitial shown (" + spotId + ")");
                // Here the ad closes itself after ShowSeconds and reports a CLOSE click; in the
                // plugin, AdClicked follows the user's own tap, whose type can also be DOWNLOAD or
                // INFORMATION.
                SdkRunner.After(ShowSeconds, () =>
                {
                    m_Showing = false;
                    SdkRunner.Print("[nend] interstitial closed (" + spotId + ")");
                    NendAdInterstitialClickEventArgs click = new NendAdInterstitialClickEventArgs { ClickType = NendAdInterstitialClickType.CLOSE, SpotId = spotId };
                    SdkRunner.Raise(AdClicked, h => h(this, click));
                });
            }
            SdkRunner.Raise(AdShown, h => h(this, args));
        }
    }
}
