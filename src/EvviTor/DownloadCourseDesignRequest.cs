/*
 * Serializable payload holding only a course design id as a string.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class DownloadCourseDesignRequest
    {
        public string Id;
    }
}
