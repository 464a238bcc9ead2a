using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class ElnebexAnalytics : SingletonMono<ElnebexAnalytics> {

	static public void CustomEvent(string name, IDictionary<string, object> option) {
#if UNITY_EDITOR
		return;
#else
		Analytics.CustomEvent(name, option);
#endif
	}

	static public void Transaction(string product_id, decimal price, string currency, string receiptPurchaseData, string signature=null) {
#if UNITY_EDITOR
		return;
#else
		Analytics.Transaction(product_id, price, currency, receiptPurchaseData, signature);
#endif
	}
}
