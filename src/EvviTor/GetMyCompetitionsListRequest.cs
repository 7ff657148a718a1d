/*
 * Serializable payload: integer course design type, a CompetitionStates value, a filter, and a
 * preview flag.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetMyCompetitionsListRequest
    {
        public int CourseDesignType;
        public CompetitionStates State;
        public ResultSetFilter Filter;
        public bool IncludePreviewBytes;
    }
}
