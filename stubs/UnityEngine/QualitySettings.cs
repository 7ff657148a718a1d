// Stand-in for Unity's QualitySettings (engine not available here): the default quality levels and
// the selected one.
namespace UnityEngine
{
	public sealed class QualitySettings : Object
	{
		static readonly string[] s_Names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int s_Level = 5;

		public static string[] names { get { return (string[])s_Names.Clone(); } }
		public static ColorSpace activeColorSpace { get { return ColorSpace.Gamma; } }
		public static int antiAliasing { get; set; }

		public static int GetQualityLevel()
		{
			return s_Level;
		}

		public static void SetQualityLevel(int index)
		{
			s_Level = Mathf.Clamp(index, 0, s_Names.Length - 1);
		}
	}
}
