// Stand-in for Unity's GUILayout (engine not available here): controls are stacked top to bottom in the current
// area, each as high as its style estimates, and recorded by GUIRecorder.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUILayout
	{
		// The next control's y and the width of the current area; width < 0 means the screen's width.
		static float s_Y;
		static float s_Width = -1f;
		static readonly Stack<Vector2> s_Areas = new Stack<Vector2>();

		static float AreaWidth { get { return s_Width < 0 ? Screen.width : s_Width; } }

		internal static void ResetState()
		{
			s_Y = 0f;
			s_Width = -1f;
			s_Areas.Clear();
		}

		static void Push(float x, float y, float width)
		{
			s_Areas.Push(new Vector2(s_Y, s_Width));
			GUIRecorder.PushOffset(x, y);
			s_Y = 0f;
			s_Width = width;
		}

		static void Pop()
		{
			if (s_Areas.Count == 0)
				return;
			Vector2 saved = s_Areas.Pop();
			GUIRecorder.PopOffset();
			s_Y = saved.x;
			s_Width = saved.y;
		}

		public static void BeginArea(Rect screenRect)
		{
			Push(screenRect.x, screenRect.y, screenRect.width);
		}

		public static void EndArea()
		{
			Pop();
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
		{
			Push(-scrollPosition.x, s_Y - scrollPosition.y, AreaWidth);
			return scrollPosition;
		}

		public static void EndScrollView()
		{
			Pop();
		}

		public static void Label(string text, params GUILayoutOption[] options)
		{
			Label(text, GUI.skin.label, options);
		}

		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			float height = style.CalcHeight(new GUIContent(text), AreaWidth);
			GUIRecorder.Record("Label", new Rect(0f, s_Y, AreaWidth, height), text, null);
			s_Y += height;
		}

		public static GUILayoutOption Height(float height)
		{
			return new GUILayoutOption();
		}

		public static GUILayoutOption ExpandHeight(bool expand)
		{
			return new GUILayoutOption();
		}
	}
}
