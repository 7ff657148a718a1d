// Stand-in for the Android native plug-in's billing result (the store is not available here).
public class BillingResult {

	public int Response { get; private set; }
	public string Message { get; private set; }
	public BillingPurchase Purchase { get; private set; }

	public bool IsSuccess {
		get { return Response == AndroidBillingClient.RESULT_OK; }
	}

	public BillingResult(int response, string message, BillingPurchase purchase) {
		Response = response;
		Message = message;
		Purchase = purchase;
	}
}
