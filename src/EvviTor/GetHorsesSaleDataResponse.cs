/*
 * Serializable payload holding an array of HorseSaleData entries.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetHorsesSaleDataResponse
    {
        public HorseSaleData[] SaleData;



        public override string ToString()
        {
            string str = "[GetHorsesSaleDataResponse SaleData=";
            // Each entry is preceded by LF with no trailing newline; a null SaleData array or null
            // entry throws.
            foreach (HorseSaleData data in SaleData)
            {
                str += "\n" + data.ToString();
            }
            str += "]";

            return str;
        }
    }
}
