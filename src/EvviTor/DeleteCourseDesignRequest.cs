/*
 * Serializable payload: a course design id string and a reason string.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class DeleteCourseDesignRequest
    {
        public string Id;
        public string reason;
    }
}
