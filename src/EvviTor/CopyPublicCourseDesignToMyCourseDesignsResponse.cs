/*
 * Serializable payload holding one course design id string.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class CopyPublicCourseDesignToMyCourseDesignsResponse
    {
        public string MyCourseDesignId;



        /// <summary>
        /// A null id concatenates as empty text, giving "MyCourseDesignId=]" at the end.
        /// </summary>
        public override string ToString()
        {
            return "[CopyPublicCourseDesignToMyCourseDesignsResponse MyCourseDesignId=" + MyCourseDesignId + "]";
        }
    }
}
