/*
 * Serializable payload listing extended competition infos.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetCompetitionsICanPlayListResponse
    {
        public CompetitionInfoExtended[] CompetitionsInfo;



        public override string ToString()
        {
            string str = "[GetCompetitionsICanPlayListResponse:\n";
            // A null CompetitionsInfo array or null element throws here; otherwise each entry ends
            // with CRLF after the header's LF.
            foreach (CompetitionInfoExtended info in CompetitionsInfo)
            {
                str += info.ToString() + "\r\n";
            }
            str += "]";

            return str;
        }
    }
}
