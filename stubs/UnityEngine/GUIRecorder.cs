// Part of the engine stand-in (engine not available here): records the immediate-mode GUI instead of drawing it.
// Every control drawn in a frame is kept (kind, screen rect, text, texture name); the start reads the controls of
// the last frame and scripts a click or typed text, which the matching control of the next frame receives. A
// control matches by its kind and text (not text for fields and sliders) and either its draw index or, when the
// frame changed, the same position among the controls of that kind and text.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public static class GUIRecorder
	{
		public sealed class Control
		{
			public string Kind { get; internal set; }
			public Rect Rect { get; internal set; }
			public string Text { get; internal set; }
			public string TextureName { get; internal set; }

			internal string Key
			{
				get { return Kind + "\n" + (Kind == "TextField" || Kind == "Slider" ? string.Empty : Text) + "\n" + TextureName; }
			}

			public override string ToString()
			{
				return string.Format(CultureInfo.InvariantCulture, "{0} \"{1}\"{2} ({3:0},{4:0} {5:0}x{6:0})", Kind, Text.Replace("\n", "\\n"),
					TextureName != null ? " [" + TextureName + "]" : string.Empty, Rect.x, Rect.y, Rect.width, Rect.height);
			}
		}

		internal sealed class Scripted
		{
			public int Index;
			public int Occurrence;
			public string Key;
			public string Typed;
		}

		static List<Control> last = new List<Control>();
		static List<Control> current = new List<Control>();
		static List<Scripted> pending = new List<Scripted>();
		static List<Scripted> delivering = new List<Scripted>();
		static readonly Dictionary<string, int> occurrences = new Dictionary<string, int>();
		static readonly Stack<Vector2> offsets = new Stack<Vector2>();
		static Vector2 offset;
		static KeyCode? pendingKey;

		/// <summary>The controls of the last complete frame, in draw order.</summary>
		public static IList<Control> Controls { get { return last; } }

		public static void BeginFrame()
		{
			current = new List<Control>();
			delivering = pending;
			pending = new List<Scripted>();
			occurrences.Clear();
			offsets.Clear();
			offset = Vector2.zero;
			GUI.ResetState();
			GUILayout.ResetState();
			Event.current = new Event();
			if (pendingKey.HasValue)
			{
				Event.current.key = true;
				Event.current.keyCode = pendingKey.Value;
				pendingKey = null;
			}
		}

		public static void EndFrame()
		{
			last = current;
			delivering.Clear();
		}

		/// <summary>Clicks control <paramref name="index"/> of the last frame on the next frame; a texture passes
		/// the click to the button drawn over it.</summary>
		public static bool ClickNext(int index)
		{
			if (index < 0 || index >= last.Count)
				return false;
			if (!IsButton(last[index]))
			{
				int over = ButtonOver(index);
				if (over < 0)
					return false;
				index = over;
			}
			pending.Add(MakeInput(index, null));
			return true;
		}

		/// <summary>Clicks the first button of the last frame with this text or texture name (or a texture of
		/// that name with a button over it) on the next frame.</summary>
		public static bool ClickNext(string text)
		{
			foreach (StringComparison comparison in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
			{
				for (int i = 0; i < last.Count; i++)
					if (IsButton(last[i]) && string.Equals(last[i].Text?.Trim(), text, comparison))
						return ClickNext(i);
				for (int i = 0; i < last.Count; i++)
					if (IsButton(last[i]) && NameMatches(last[i].TextureName, text, comparison))
						return ClickNext(i);
				for (int i = 0; i < last.Count; i++)
					if (NameMatches(last[i].TextureName, text, comparison) && ButtonOver(i) >= 0)
						return ClickNext(i);
			}
			return false;
		}

		/// <summary>On the next frame, text field <paramref name="index"/> of the last frame returns
		/// <paramref name="text"/> (a slider takes it as its value).</summary>
		public static bool TypeNext(int index, string text)
		{
			if (index < 0 || index >= last.Count)
				return false;
			pending.Add(MakeInput(index, text ?? string.Empty));
			return true;
		}

		/// <summary>Makes the next frame's Event.current a key event with this key code.</summary>
		public static void KeyNext(KeyCode key)
		{
			pendingKey = key;
		}

		static bool IsButton(Control c)
		{
			return c.Kind == "Button" || c.Kind == "RepeatButton";
		}

		static bool NameMatches(string textureName, string text, StringComparison comparison)
		{
			return textureName != null && (string.Equals(textureName, text, comparison) || textureName.EndsWith("/" + text, comparison));
		}

		// The nearest button of the last frame whose rect holds the centre of control i.
		static int ButtonOver(int i)
		{
			for (int d = 1; d < last.Count; d++)
				foreach (int j in new[] { i + d, i - d })
					if (j >= 0 && j < last.Count && IsButton(last[j]) && last[j].Rect.Contains(last[i].Rect.center))
						return j;
			return -1;
		}

		static Scripted MakeInput(int index, string typed)
		{
			string key = last[index].Key;
			int occurrence = 0;
			for (int i = 0; i < index; i++)
				if (last[i].Key == key)
					occurrence++;
			return new Scripted { Index = index, Occurrence = occurrence, Key = key, Typed = typed };
		}

		internal static void PushOffset(float x, float y)
		{
			offsets.Push(offset);
			offset = new Vector2(offset.x + x, offset.y + y);
		}

		internal static void PopOffset()
		{
			if (offsets.Count > 0)
				offset = offsets.Pop();
		}

		/// <summary>Records a control drawn at <paramref name="position"/> (GUI coordinates of the current group)
		/// and returns the scripted input it receives this frame, or null.</summary>
		internal static Scripted Record(string kind, Rect position, string text, Texture image)
		{
			Matrix4x4 m = GUI.matrix;
			float x = position.x + offset.x, y = position.y + offset.y;
			var control = new Control
			{
				Kind = kind,
				Rect = new Rect(m.m00 * x + m.m01 * y + m.m03, m.m10 * x + m.m11 * y + m.m13, m.m00 * position.width, m.m11 * position.height),
				Text = text ?? string.Empty,
				TextureName = image != null ? image.name : null
			};
			if (IsButton(control) && control.Text.Length == 0 && control.TextureName == null)
			{
				// An invisible button over a texture drawn just before takes the texture's name.
				for (int i = current.Count - 1; i >= 0 && i >= current.Count - 4; i--)
				{
					if (current[i].TextureName != null && !IsButton(current[i]) && control.Rect.Contains(current[i].Rect.center))
					{
						control.TextureName = current[i].TextureName;
						break;
					}
				}
			}
			string key = control.Key;
			int occurrence;
			occurrences.TryGetValue(key, out occurrence);
			occurrences[key] = occurrence + 1;
			int index = current.Count;
			current.Add(control);
			foreach (Scripted input in delivering)
			{
				if (input.Key == key && (input.Index == index || input.Occurrence == occurrence))
				{
					delivering.Remove(input);
					Event.current.mousePosition = position.center;
					return input;
				}
			}
			return null;
		}
	}
}
