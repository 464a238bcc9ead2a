// Stands in for the Google Mobile Ads (AdMob) Unity plugin, GoogleMobileAds.Api: banner and interstitial ads that
// load when the device is online, show, close after a fixed time, and print what they did.
using System;
using StubSupport;

namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Top,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        Center
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);
        public static readonly AdSize MediumRectangle = new AdSize(300, 250);
        public static readonly AdSize SmartBanner = new AdSize(0, 0);

        public AdSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }

        public override string ToString()
        {
            return Width == 0 ? "smart" : Width + "x" + Height;
        }
    }

    public class AdRequest
    {
        AdRequest()
        {
        }

        public class Builder
        {
            /// <summary>
            /// The device id is ignored here; the plugin's builder adds it to the request's test
            /// devices.
            /// </summary>
            public Builder AddTestDevice(string deviceId)
            {
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    // What BannerView and InterstitialAd share: the ad unit, its loading and its events.
    public abstract class AdBase
    {
        internal const float LoadSeconds = 0.5f;
        internal readonly string m_AdUnitId;
        internal bool m_Loaded;
        internal bool m_Destroyed;
        int m_Request;

        internal AdBase(string adUnitId)
        {
            m_AdUnitId = adUnitId;
        }

        public event EventHandler<EventArgs> AdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
        public event EventHandler<EventArgs> AdOpened;
        public event EventHandler<EventArgs> AdClosing;
        public event EventHandler<EventArgs> AdClosed;
        /// <summary>
        /// AdLeftApplication is never raised in this stub; the plugin raises it when a tap on the
        /// ad leaves the app.
        /// </summary>
        public event EventHandler<EventArgs> AdLeftApplication;

        internal abstract string Kind { get; }

        /// <summary>
        /// The request is ignored here, and a load fails only when offline; the real SDK sends the
        /// request and can also fail when no ad fills it.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            int req = ++m_Request;
            m_Loaded = false;
            SdkRunner.After(LoadSeconds, () =>
            {
                if (m_Destroyed || req != m_Request)
                {
                    return;
                }
                if (SdkRunner.Online)
                {
                    m_Loaded = true;
                    SdkRunner.Print("[AdMob] " + Kind + " loaded (" + m_AdUnitId + ")");
                    OnLoaded();
                    SdkRunner.Raise(AdLoaded, h => h(this, EventArgs.Empty));
                }
                else
                {
                    SdkRunner.Print("[AdMob] " + Kind + " failed to load: Network Error");
                    AdFailedToLoadEventArgs args = new AdFailedToLoadEventArgs { Message = "Network Error" };
                    SdkRunner.Raise(AdFailedToLoad, h => h(this, args));
                }
            });
        }

        public void Destroy()
        {
            if (!m_Destroyed)
            {
                m_Destroyed = true;
                m_Loaded = false;
                SdkRunner.Print("[AdMob] " + Kind + " destroyed");
            }
        }

        internal virtual void OnLoaded()
        {
        }

        internal void RaiseOpened()
        {
            SdkRunner.Raise(AdOpened, h => h(this, EventArgs.Empty));
        }

        internal void RaiseClosed()
        {
            SdkRunner.Raise(AdClosing, h => h(this, EventArgs.Empty));
            SdkRunner.Raise(AdClosed, h => h(this, EventArgs.Empty));
        }
    }

    // A banner: shown where it is placed once loaded, unless hidden.
    public class BannerView : AdBase
    {
        readonly AdSize m_Size;
        readonly AdPosition m_Position;
        bool m_Hidden;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) : base(adUnitId)
        {
            m_Size = adSize;
            m_Position = position;
        }

        internal override string Kind
        {
            get { return "banner"; }
        }

        public void Show()
        {
            m_Hidden = false;
            if (m_Loaded && !m_Destroyed)
            {
                SdkRunner.Print("[AdMob] banner shown " + m_Size + " at " + m_Position);
            }
        }

        public void Hide()
        {
            if (!m_Hidden && m_Loaded && !m_Destroyed)
            {
                SdkRunner.Print("[AdMob] banner hidden " + m_Size + " at " + m_Position);
            }
            m_Hidden = true;
        }

        internal override void OnLoaded()
        {
            if (!m_Hidden)
            {
                SdkRunner.Print("[AdMob] banner shown " + m_Size + " at " + m_Position);
            }
        }
    }

    // A full-screen ad: one show per load; it closes after a fixed time.
    public class InterstitialAd : AdBase
    {
        internal const float ShowSeconds = 3.0f;

        public InterstitialAd(string adUnitId) : base(adUnitId)
        {
        }

        internal override string Kind
        {
            get { return "interstitial"; }
        }

        public bool IsLoaded()
        {
            return m_Loaded && !m_Destroyed;
        }

        public void Show()
        {
            if (!IsLoaded())
            {
                return;
            }
            m_Loaded = false;
            SdkRunner.Print("[AdMob] interstitial shown (" + m_AdUnitId + ")");
            RaiseOpened();
            // Here the ad closes itself after ShowSeconds; the real one closes when the user
            // dismisses it.
            SdkRunner.After(ShowSeconds, () =>
            {
                SdkRunner.Print("[AdMob] interstitial closed");
                RaiseClosed();
            });
        }
    }
}
