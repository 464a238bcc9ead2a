/*
 * Implements ITracking on iOS by calling native functions that are linked into the app binary.
 * Each public method forwards its arguments unchanged to the matching nex8_ function. Native code
 * cannot keep a managed instance delegate. So GetOptOutUrl stores the caller's callback in a
 * static field and passes a static method marked MonoPInvokeCallback, which invokes the stored
 * callback once and clears it.
 */
using System.Runtime.InteropServices;
using AOT;
using UnityEngine;

namespace Nex8Tracking.Internal.Native.IOS
{
    internal class IOSTracking : ITracking
    {
        /// <summary>
        /// "__Internal" makes the runtime resolve these symbols from the app executable itself
        /// rather than from a separate library.
        /// </summary>
        [DllImport("__Internal")]
        private static extern void nex8_initializeTracker(string key);

        [DllImport("__Internal")]
        private static extern void nex8_setTrackingMode(int trackingMode);

        [DllImport("__Internal")]
        private static extern void nex8_optOutTracking();

        /// <summary>
        /// The signature the native side uses when it delivers the opt-out URL.
        /// </summary>
        internal delegate void NativeCallback(string url);
        [DllImport("__Internal")]
        private static extern void nex8_getOptOutUrl(NativeCallback callback);

        [DllImport("__Internal")]
        private static extern void nex8_openedApp();

        [DllImport("__Internal")]
        private static extern void nex8_startSession();

        [DllImport("__Internal")]
        private static extern void nex8_endSession();

        [DllImport("__Internal")]
        private static extern void nex8_displayedItems(string jsonString);

        [DllImport("__Internal")]
        private static extern void nex8_addedToShippingCart(string jsonString);

        [DllImport("__Internal")]
        private static extern void nex8_boughtItems(string jsonString);

        [DllImport("__Internal")]
        private static extern void nex8_registeredMember(string jsonString);

        [DllImport("__Internal")]
        private static extern void nex8_loggedIn(string jsonString);

        [DllImport("__Internal")]
        private static extern void nex8_pageView(string urlScheme);

        [DllImport("__Internal")]
        private static extern void nex8_searchedItems(string keyWord);

        [DllImport("__Internal")]
        private static extern void nex8_customEvent(string eventKey, string jsonString);

        public void InitializeTracker(string sdkKey)
        {
            nex8_initializeTracker(sdkKey);
        }

        public void SetTrackingMode(int trackingMode)
        {
            nex8_setTrackingMode(trackingMode);
        }

        public void OpenedApp()
        {
            nex8_openedApp();
        }

        public void OptOutTracking()
        {
            nex8_optOutTracking();
        }

        /// <summary>
        /// Static and shared by all instances, so only one request can be pending. A second
        /// GetOptOutUrl call before the reply replaces the first callback.
        /// </summary>
        private static System.Action<string> callback = null;
        public void GetOptOutUrl(System.Action<string> callback)
        {
            IOSTracking.callback = callback;
            // Under ahead-of-time compilation, native code can only call back into static methods
            // marked with MonoPInvokeCallback, hence the static relay below.
            nex8_getOptOutUrl(OptOutUrlCallback);
        }

        [MonoPInvokeCallback(typeof(NativeCallback))]
        private static void OptOutUrlCallback(string url)
        {
            if (callback != null)
            {
                callback(url);
                // Cleared after the first delivery, so a repeated native callback is ignored.
                callback = null;
            }
        }

        public void StartSession()
        {
            nex8_startSession();
        }

        public void EndSession()
        {
            nex8_endSession();
        }

        public void DisplayedItems(string jsonString)
        {
            nex8_displayedItems(jsonString);
        }

        public void AddedToShippingCart(string jsonString)
        {
            nex8_addedToShippingCart(jsonString);
        }

        public void BoughtItems(string jsonString)
        {
            nex8_boughtItems(jsonString);
        }

        public void RegisteredMember(string jsonString)
        {
            nex8_registeredMember(jsonString);
        }

        public void LoggedIn(string jsonString)
        {
            nex8_loggedIn(jsonString);
        }

        public void PageView(string urlScheme)
        {
            nex8_pageView(urlScheme);
        }

        public void SearchedItems(string keyWord)
        {
            nex8_searchedItems(keyWord);
        }

        public void CustomEvent(string eventKey, string jsonString)
        {
            nex8_customEvent(eventKey, jsonString);
        }
    }
}
