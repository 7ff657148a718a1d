/// <summary>
/// The four feet, front pair first, then rear; FrontLeft is zero.
/// </summary>
public enum Foot {
	FrontLeft,
	FrontRight,
	RearLeft,
	RearRight
}
