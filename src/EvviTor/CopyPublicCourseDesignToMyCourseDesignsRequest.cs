/*
 * Serializable payload holding a public course design id as a string.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class CopyPublicCourseDesignToMyCourseDesignsRequest
    {
        public string PublicCourseDesignId;
    }
}
