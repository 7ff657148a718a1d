/*
 * Serializable payload holding one course design Id string.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetMyRatingForCourseDesignRequest
    {
        public string Id;
    }
}
