// Stand-in for the game's server (not available here): what it keeps about one signed-in player.
using System;
using System.Collections.Generic;
using System.Linq;
using EvviTor;

namespace GameServer
{
	public class Player
	{
		public long Id;
		public string LoginId;
		public string Name;
		public string Token;
		public DateTime FirstLogin;
		public DateTime LastLogin;
		public byte[] Portrait;
		public decimal Coins;
		public decimal CoinsEarned;
		public decimal CoinsSpent;
		public string[] EmoticonPictureIds = Enumerable.Repeat(string.Empty, ApiConstants.NUM_PLAYER_EMOTICONS).ToArray();
		public HashSet<long> Friends = new HashSet<long>();
		public HashSet<long> Blocked = new HashSet<long>();

		public PlayerInfo Info()
		{
			return new PlayerInfo { Id = Id, DisplayName = Name, LastLoginDateTime = LastLogin };
		}
	}
}
