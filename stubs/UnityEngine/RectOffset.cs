// Stand-in for Unity's RectOffset (engine not available here).
namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's RectOffset, this stub has no horizontal or vertical totals.
	/// </summary>
	public sealed class RectOffset
	{
		public int left { get; set; }
		public int right { get; set; }
		public int top { get; set; }
		public int bottom { get; set; }

		public RectOffset()
		{
		}

		public RectOffset(int left, int right, int top, int bottom)
		{
			this.left = left;
			this.right = right;
			this.top = top;
			this.bottom = bottom;
		}
	}
}
