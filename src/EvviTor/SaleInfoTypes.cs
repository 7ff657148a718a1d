/*
 * Two sale views, own sales at zero and own purchases at one.
 */
namespace EvviTor
{
	public enum SaleInfoTypes
	{
		MySales = 0,
		MyPurchases = 1
	}
}
