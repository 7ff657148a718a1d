/*
 * Serializable payload listing CourseDesignExtendedInfo entries in a lowercase-named array.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetMyCourseDesignsListResponse
    {
        public CourseDesignExtendedInfo[] courseDesignsInfo;



        public override string ToString()
        {
            string str = "[GetMyCourseDesignsListResponse:\r\n";
            // A null courseDesignsInfo throws; otherwise each entry's text is appended followed by
            // CRLF.
            foreach (CourseDesignExtendedInfo info in courseDesignsInfo)
            {
                str += info.ToString() + "\r\n";
            }
            str += "]";

            return str;
        }
    }
}
