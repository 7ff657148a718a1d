/*
 * Serializable payload of one competition id and its result rows.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetCompetitionResultsResponse
    {
        public long CompetitionId;
        public CompetitionResult[] Results;



        public override string ToString()
        {
            string str = string.Format("[GetCompetitionResultsResponse CompetitionId={0}\r\n", CompetitionId);
            // Results must be non-null, and so must each row; each row's text is appended followed
            // by CRLF.
            foreach (CompetitionResult result in Results)
            {
                str += result.ToString() + "\r\n";
            }
            str += "]";

            return str;
        }
    }
}
