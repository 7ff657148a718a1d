/*
 * Serializable payload wrapping one extended competition info object.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetCompetitionInfoResponse
    {
        public CompetitionInfoExtended CompetitionInfo;



        public override string ToString()
        {
            string str = "[GetCompetitionInfoResponse:\n";
            // Concatenation turns a null CompetitionInfo into empty text instead of throwing.
            str += this.CompetitionInfo + "\r\n";

            str += "]";
            return str;
        }
    }
}
