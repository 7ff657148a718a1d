/*
 * Serializable payload wrapping one InAppPurchaseInfo; ToString embeds that object's own text, or
 * nothing when it is null.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class DoInAppPurchaseRequest
    {
        public InAppPurchaseInfo InAppPurchase;



        public override string ToString()
        {
            return string.Format("[DoInAppPurchaseRequest InAppPurchase={0}]", InAppPurchase);
        }
    }
}
