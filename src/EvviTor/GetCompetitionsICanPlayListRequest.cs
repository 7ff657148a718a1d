/*
 * Serializable payload: horse id, integer course design type, filter, and preview flag.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetCompetitionsICanPlayListRequest
    {
        public string HorseId;
        public int CourseDesignType;
        public ResultSetFilter Filter;
        public bool IncludePreviewBytes;
    }
}
