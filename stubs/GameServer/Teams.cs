// Stand-in for the game's server (not available here): teams and the player card that lists
// them. The creator owns and first manages a team; the owner can hand management to another
// player, set its icon and end it.
using System;
using System.Collections.Generic;
using System.Linq;
using EvviTor;

namespace GameServer
{
	public partial class Server
	{
		readonly Dictionary<long, TeamInfo> teams = new Dictionary<long, TeamInfo>();
		readonly Dictionary<long, byte[]> teamIcons = new Dictionary<long, byte[]>();

		void AddTeamOperations()
		{
			On<CreateTeamRequest>("CreateTeam", r => {
				if (r.Team == null || string.IsNullOrEmpty(r.Team.Name)) {
					throw Fail("The team has no name.");
				}
				var team = new TeamInfo {
					Id = NewId(), Name = r.Team.Name, Description = r.Team.Description, OwnerPlayerId = me.Id, OwnerPlayerDisplayName = me.Name,
					ManagerPlayerId = me.Id, ManagerPlayerDisplayName = me.Name, DateCreated = Now, Players = new[] { me.Info() }
				};
				teams[team.Id] = team;
				return new CreateTeamResponse { TeamId = team.Id };
			});
			On<EndTeamRequest>("EndTeam", r => {
				var team = Team(r.TeamId, true);
				if (r.Delete) {
					teams.Remove(team.Id);
					teamIcons.Remove(team.Id);
				} else {
					team.DateEnded = Now;
					team.EndedReason = r.Reason;
				}
				return new EndTeamResponse();
			});
			On<ChangeTeamManagerRequest>("ChangeTeamManager", r => {
				var team = Team(r.TeamId, true);
				var manager = PlayerById(r.ManagerPlayerId);
				team.ManagerPlayerId = manager.Id;
				team.ManagerPlayerDisplayName = manager.Name;
				if (!team.Players.Any(p => p.Id == manager.Id)) {
					team.Players = team.Players.Concat(new[] { manager.Info() }).ToArray();
				}
				return new ChangeTeamManagerResponse();
			});
			On<GetTeamInfoRequest>("GetTeamInfo", r => {
				var team = Copy<TeamInfo>(Team(r.TeamId, false));
				team.Players = r.IncludePlayers ? team.Players : new PlayerInfo[0];
				return new GetTeamInfoResponse { Team = team };
			});
			On<UploadTeamIconRequest>("UploadTeamIcon", r => {
				var team = Team(r.TeamId, false);
				if (team.OwnerPlayerId != me.Id && team.ManagerPlayerId != me.Id) {
					throw Fail("Only the owner or the manager can change the icon.");
				}
				teamIcons[team.Id] = r.IconBytes;
				return new UploadTeamIconResponse();
			});
			On<GetTeamIconRequest>("GetTeamIcon", r => {
				byte[] icon;
				return teamIcons.TryGetValue(Team(r.TeamId, false).Id, out icon) && icon != null ? icon : new byte[0];
			});
			On<GetPlayerInfoRequest>("GetPlayerInfo", r => {
				var player = r.PlayerId == 0 ? me : PlayerById(r.PlayerId);
				var live = teams.Values.Where(t => t.DateEnded == DateTime.MinValue).ToList();
				return new GetPlayerInfoResponse {
					Player = player.Info(),
					FirstLoginDate = player.FirstLogin,
					TeamsOfWhichPlayerIsOwner = live.Where(t => t.OwnerPlayerId == player.Id).ToArray(),
					TeamsOfWhichPlayerIsManager = live.Where(t => t.ManagerPlayerId == player.Id && t.OwnerPlayerId != player.Id).ToArray(),
					TeamsOfWhichPlayerIsMember = live.Where(t => t.OwnerPlayerId != player.Id && t.ManagerPlayerId != player.Id && t.Players.Any(p => p.Id == player.Id)).ToArray()
				};
			});
		}

		TeamInfo Team(long id, bool ownerOnly)
		{
			TeamInfo team = Stored(teams, id, "team");
			if (ownerOnly && team.OwnerPlayerId != me.Id) {
				throw Fail("Only the owner can do this.");
			}
			return team;
		}
	}
}
