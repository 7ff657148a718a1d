/*
 * Serializable payload of one contest id and its result rows.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetContestResultsResponse
    {
        public long ContestId;
        public ContestResult[] Results;



        public override string ToString()
        {
            string str = string.Format("[GetContestResultsResponse ContestId={0}\r\n", ContestId);
            // Requires a non-null Results array with non-null rows; each row's text is followed by
            // CRLF.
            foreach (ContestResult result in Results)
            {
                str += result.ToString() + "\r\n";
            }
            str += "]";

            return str;
        }
    }
}
