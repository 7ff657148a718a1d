/*
 * Serializable payload wrapping one extended contest info object.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetContestInfoResponse
    {
        public ContestInfoExtended ContestInfo;



        public override string ToString()
        {
            string str = "[GetContestInfoResponse:\n";
            // Unlike plain concatenation, this explicit ToString call throws when ContestInfo is
            // null.
            str += this.ContestInfo.ToString() + "\r\n";

            str += "]";
            return str;
        }
    }
}
