// Stand-in for the Android native plug-in's billing client (the store is not available here).
using System.Collections.Generic;
using UnityEngine;

public class AndroidBillingClient {

	public const int RESULT_OK = 0;
	public const int RESULT_USER_CANCELED = 1;
	public const int RESULT_BILLING_UNAVAILABLE = 3;

	private readonly List<string> skus = new List<string>();
	private bool approvePurchases;

	public bool IsConnected { get; private set; }

	public BillingInventory Inventory { get; private set; }

	public AndroidBillingClient() {
		Inventory = new BillingInventory();
	}

	/// <summary>
	/// For tests only: makes the next purchases succeed, as if the store had been paid.
	/// </summary>
	public void ApprovePurchases(bool approve) {
		approvePurchases = approve;
	}

	public void AddProduct(string sku) {
		skus.Add(sku);
	}

	public void Connect() {
		IsConnected = true;
		AndroidInAppPurchaseManager.RaiseBillingSetupFinished(new BillingResult(RESULT_OK, "Setup successful.", null));
	}

	public void RetrieveProducDetails() {
		Inventory.Products.Clear();
		foreach (string sku in skus) {
			Inventory.Products.Add(new GoogleProductTemplate(sku));
		}
		AndroidInAppPurchaseManager.RaiseRetrieveProductsFinished(new BillingResult(RESULT_OK, "Inventory refresh done.", null));
	}

	public void Purchase(string sku) {
		StoreDialog dialog = new GameObject("StoreDialog").AddComponent<StoreDialog>();
		dialog.result = approvePurchases ? new BillingResult(RESULT_OK, "Purchase successful.", new BillingPurchase(sku))
			: new BillingResult(RESULT_BILLING_UNAVAILABLE, "Billing is not available: the purchase was not paid.", null);
	}
}
