/// <summary>
/// The names are cache folder names.
/// </summary>
public enum ListItemImageTypes {
	PlayerAvatar,
	PlayerChatPicture,
	TeamIcon,
	HorsePreviewPicture,
	HorsePortraitPicture,
	CourseDesignPreview
}
