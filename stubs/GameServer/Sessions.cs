// Stand-in for the game's server (not available here): sign-in. The key handshake hands out a
// short-lived key; Login must carry the checksum the client computes from it, and gives the
// player (found by the platform's player id) a token of its own.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EvviTor;

namespace GameServer
{
	public partial class Server
	{
		readonly Dictionary<long, Player> players = new Dictionary<long, Player>();
		readonly Dictionary<string, DateTime> loginKeys = new Dictionary<string, DateTime>();

		void AddSessionOperations()
		{
			On<LoginRequest>("Login", Login);
			On<LogoutRequest>("Logout", r => {
				me.Token = null;
				return new LogoutResponse();
			});
			On<SubmitGameTypeRequest>("SubmitGameType", r => new SubmitGameTypeResponse());
			On<SubmitPlayerPortraitPictureRequest>("SubmitPlayerPortraitPicture", r => {
				me.Portrait = r.PortraitPicture;
				return new SubmitPlayerPortraitPictureResponse();
			});
			On<ReportErrorRequest>("ReportError", r => {
				Console.WriteLine("ReportError from " + me.Name + ": " + r.Error?.Category + " " + r.Error?.Exception);
				return new ReportErrorResponse();
			});
		}

		/// <summary>The checksum ApiClient sends as LoginPermissionRequest for a key.</summary>
		public static string LoginChecksum(string key)
		{
			var digits = key.Reverse().Where(char.IsNumber).Select(c => (int)c).ToList();
			var bytes = Encoding.UTF8.GetBytes(key);
			var checksum = new StringBuilder();
			int row = 0;
			foreach (var digit in digits) {
				checksum.Append(DebugUtils.CalculateChecksum(bytes, digit, row++ % 3));
			}
			foreach (var digit in digits) {
				checksum.Append(DebugUtils.CalculateChecksum(bytes, digit, row++ % 2));
			}
			return checksum.ToString();
		}

		string NewLoginKey()
		{
			var key = "K" + random.Next(100000000, 999999999);
			loginKeys[key] = Now;
			return key;
		}

		void CheckLoginPermission(string checksum)
		{
			foreach (var key in loginKeys.Keys.ToList()) {
				bool expired = loginKeys[key].AddMinutes(ApiConstants.LOGIN_REQUEST_EXPIRE_MINUTES) < Now;
				if (expired || LoginChecksum(key) == checksum) {
					loginKeys.Remove(key);
					if (!expired) {
						return;
					}
				}
			}
			throw Fail("Login not permitted.");
		}

		object Login(LoginRequest r)
		{
			string loginId = !string.IsNullOrEmpty(r.LiveAuthPlayerId) ? r.LiveAuthPlayerId : r.GameCenterPlayerId;
			if (string.IsNullOrEmpty(loginId)) {
				throw Fail("No player id.");
			}
			var player = players.Values.FirstOrDefault(p => p.LoginId == loginId);
			if (player == null) {
				player = new Player { Id = NewId(), LoginId = loginId, FirstLogin = Now };
				players[player.Id] = player;
			}
			player.Name = string.IsNullOrEmpty(r.DisplayName) ? loginId : r.DisplayName;
			player.LastLogin = Now;
			player.Token = Guid.NewGuid().ToString("N");
			return new LoginResponse { Token = player.Token };
		}

		Player PlayerById(long id)
		{
			return Stored(players, id, "player");
		}
	}
}
