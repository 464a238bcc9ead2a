/*
 * Implements ITracking on Android by forwarding each call to a Java plugin object through Unity's
 * Java bridge. The constructor creates the plugin instance. InitializeTracker hands the plugin the
 * current Unity activity together with the key. The event methods pass their JSON strings through
 * unchanged. GetOptOutUrl wraps the C# callback in an AndroidJavaProxy that the Java side calls
 * back.
 */
using UnityEngine;

namespace Nex8Tracking.Internal.Native.Android
{
    internal class AndroidTracking : ITracking
    {
        /// <summary>
        /// The Java class whose static currentActivity field supplies the activity passed at
        /// initialization.
        /// </summary>
        private const string UnityPlayerClassName = "com.unity3d.player.UnityPlayer";
        private const string Nex8TrackingUnityPluginClassName = "net.nex8.tracking.unity.Tracker";

        /// <summary>
        /// Created once in the constructor; every method calls through this same Java object.
        /// </summary>
        private AndroidJavaObject plugin;

        internal AndroidTracking()
        {
            this.plugin = new AndroidJavaObject(Nex8TrackingUnityPluginClassName);
        }

        public void InitializeTracker(string sdkKey)
        {
            var unityPlayerClass = new AndroidJavaClass(UnityPlayerClassName);
            // A new AndroidJavaClass handle is made on each InitializeTracker call to read the
            // activity.
            var activity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");

            this.plugin.Call("initializeTracker", activity, sdkKey);
        }

        public void SetTrackingMode(int trackingMode)
        {
            this.plugin.Call("setTrackingMode", trackingMode);
        }

        public void OpenedApp()
        {
            this.plugin.Call("openedApp");
        }

        public void OptOutTracking()
        {
            this.plugin.Call("optOutTracking");
        }

        public void GetOptOutUrl(System.Action<string> callback)
        {
            // A fresh proxy per request carries the C# callback into Java.
            this.plugin.Call("getOptOutUrl", new OptOutUrlCallback(callback));
        }

        public void StartSession()
        {
            this.plugin.Call("startSession");
        }

        public void EndSession()
        {
            this.plugin.Call("endSession");
        }

        public void DisplayedItems(string jsonString)
        {
            this.plugin.Call("displayedItems", jsonString);
        }

        public void AddedToShippingCart(string jsonString)
        {
            this.plugin.Call("addedToShippingCart", jsonString);
        }

        public void BoughtItems(string jsonString)
        {
            this.plugin.Call("boughtItems", jsonString);
        }

        public void RegisteredMember(string jsonString)
        {
            this.plugin.Call("registeredMember", jsonString);
        }

        public void LoggedIn(string jsonString)
        {
            this.plugin.Call("loggedIn", jsonString);
        }

        public void PageView(string urlScheme)
        {
            this.plugin.Call("pageView", urlScheme);
        }

        public void SearchedItems(string keyWord)
        {
            this.plugin.Call("searchedItems", keyWord);
        }

        public void CustomEvent(string eventKey, string jsonString)
        {
            this.plugin.Call("customEvent", eventKey, jsonString);
        }
    }

    /// <summary>
    /// The proxy implements the named Java interface. Unity dispatches Java calls to C# methods by
    /// name, so onGetOptoutUrl must match the interface method's spelling exactly.
    /// </summary>
    internal class OptOutUrlCallback : AndroidJavaProxy
    {
        /// <summary>
        /// The "$" names the nested Callback interface inside the Java Nex8Tracker class.
        /// </summary>
        private const string Nex8TrackerCallbackClassName = "net.nex8.tracking.android.Nex8Tracker$Callback";
        private System.Action<string> callback;

        public OptOutUrlCallback(System.Action<string> callback) : base(Nex8TrackerCallbackClassName)
        {
            this.callback = callback;
        }

        private void onGetOptoutUrl(string url)
        {
            if (this.callback != null)
            {
                this.callback(url);
                // Cleared after the first delivery, so any later call on this proxy does nothing;
                // a null callback is never invoked.
                this.callback = null;
            }
        }
    }
}
