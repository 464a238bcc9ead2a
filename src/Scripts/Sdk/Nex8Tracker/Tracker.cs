/*
 * The public tracking entry point, a lazily created singleton. It holds one ITracking obtained
 * from the factory and forwards each call to it. Item, Member and CustomParameter values are
 * turned into JSON strings before forwarding. BoughtItems wraps the order totals and the item
 * array into a single JSON object.
 */
using System.Collections.Generic;
using Nex8Tracking.Internal.Native;

namespace Nex8Tracking
{
    public sealed class Tracker
    {
        public enum Mode
        {
            Release,
            Debug
        };

        /// <summary>
        /// Set once by the constructor; every public method forwards through it.
        /// </summary>
        private Internal.Native.ITracking IMPL;

        private static Tracker instance = null;

        public static Tracker Instance
        {
            get
            {
                // Created on first access, which is also when the platform implementation gets
                // constructed.
                if (instance == null)
                {
                    instance = new Tracker();
                }
                return instance;
            }
        }

        private Tracker()
        {
            this.IMPL = TrackingInterfaceFactory.CreateTrackingInterface();
        }

        public void Initialize(string sdkKey)
        {
            this.IMPL.InitializeTracker(sdkKey);
        }

        public void SetTrackingMode(Mode mode)
        {
            // The enum is passed by position: Release as 0, Debug as 1.
            this.IMPL.SetTrackingMode((int) mode);
        }

        public void OpenedApp()
        {
            this.IMPL.OpenedApp();
        }

        public void OptOutTracking()
        {
            this.IMPL.OptOutTracking();
        }

        public void GetOptOutUrl(System.Action<string> callback)
        {
            this.IMPL.GetOptOutUrl(callback);
        }

        public void StartSession()
        {
            this.IMPL.StartSession();
        }

        public void EndSession()
        {
            this.IMPL.EndSession();
        }

        public void DisplayedItems(List<Item> items)
        {
            // An empty list sends "[]"; a null list throws when ConvertAll is called on it.
            IMPL.DisplayedItems(ToJsonObjectArray(items).ToJsonString());
        }

        public void AddedToShippingCart(List<Item> items)
        {
            IMPL.AddedToShippingCart(ToJsonObjectArray(items).ToJsonString());
        }

        public void BoughtItems(string order, double amountPrice, double discountPrice, double shippingPrice, double taxPrice, List<Item> items)
        {
            var jsonObject = new  Internal.Serialize.JsonObject();
            // The order id is written as a string, the four prices as numbers and the items as a
            // nested JSON array.
            jsonObject.Put("eo", order);
            jsonObject.Put("ez", amountPrice);
            jsonObject.Put("ed", discountPrice);
            jsonObject.Put("ef", shippingPrice);
            jsonObject.Put("et", taxPrice);
            jsonObject.Put("items", ToJsonObjectArray(items));

            IMPL.BoughtItems(jsonObject.ToJsonString());
        }

        public void RegisteredMember(Member member)
        {
            IMPL.RegisteredMember(member.ToJsonString());
        }

        public void LoggedIn(Member member)
        {
            IMPL.LoggedIn(member.ToJsonString());
        }

        public void PageView(string urlScheme)
        {
            IMPL.PageView(urlScheme);
        }

        public void SearchedItems(string keyWord)
        {
            IMPL.SearchedItems(keyWord);
        }

        public void CustomEvent(string eventKey, List<CustomParameter> items)
        {
            if (items == null)
            {
                // A null list is forwarded as an empty string rather than "[]".
                IMPL.CustomEvent(eventKey, string.Empty);
            }
            else
            {
                IMPL.CustomEvent(eventKey, ToJsonObjectArray<CustomParameter>(items).ToJsonString());
            }
        }

        /// <summary>
        /// ConvertAll with an identity upcast turns a List&lt;T&gt; into a List&lt;JsonObject&gt;.
        /// List&lt;T&gt; itself cannot be passed where List&lt;JsonObject&gt; is expected.
        /// </summary>
        private static Internal.Serialize.JsonObjectArray ToJsonObjectArray<T>(List<T> list) where T : Internal.Serialize.JsonObject
        {
           return new Internal.Serialize.JsonObjectArray(list.ConvertAll(c => ToJsonObject(c)));
        }

        private static Internal.Serialize.JsonObject ToJsonObject<T>(T c) where T : Internal.Serialize.JsonObject
        {
            // An upcast only; the same object is returned.
            return c;
        }
    }
}
