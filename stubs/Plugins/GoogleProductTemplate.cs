// Stand-in for the Android native plug-in's store product (the store is not available here).
public class GoogleProductTemplate {

	public string SKU { get; private set; }
	public string Title { get; private set; }
	public string OriginalJson { get; private set; }

	public GoogleProductTemplate(string sku) {
		SKU = sku;
		Title = sku;
		OriginalJson = "{\"productId\":\"" + sku + "\"}";
	}
}
