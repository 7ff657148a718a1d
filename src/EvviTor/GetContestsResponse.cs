/*
 * Serializable payload listing extended contest infos.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetContestsResponse
    {
        public ContestInfoExtended[] ContestsInfo;



        public override string ToString()
        {
            string str = "[GetContestsResponse:\n";
            // Throws on a null ContestsInfo array or null entry; each entry's text is followed by
            // CRLF.
            foreach (ContestInfoExtended info in ContestsInfo)
            {
                str += info.ToString() + "\r\n";
            }
            str += "]";

            return str;
        }
    }
}
