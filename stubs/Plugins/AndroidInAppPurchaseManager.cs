// Stand-in for the Android native plug-in's in-app billing (the store is not available here): it
// connects and lists the products the game adds, and every purchase is refused as unpaid. Only a
// test's own call to AndroidBillingClient.ApprovePurchases may make a purchase succeed.
using System;

public static class AndroidInAppPurchaseManager {

	public static event Action<BillingResult> ActionBillingSetupFinished;
	public static event Action<BillingResult> ActionProductPurchased;
	public static event Action<BillingResult> ActionRetrieveProducsFinished;

	public static readonly AndroidBillingClient Client = new AndroidBillingClient();

	internal static void Raise(Action<BillingResult> handler, BillingResult result) {
		if (handler != null) {
			handler(result);
		}
	}

	internal static void RaiseBillingSetupFinished(BillingResult result) {
		Raise(ActionBillingSetupFinished, result);
	}

	internal static void RaiseProductPurchased(BillingResult result) {
		Raise(ActionProductPurchased, result);
	}

	internal static void RaiseRetrieveProductsFinished(BillingResult result) {
		Raise(ActionRetrieveProducsFinished, result);
	}
}
