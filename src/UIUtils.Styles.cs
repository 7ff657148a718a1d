using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// The shared look of the menus: sizes, colours, textures and GUIStyles, and small drawing and
/// text helpers. Sizes are given in points of a 480 x 320 phone screen and scaled by GUIScale.
/// Each style is made once and shared, so a change made to it in place shows wherever it is used;
/// callers that want their own variant copy it with new GUIStyle(style).
/// </summary>
public static class UIUtils
{
	public const int FontSize = 14;

	public static readonly Color BreedingBlueColor = new Color(0.16f, 0.5f, 0.86f);
	public static readonly Color BreedingPinkColor = new Color(0.93f, 0.35f, 0.6f);

	private static readonly Color SelectedColor = new Color(0.8f, 0.9f, 1f);

	private static GUISkin loadedSkin;
	private static readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();
	private static readonly Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

	//---------- Sizes ----------

	/// <summary>
	/// Pixels per point, e.g. 2.25 on a 1080 x 720 screen.
	/// </summary>
	public static float GUIScale
	{
		get { return Mathf.Min(Screen.width / 480f, Screen.height / 320f); }
	}

	public static float dialogButtonHeight
	{
		get { return 32 * GUIScale; }
	}

	public static float dialogButtonWidth
	{
		get { return 120 * GUIScale; }
	}

	public static float dialogMargin
	{
		get { return 4 * GUIScale; }
	}

	public static float IconButtonWidthHeight
	{
		get { return 48 * GUIScale; }
	}

	//---------- Textures ----------

	/// <summary>
	/// A new 1 x 1 texture of the colour, to stretch over a rect.
	/// </summary>
	public static Texture2D TextureWithColor(Color color)
	{
		Texture2D texture = new Texture2D(1, 1);
		texture.SetPixel(0, 0, color);
		texture.Apply();
		return texture;
	}

	public static Texture2D WhiteTexture
	{
		get { return SharedTexture("White", Color.white); }
	}

	public static Texture2D AlmostWhiteTexture2
	{
		get { return SharedTexture("AlmostWhite", new Color(0.96f, 0.96f, 0.96f)); }
	}

	/// <summary>
	/// Dims what lies under it while nothing can be chosen.
	/// </summary>
	public static Texture2D BoxBackgroundTextureNotSelectable
	{
		get { return SharedTexture("NotSelectable", new Color(0f, 0f, 0f, 0.5f)); }
	}

	public static Texture2D WhiteRoundTexture
	{
		get { return SharedTexture("GUI/WhiteRound", Color.white); }
	}

	/// <summary>
	/// Textures named after a path under GUI are art from the resources; the others are made of
	/// the colour.
	/// </summary>
	private static Texture2D SharedTexture(string name, Color color)
	{
		Texture2D texture;
		if (!textures.TryGetValue(name, out texture) || texture == null) {
			texture = name.StartsWith("GUI/") ? Resources.Load(name) as Texture2D : null;
			if (texture == null) {
				texture = TextureWithColor(color);
			}
			textures[name] = texture;
		}
		return texture;
	}

	//---------- Styles ----------

	/// <summary>
	/// Makes the styles from the skin at the path (e.g. the Breeding app's) from now on.
	/// </summary>
	public static void LoadGUISkins(string skinPath)
	{
		GUISkin skin = Resources.Load(skinPath) as GUISkin;
		if (skin != null && skin != loadedSkin) {
			loadedSkin = skin;
			styles.Clear();
		}
	}

	private static GUISkin Skin
	{
		get { return loadedSkin != null ? loadedSkin : GUI.skin; }
	}

	private static GUIStyle SharedStyle(string name, GUIStyle baseStyle, TextAnchor alignment, Color textColor, Texture2D background, float fontScale = 1f, FontStyle fontStyle = FontStyle.Normal)
	{
		GUIStyle style;
		if (!styles.TryGetValue(name, out style)) {
			style = baseStyle != null ? new GUIStyle(baseStyle) : new GUIStyle();
			style.fontSize = Mathf.RoundToInt(FontSize * fontScale * GUIScale);
			style.fontStyle = fontStyle;
			style.alignment = alignment;
			style.wordWrap = true;
			foreach (GUIStyleState state in new GUIStyleState[] { style.normal, style.hover, style.active, style.focused }) {
				state.textColor = textColor;
				if (background != null) {
					state.background = background;
				}
			}
			styles[name] = style;
		}
		return style;
	}

	private static GUIStyle SharedButtonStyle(string name, Color textColor, Texture2D background)
	{
		return SharedStyle(name, Skin.button, TextAnchor.MiddleCenter, textColor, background);
	}

	private static GUIStyle SharedLabelStyle(string name, TextAnchor alignment, Color textColor)
	{
		return SharedStyle(name, Skin.label, alignment, textColor, null);
	}

	public static GUIStyle ButtonStyle
	{
		get { return SharedButtonStyle("Button", Color.white, null); }
	}

	public static GUIStyle ButtonStyleSelected
	{
		get { return SharedButtonStyle("ButtonSelected", Color.black, SharedTexture("Selected", SelectedColor)); }
	}

	public static GUIStyle ButtonStyleDisabled
	{
		get { return SharedButtonStyle("ButtonDisabled", Color.gray, null); }
	}

	public static GUIStyle ButtonStyleWhite
	{
		get { return SharedButtonStyle("ButtonWhite", Color.black, WhiteTexture); }
	}

	public static GUIStyle ButtonStyleWhiteSelected
	{
		get { return SharedButtonStyle("ButtonWhiteSelected", Color.black, SharedTexture("Selected", SelectedColor)); }
	}

	public static GUIStyle ButtonSquareStyle
	{
		get { return SharedButtonStyle("ButtonSquare", Color.white, SharedTexture("GUI/ButtonSquare", Color.gray)); }
	}

	public static GUIStyle ButtonRoundedLeftOnlyStyle
	{
		get { return SharedButtonStyle("ButtonRoundedLeftOnly", Color.white, SharedTexture("GUI/ButtonRoundedLeftOnly", Color.gray)); }
	}

	public static GUIStyle ButtonRoundedRightOnlyStyle
	{
		get { return SharedButtonStyle("ButtonRoundedRightOnly", Color.white, SharedTexture("GUI/ButtonRoundedRightOnly", Color.gray)); }
	}

	public static GUIStyle MainMenuButtonStyle
	{
		get { return SharedStyle("MainMenuButton", Skin.button, TextAnchor.MiddleCenter, Color.white, null, 1.4f, FontStyle.Bold); }
	}

	public static GUIStyle BreedingButtonStyle
	{
		get { return SharedButtonStyle("BreedingButton", BreedingBlueColor, WhiteRoundTexture); }
	}

	/// <summary>
	/// A button with no background, for areas over pictures and for coloured texts.
	/// </summary>
	public static GUIStyle InvisibleButtonStyle
	{
		get { return SharedStyle("InvisibleButton", null, TextAnchor.MiddleCenter, Color.white, null); }
	}

	public static GUIStyle BackgroundColorButtonStyle
	{
		get { return SharedButtonStyle("BackgroundColorButton", Color.black, AlmostWhiteTexture2); }
	}

	public static GUIStyle ListButtonStyle
	{
		get { return SharedStyle("ListButton", Skin.button, TextAnchor.MiddleLeft, Color.white, null); }
	}

	public static GUIStyle ListButtonStyleSelected
	{
		get { return SharedStyle("ListButtonSelected", Skin.button, TextAnchor.MiddleLeft, Color.black, SharedTexture("Selected", SelectedColor)); }
	}

	public static GUIStyle ListButtonStyleNotSelectable
	{
		get { return SharedStyle("ListButtonNotSelectable", Skin.button, TextAnchor.MiddleLeft, Color.gray, null); }
	}

	public static GUIStyle ListButtonStyleWhiteSelected
	{
		get { return SharedStyle("ListButtonWhiteSelected", Skin.button, TextAnchor.MiddleLeft, Color.black, SharedTexture("Selected", SelectedColor)); }
	}

	public static GUIStyle SegmentedControlStyle
	{
		get { return SharedButtonStyle("SegmentedControl", Color.white, null); }
	}

	public static GUIStyle SegmentedControlStyleSelected
	{
		get { return SharedButtonStyle("SegmentedControlSelected", Color.black, SharedTexture("Selected", SelectedColor)); }
	}

	public static GUIStyle SegmentedControlsRoundedLeftOnlyStyle
	{
		get { return SharedButtonStyle("SegmentedControlsRoundedLeftOnly", Color.white, SharedTexture("GUI/ButtonRoundedLeftOnly", Color.gray)); }
	}

	public static GUIStyle SegmentedControlsRoundedRightOnlyStyle
	{
		get { return SharedButtonStyle("SegmentedControlsRoundedRightOnly", Color.white, SharedTexture("GUI/ButtonRoundedRightOnly", Color.gray)); }
	}

	public static GUIStyle SegmentedControlsSquareStyle
	{
		get { return SharedButtonStyle("SegmentedControlsSquare", Color.white, SharedTexture("GUI/ButtonSquare", Color.gray)); }
	}

	public static GUIStyle BoxStyle
	{
		get { return SharedStyle("Box", Skin.box, TextAnchor.UpperCenter, Color.white, null); }
	}

	public static GUIStyle TextFieldStyle
	{
		get { return SharedStyle("TextField", Skin.textField, TextAnchor.MiddleLeft, Color.white, null); }
	}

	public static GUIStyle TextFieldStyleCentered
	{
		get { return SharedStyle("TextFieldCentered", Skin.textField, TextAnchor.MiddleCenter, Color.white, null); }
	}

	public static GUIStyle TextFieldStyleWhite
	{
		get { return SharedStyle("TextFieldWhite", Skin.textField, TextAnchor.MiddleLeft, Color.black, WhiteTexture); }
	}

	public static GUIStyle LabelStyle
	{
		get { return SharedLabelStyle("Label", TextAnchor.MiddleLeft, Color.black); }
	}

	public static GUIStyle LabelStyleCentered
	{
		get { return SharedLabelStyle("LabelCentered", TextAnchor.MiddleCenter, Color.black); }
	}

	public static GUIStyle LabelStyleWhite
	{
		get { return SharedLabelStyle("LabelWhite", TextAnchor.MiddleLeft, Color.white); }
	}

	public static GUIStyle LabelStyleCenteredWhite
	{
		get { return SharedLabelStyle("LabelCenteredWhite", TextAnchor.MiddleCenter, Color.white); }
	}

	public static GUIStyle LabelStyleRightWhite
	{
		get { return SharedLabelStyle("LabelRightWhite", TextAnchor.MiddleRight, Color.white); }
	}

	public static GUIStyle LabelStyleBlue
	{
		get { return SharedLabelStyle("LabelBlue", TextAnchor.MiddleLeft, BreedingBlueColor); }
	}

	public static GUIStyle LabelStyleBlueCentered
	{
		get { return SharedLabelStyle("LabelBlueCentered", TextAnchor.MiddleCenter, BreedingBlueColor); }
	}

	public static GUIStyle LabelStyleSmallHint
	{
		get { return SharedStyle("LabelSmallHint", Skin.label, TextAnchor.MiddleCenter, Color.gray, null, 0.75f); }
	}

	public static GUIStyle LabelStyleStatusMessage
	{
		get { return SharedLabelStyle("LabelStatusMessage", TextAnchor.MiddleCenter, Color.yellow); }
	}

	/// <summary>
	/// Large bold white text over the game scene (time, score, messages).
	/// </summary>
	public static GUIStyle GameLabelStyle
	{
		get { return SharedStyle("GameLabel", Skin.label, TextAnchor.UpperCenter, Color.white, null, 1.6f, FontStyle.Bold); }
	}

	public static void MakeTextBlue(GUIStyle style)
	{
		style.normal.textColor = BreedingBlueColor;
		style.hover.textColor = BreedingBlueColor;
		style.active.textColor = BreedingBlueColor;
		style.focused.textColor = BreedingBlueColor;
	}

	//---------- Drawing ----------

	public static void LabelWithShadow(Rect rect, string text, GUIStyle style)
	{
		DrawShadow(rect, text, style);
		GUI.Label(rect, text, style);
	}

	public static bool ButtonWithShadow(Rect rect, string text, GUIStyle style)
	{
		DrawShadow(rect, text, style);
		return GUI.Button(rect, text, style);
	}

	/// <summary>
	/// The text in translucent black, a point down and to the right, with no background.
	/// </summary>
	private static void DrawShadow(Rect rect, string text, GUIStyle style)
	{
		GUIStyle shadowStyle = new GUIStyle(style);
		shadowStyle.normal.textColor = new Color(0f, 0f, 0f, 0.6f);
		shadowStyle.normal.background = null;
		GUI.Label(new Rect(rect.x + GUIScale, rect.y + GUIScale, rect.width, rect.height), text, shadowStyle);
	}

	/// <summary>
	/// A round close button with its top left corner at (x, y); closeRect gets its rect.
	/// Returns true when it was clicked.
	/// </summary>
	public static bool CloseButton(float x, float y, out Rect closeRect)
	{
		float size = 25 * GUIScale;
		closeRect = new Rect(x, y, size, size);
		GUI.DrawTexture(closeRect, SharedTexture("GUI/CloseButton", Color.white));
		return GUI.Button(closeRect, "X", InvisibleButtonStyle);
	}

	/// <summary>
	/// The text in a white balloon centred on x, below y; balloonRect gets its rect.
	/// </summary>
	public static void BalloonSpeech(float x, float y, string text, out Rect balloonRect)
	{
		GUIStyle style = SharedStyle("Balloon", Skin.box, TextAnchor.MiddleCenter, Color.black, WhiteRoundTexture);
		float width = Mathf.Min(Screen.width * 0.8f, 320 * GUIScale);
		float height = style.CalcHeight(new GUIContent(text), width) + 2 * dialogMargin;
		balloonRect = new Rect(x - width / 2, y, width, height);
		GUI.Box(balloonRect, text, style);
	}

	public static void DrawWhiteBorder(Rect rect, int thickness)
	{
		GUI.DrawTexture(new Rect(rect.x, rect.y, rect.width, thickness), WhiteTexture);
		GUI.DrawTexture(new Rect(rect.x, rect.yMax - thickness, rect.width, thickness), WhiteTexture);
		GUI.DrawTexture(new Rect(rect.x, rect.y, thickness, rect.height), WhiteTexture);
		GUI.DrawTexture(new Rect(rect.xMax - thickness, rect.y, thickness, rect.height), WhiteTexture);
	}

	/// <summary>
	/// Takes the keyboard from the text field that has it, e.g. before a dialog closes.
	/// </summary>
	public static void ClearKeyboardFocus()
	{
		GUIUtility.keyboardControl = 0;
	}

	//---------- Texts ----------

	/// <summary>
	/// Puts a space before each capital that starts a word: "OpenWater" gives "Open Water". With
	/// preserveAcronyms a run of capitals stays together ("XCTrack" gives "XC Track"); without it
	/// only the capitals after a small letter are split off ("XCTrack" gives "XCTrack").
	/// </summary>
	public static string AddSpacesToSentence(this string text, bool preserveAcronyms = false)
	{
		if (string.IsNullOrEmpty(text)) {
			return string.Empty;
		}
		StringBuilder result = new StringBuilder(text.Length * 2);
		result.Append(text[0]);
		for (int i = 1; i < text.Length; i++) {
			if (char.IsUpper(text[i])) {
				bool afterSmall = text[i - 1] != ' ' && !char.IsUpper(text[i - 1]);
				bool endsAcronym = preserveAcronyms && char.IsUpper(text[i - 1]) && i < text.Length - 1 && char.IsLower(text[i + 1]);
				if (afterSmall || endsAcronym) {
					result.Append(' ');
				}
			}
			result.Append(text[i]);
		}
		return result.ToString();
	}

	/// <summary>
	/// Drops the course type that starts an obstacle or fence name: "CrossCountryLogJump" gives
	/// "LogJump".
	/// </summary>
	public static string RemoveCourseTypeFromString(string text)
	{
		foreach (string courseType in Enum.GetNames(typeof(CourseDesignTypes))) {
			if (text.StartsWith(courseType) && text.Length > courseType.Length && char.IsUpper(text[courseType.Length])) {
				return text.Substring(courseType.Length);
			}
		}
		return text;
	}

	public static string StringFromDate(DateTime date)
	{
		return date.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
	}

	public static string StringFromDateDayMonthOnly(DateTime date)
	{
		return date.ToString("d MMM", CultureInfo.InvariantCulture);
	}

	public static string StringFromTwoDates(DateTime from, DateTime to)
	{
		return from.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + " - " + to.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
	}

	public static string StringFromList(List<string> items)
	{
		return string.Join(", ", items.ToArray());
	}

	/// <summary>
	/// The average rating with one decimal and the number of ratings, e.g. "3.5 (12)".
	/// </summary>
	public static string StringFromRating(decimal rating, int ratingsCount)
	{
		return rating.ToString("0.0", CultureInfo.InvariantCulture) + " (" + ratingsCount + ")";
	}
}
