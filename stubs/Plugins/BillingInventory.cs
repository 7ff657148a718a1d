// Stand-in for the Android native plug-in's billing inventory (the store is not available here).
using System.Collections.Generic;

public class BillingInventory {

	public readonly List<GoogleProductTemplate> Products = new List<GoogleProductTemplate>();
}
