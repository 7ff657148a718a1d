/*
 * Serializable paging request: design type, search text, sort type, page index, rows per page, and
 * a preview flag.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetMyCourseDesignsListRequest
    {
        public int CourseDesignType;
        public string SearchString;
        public int SortType;
        public int PageIndex;
        public int NumRowsPerPage;
        public bool IncludePreviewBytes;
    }
}
