// Stand-in for Unity's GUI (engine not available here): nothing is drawn; each control is recorded by GUIRecorder,
// and a button, field or slider returns what the start scripted for it this frame (else not clicked, the text or
// value it was given).
using System;
using System.Globalization;

namespace UnityEngine
{
	public class GUI
	{
		static GUISkin s_DefaultSkin;
		static GUISkin s_Skin;

		public static Color color { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static int depth { get; set; }
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static GUISkin skin
		{
			get
			{
				// Unity throws an ArgumentException when the skin is read outside OnGUI, but this
				// getter works anywhere. Its first read creates one default skin, and reads after
				// ResetState reuse it.
				if (s_Skin == null)
					s_Skin = s_DefaultSkin ?? (s_DefaultSkin = ScriptableObject.CreateInstance<GUISkin>());
				return s_Skin;
			}
		}

		internal static void ResetState()
		{
			color = Color.white;
			contentColor = Color.white;
			depth = 0;
			matrix = Matrix4x4.identity;
			s_Skin = null;
		}

		public static void Label(Rect position, string text)
		{
			Label(position, text, skin.label);
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			GUIRecorder.Record("Label", position, text, null);
		}

		public static void Box(Rect position, Texture image)
		{
			Box(position, image, skin.box);
		}

		public static void Box(Rect position, Texture image, GUIStyle style)
		{
			GUIRecorder.Record("Box", position, null, image);
		}

		public static void Box(Rect position, string text, GUIStyle style)
		{
			GUIRecorder.Record("Box", position, text, null);
		}

		public static void DrawTexture(Rect position, Texture image)
		{
			DrawTexture(position, image, ScaleMode.StretchToFill, true);
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
		{
			DrawTexture(position, image, scaleMode, true);
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend)
		{
			// A null image is skipped silently here, while Unity also logs a warning.
			if (image != null)
				GUIRecorder.Record("Texture", position, null, image);
		}

		public static bool Button(Rect position, string text)
		{
			return Button(position, text, skin.button);
		}

		public static bool Button(Rect position, string text, GUIStyle style)
		{
			return GUIRecorder.Record("Button", position, text, null) != null;
		}

		public static bool Button(Rect position, Texture image, GUIStyle style)
		{
			return GUIRecorder.Record("Button", position, null, image) != null;
		}

		public static bool RepeatButton(Rect position, string text, GUIStyle style)
		{
			return GUIRecorder.Record("RepeatButton", position, text, null) != null;
		}

		public static string TextField(Rect position, string text, GUIStyle style)
		{
			return TextField(position, text, -1, style);
		}

		public static string TextField(Rect position, string text, int maxLength, GUIStyle style)
		{
			GUIRecorder.Scripted input = GUIRecorder.Record("TextField", position, text, null);
			if (input == null || input.Typed == null)
				return text;
			return maxLength >= 0 && input.Typed.Length > maxLength ? input.Typed.Substring(0, maxLength) : input.Typed;
		}

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			// Unity passes the skin's horizontalSlider and horizontalSliderThumb styles here; this
			// stub passes null, and the styles are ignored anyway.
			return HorizontalSlider(position, value, leftValue, rightValue, null, null);
		}

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb)
		{
			GUIRecorder.Scripted input = GUIRecorder.Record("Slider", position, value.ToString(CultureInfo.InvariantCulture), null);
			float typed;
			if (input == null || !float.TryParse(input.Typed, NumberStyles.Float, CultureInfo.InvariantCulture, out typed))
				return value;
			return Math.Max(Math.Min(leftValue, rightValue), Math.Min(Math.Max(leftValue, rightValue), typed));
		}

		public static void BeginGroup(Rect position)
		{
			// Only later positions are shifted; Unity also clips controls to the group's
			// rectangle.
			GUIRecorder.PushOffset(position.x, position.y);
		}

		public static void EndGroup()
		{
			GUIRecorder.PopOffset();
		}

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
		{
			// As in Unity, the position is kept within the contents.
			scrollPosition.x = Mathf.Clamp(scrollPosition.x, 0, Mathf.Max(viewRect.width - position.width, 0));
			scrollPosition.y = Mathf.Clamp(scrollPosition.y, 0, Mathf.Max(viewRect.height - position.height, 0));
			GUIRecorder.PushOffset(position.x - scrollPosition.x, position.y - scrollPosition.y);
			return scrollPosition;
		}

		public static void EndScrollView()
		{
			GUIRecorder.PopOffset();
		}

		public static void EndScrollView(bool handleScrollWheel)
		{
			// handleScrollWheel is ignored: unlike in Unity, the wheel never scrolls the view.
			GUIRecorder.PopOffset();
		}

		// Keyboard focus does not exist here: nothing is typed except through GUIRecorder.TypeNext.
		public static void SetNextControlName(string name)
		{
		}

		public static void FocusControl(string name)
		{
		}

		public static void UnfocusWindow()
		{
		}
	}
}
