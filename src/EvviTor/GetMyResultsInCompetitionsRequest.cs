/*
 * Serializable payload: integer course design type, a result filter, and a preview flag.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetMyResultsInCompetitionsRequest
    {
        public int CourseDesignType;
        public ResultSetFilter Filter;
        public bool IncludePreviewBytes;
    }
}
