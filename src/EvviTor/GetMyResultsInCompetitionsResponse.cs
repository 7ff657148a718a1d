/*
 * Serializable payload of extended competition result rows.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetMyResultsInCompetitionsResponse
    {
        public CompetitionResultExtended[] Results;



        public override string ToString()
        {
            string str = "[GetMyResultsInCompetitionsResponse \r\n";
            // Rows are read as CompetitionResult; a null Results array throws, and each row ends
            // with CRLF.
            foreach (CompetitionResult result in Results)
            {
                str += result.ToString() + "\r\n";
            }
            str += "]";

            return str;
        }
    }
}
