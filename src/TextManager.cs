/// <summary>
/// The texts of the user interface. The English text is the key; the game ships English only, so
/// the key is the text.
/// </summary>
public static class TextManager
{
	/// <summary>
	/// The language of the texts and of the help files, whose names end with it, e.g.
	/// "ShowJumpingHelpEnglish".
	/// </summary>
	public static string SupportedLanguage
	{
		get { return "English"; }
	}

	public static void LoadLanguage(string language)
	{
		// English is the only language and its texts are the keys: there is no table to load.
	}

	public static string GetText(string englishText)
	{
		return englishText;
	}
}
