/*
 * Lists sales instead of purchases; the switch comes before the delayed first load.
 */
using UnityEngine;

public class ListSalesMenuScript : ListPurchasesMenuScript
{
    private void Start()
    {
        base.Start();
        saleInfoType = EvviTor.SaleInfoTypes.MySales;
    }

}
