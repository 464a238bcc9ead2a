/*
 * Declares the calls a platform tracker has to accept: setup with an SDK key, tracking mode,
 * opt-out, session start and end, and event reports. Most reports take their data as a JSON
 * string, and the opt-out URL comes back through a callback.
 */
namespace Nex8Tracking.Internal.Native
{
    // The native tracker of the platform (Android plugin, iOS library).
    internal interface ITracking
    {
        void InitializeTracker(string sdkKey);
        void SetTrackingMode(int trackingMode);
        void OpenedApp();
        void OptOutTracking();
        void GetOptOutUrl(System.Action<string> callback);
        void StartSession();
        void EndSession();
        void DisplayedItems(string jsonString);
        void AddedToShippingCart(string jsonString);
        void BoughtItems(string jsonString);
        void RegisteredMember(string jsonString);
        void LoggedIn(string jsonString);
        void PageView(string urlScheme);
        void SearchedItems(string keyWord);
        void CustomEvent(string eventKey, string jsonString);
    }
}
