/*
 * Holds one player's id, display name, invite and play flags and last login time, marked
 * serializable.
 */
using System;

namespace EvviTor
{
	[Serializable]
	public class PlayerInfo
	{
		public long Id;
		public string DisplayName;

		public bool Invited;
		public bool Played;

		public DateTime LastLoginDateTime;

		public PlayerInfo () { }

		/// <summary>
		/// Equality uses Id alone, so records with the same Id but different names or flags count
		/// as equal, and GetHashCode follows the same rule.
		/// </summary>
		public override bool Equals (object obj)
		{
			PlayerInfo pi = obj as PlayerInfo;
			if (pi == null)
				return false;

			else
				return this.Id == pi.Id;
		}

		public override int GetHashCode ()
		{
			return Id.GetHashCode ();
		}

		public override string ToString ()
		{
			return string.Format ("{0}  {1}  invited {2}  played {3}  last login {4}",
				Id, DisplayName, Invited, Played, LastLoginDateTime
			);
		}
	}
}
