/*
 * Supplies the ITracking implementation that Tracker uses. CreateTrackingInterface returns an
 * AndroidTracking on every call, whatever the platform. The nested Stub class writes each call and
 * its arguments to Debug.Log instead of forwarding them.
 */
using UnityEngine;

namespace Nex8Tracking.Internal.Native
{
    internal class TrackingInterfaceFactory
    {
        /// <summary>
        /// A new instance is created per call. Tracker calls this once, from its private
        /// constructor. Constructing AndroidTracking also creates the Java plugin object.
        /// </summary>
        internal static ITracking CreateTrackingInterface()
        {
            return new Android.AndroidTracking();
        }

        private class Stub : ITracking
        {
            public void InitializeTracker(string sdkKey)
            {
                Debug.Log("InitializeTracker: " + sdkKey);
            }

            public void SetTrackingMode(int trackingMode)
            {
                Debug.Log("SetTrackingMode: " + trackingMode);
            }

            public void OpenedApp()
            {
                Debug.Log("OpenedApp");
            }

            public void OptOutTracking()
            {
                Debug.Log("OptOutTracking");
            }

            public void GetOptOutUrl(System.Action<string> callback)
            {
                // The callback is never invoked here, so a caller waiting for the URL receives
                // nothing.
                Debug.Log("GetOptOutUrl");
            }

            public void StartSession()
            {
                Debug.Log("StartSession");
            }

            public void EndSession()
            {
                Debug.Log("EndSession");
            }

            public void DisplayedItems(string jsonString)
            {
                Debug.Log("DisplayedItems: " + jsonString);
            }

            public void AddedToShippingCart(string jsonString)
            {
                Debug.Log("AddedToShippingCart: " + jsonString);
            }

            public void BoughtItems(string jsonString)
            {
                Debug.Log("BoughtItems: " + jsonString);
            }

            public void RegisteredMember(string jsonString)
            {
                Debug.Log("RegisteredMember: " + jsonString);
            }

            public void LoggedIn(string jsonString)
            {
                Debug.Log("LoggedIn: " + jsonString);
            }

            public void PageView(string urlScheme)
            {
                Debug.Log("PageView: " + urlScheme);
            }

            public void SearchedItems(string keyWord)
            {
                Debug.Log("SearchedItems: " + keyWord);
            }

            public void CustomEvent(string eventKey, string jsonString)
            {
                // The key and the parameters are written as two separate log lines.
                Debug.Log("CustomEvent_eventKey: " + eventKey);
                Debug.Log("CustomEvent_params: " + jsonString);
            }
        }
    }
}
