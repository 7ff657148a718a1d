/// <summary>
/// None means nothing to do. The name is the caption key and the button texture name.
/// </summary>
public enum BreedingMenuCommand {
	None,
	Back,
	Menu,
	HideMenu,
	HideDialog,
	Places,
	Barn,
	SmallPaddock,
	BigPaddock,
	AerialView,
	Paddock,
	GoToSmallPaddock,
	GoToBigPaddock,
	MoveToOtherPlace,
	ReturnToStall,
	RoundPen,
	Lungering,
	Hydrotherapy,
	FeedAndGroom,
	Customize,
	Pedigree,
	ChooseForBreeding,
	MakeSportHorse,
	Compete,
	TakePortraitPhoto,
	TakePreviewPhoto,
	TimeMachine
}
