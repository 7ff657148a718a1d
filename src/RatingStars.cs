/// <summary>
/// A rating of 0 stars gives no rating.
/// </summary>
public static class RatingStars {
	public const int NoRating = 0;
}
