/*
 * Serializable payload: a course design id and a CourseDesignRating object.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetMyRatingForCourseDesignResponse
    {
        public string CourseDesignId;
        public CourseDesignRating RatingInfo;
    }
}
