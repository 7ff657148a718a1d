/*
 * Serializable payload: horse ids to ignore, a filter, and a preview flag.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetMySportHorsesInfoRequest
    {
        public string[] horseIdsToIgnore;
        public ResultSetFilter Filter;
        public bool includePreviewBytes;
    }
}
