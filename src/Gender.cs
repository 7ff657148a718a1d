/// <summary>
/// Male, Female or Undefined; Male is zero and so the default.
/// </summary>
public enum Gender {
	Male,
	Female,
	Undefined
}
