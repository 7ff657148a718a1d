/// <summary>
/// Course design ratings, sent as the rating number (1 to 5 stars).
/// </summary>
public static class CourseDesignRatings {
	public const int AdvancedQuality = 4;
}
