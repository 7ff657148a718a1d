/*
 * Same shape as GetMyCourseDesignsListResponse, but it holds CourseDesignExtendedInfo2 entries.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetMyCourseDesignsListResponse2
    {
        public CourseDesignExtendedInfo2[] courseDesignsInfo;



        public override string ToString()
        {
            string str = "[GetMyCourseDesignsListResponse2:\r\n";
            // A null courseDesignsInfo throws; otherwise each entry's text is appended followed by
            // CRLF.
            foreach (CourseDesignExtendedInfo2 info in courseDesignsInfo)
            {
                str += info.ToString() + "\r\n";
            }
            str += "]";

            return str;
        }
    }
}
