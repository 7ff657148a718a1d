/*
 * Serializable payload: competition id and a result set filter.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetCompetitionResultsRequest
    {
        public long CompetitionId;
        public ResultSetFilter Filter;
    }
}
