/*
 * Serializable team record with owner and manager ids and names, creation, end and deletion dates
 * with reasons, and the member players.
 */
using System;

namespace EvviTor
{
	[Serializable]
	public class TeamInfo
	{
		public long Id;
		public string Name;
		public string Description;
		
		public long OwnerPlayerId;
		public string OwnerPlayerDisplayName;
		public long ManagerPlayerId;
		public string ManagerPlayerDisplayName;
		
		/// <summary>
		/// DateTime is a value type, so an unset date reads as DateTime.MinValue rather than null.
		/// </summary>
		public DateTime DateCreated;
		public DateTime DateEnded;
		public string EndedReason;
		public DateTime DateDeleted;
		public string DeletedReason;
		
		
		public PlayerInfo[] Players;
		
		
		public TeamInfo ()
		{
		}

		
		public override string ToString ()
		{
			// Players prints as the array's type name, not its members.
			return string.Format ("[TeamInfo Id={0}, Name={1}, Description={2}, OwnerPlayerId={3}, OwnerPlayerDisplayName={4}, ManagerPlayerId={5}, ManagerPlayerDisplayName={6}, DateCreated={7}, DateEnded={8}, EndedReason={9}, DateDeleted={10}, DeletedReason={11}, Players={12}]", Id, Name, Description, OwnerPlayerId, OwnerPlayerDisplayName, ManagerPlayerId, ManagerPlayerDisplayName, DateCreated, DateEnded, EndedReason, DateDeleted, DeletedReason, Players);
		}
	}
}
