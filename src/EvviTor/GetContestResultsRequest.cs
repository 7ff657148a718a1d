/*
 * Serializable payload: contest id, three include flags for pedigree and pictures, and a filter.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetContestResultsRequest
    {
        public long ContestId;
        public bool IncludePedigree;
        public bool IncludePortraitPicture;
        public bool IncludePreviewPicture;
        public ResultSetFilter Filter;
    }
}
