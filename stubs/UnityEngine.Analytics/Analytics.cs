// Stands in for Unity Analytics (UnityEngine.Analytics.Analytics): each event sent is recorded in Analytics.Sent
// (a line "CustomEvent NAME k=v, ..." or "Transaction PRODUCT PRICE CURRENCY") and printed.
using System.Collections.Generic;
using System.Linq;
using StubSupport;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        NotInitialized,
        AnalyticsDisabled,
        TooManyItems,
        SizeLimitReached,
        TooManyRequests,
        InvalidData,
        UnsupportedPlatform
    }

    public static class Analytics
    {
        public static readonly List<string> Sent = new List<string>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string values = eventData == null ? "" : string.Join(", ", eventData.Select(kv => kv.Key + "=" + kv.Value));
            return Send("CustomEvent " + customEventName + " " + values);
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature, bool usingIAPService = false)
        {
            return Send("Transaction " + productId + " " + amount.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + currency);
        }

        static AnalyticsResult Send(string line)
        {
            line = line.TrimEnd();
            Sent.Add(line);
            SdkRunner.Print("[Analytics] " + line);
            // Always Ok in this stub, while Unity Analytics can return other results, such as
            // NotInitialized or TooManyItems.
            return AnalyticsResult.Ok;
        }
    }
}
