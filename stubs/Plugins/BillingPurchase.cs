// Stand-in for the Android native plug-in's purchase receipt (the store is not available here).
using System;

public class BillingPurchase {

	public string SKU { get; private set; }
	public string OrderId { get; private set; }
	public string Signature { get; private set; }
	public string Token { get; private set; }

	public BillingPurchase(string sku) {
		SKU = sku;
		OrderId = Guid.NewGuid().ToString();
		Signature = "";
		Token = Guid.NewGuid().ToString();
	}
}
