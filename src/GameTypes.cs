/// <summary>
/// Ten game modes; None is zero and therefore the default value.
/// </summary>
public enum GameTypes {
	None,
	Jumping,
	CrossCountry,
	FreeJumping,
	Dressage,
	CourseDesign,
	Paint,
	ChooseRider,
	CreateCompetition,
	EnterHorseShow
}
