// Stand-in for the store's purchase dialog (the Android native plug-in's, not available here): the
// store answers a purchase on a later frame, never inside the call that asks for it.
using UnityEngine;

public class StoreDialog : MonoBehaviour {

	public BillingResult result;

	private void Update() {
		AndroidInAppPurchaseManager.RaiseProductPurchased(result);
		Destroy(gameObject);
	}
}
