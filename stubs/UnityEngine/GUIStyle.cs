// Stand-in for Unity's GUIStyle (engine not available here): holds what the game sets; heights are estimated from
// the text (0.6 x fontSize a character, 1.2 x fontSize a line), nothing is drawn.
using System;

namespace UnityEngine
{
	public sealed class GUIStyle
	{
		const int DefaultFontSize = 13;

		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public GUIStyleState hover { get; set; } = new GUIStyleState();
		public GUIStyleState active { get; set; } = new GUIStyleState();
		public GUIStyleState focused { get; set; } = new GUIStyleState();
		public RectOffset margin { get; set; } = new RectOffset();
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
		public bool wordWrap { get; set; }
		public float fixedWidth { get; set; }

		public GUIStyle()
		{
		}

		public GUIStyle(GUIStyle other)
		{
			normal = Copy(other.normal);
			hover = Copy(other.hover);
			active = Copy(other.active);
			focused = Copy(other.focused);
			margin = Copy(other.margin);
			fontSize = other.fontSize;
			fontStyle = other.fontStyle;
			alignment = other.alignment;
			wordWrap = other.wordWrap;
			fixedWidth = other.fixedWidth;
		}

		static GUIStyleState Copy(GUIStyleState s)
		{
			return new GUIStyleState { background = s.background, textColor = s.textColor };
		}

		static RectOffset Copy(RectOffset o)
		{
			return new RectOffset(o.left, o.right, o.top, o.bottom);
		}

		float CharWidth { get { return 0.6f * (fontSize > 0 ? fontSize : DefaultFontSize); } }
		float LineHeight { get { return 1.2f * (fontSize > 0 ? fontSize : DefaultFontSize); } }

		public float CalcHeight(GUIContent content, float width)
		{
			int count = 0;
			int perLine = Math.Max(1, (int)(width / CharWidth));
			// Lines wrap by character count, not at word breaks as in Unity; at fontSize 10 a
			// width of 65 fits 10 characters, so a 25-character line counts as 3 lines, 36 high.
			foreach (string line in (content.text ?? string.Empty).Split('\n'))
				count += wordWrap ? Math.Max(1, (line.Length + perLine - 1) / perLine) : 1;
			return count * LineHeight;
		}
	}
}
