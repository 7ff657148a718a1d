/// <summary>
/// Life stages of the horses, in years.
/// </summary>
public static class configPony {

	/// <summary>
	/// A horse older than this is no longer a colt: the age at which Horse can breed.
	/// </summary>
	public const float coltAge = 3.5f;
}
