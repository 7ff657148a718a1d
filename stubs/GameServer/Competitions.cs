// Stand-in for the game's server (not available here): competitions on uploaded course designs.
// Joining records an entry and hands out the design; a submitted result is ranked by penalty
// points, then time; a competition finishes when closed, past its close time or full.
using System;
using System.Collections.Generic;
using System.Linq;
using EvviTor;

namespace GameServer
{
	public partial class Server
	{
		readonly Dictionary<long, CompetitionInfo> competitions = new Dictionary<long, CompetitionInfo>();
		readonly Dictionary<long, List<CompetitionResult>> competitionEntries = new Dictionary<long, List<CompetitionResult>>();
		readonly Dictionary<long, HashSet<long>> competitionInvites = new Dictionary<long, HashSet<long>>();

		void AddCompetitionOperations()
		{
			On<CreateCompetitionRequest>("CreateCompetition", r => {
				var c = r.Info ?? new CompetitionInfo();
				Design(c.CourseDesignId);
				c.Id = NewId();
				c.CreatedByPlayerId = me.Id;
				c.CreatedByPlayerDisplayName = me.Name;
				c.DateCreated = Now;
				c.Finished = false;
				competitions[c.Id] = c;
				competitionEntries[c.Id] = new List<CompetitionResult>();
				competitionInvites[c.Id] = new HashSet<long>();
				return new CreateCompetitionResponse { CompetitionId = c.Id };
			});
			On<GetPlayersToInviteToCompetitionRequest>("GetPlayersToInviteToCompetition", r => {
				var c = Competition(r.CompetitionId);
				return new GetPlayersToInviteToCompetitionResponse {
					Players = Page(players.Values.Where(p => p != me).OrderBy(p => p.Name).Select(p => {
						var info = p.Info();
						info.Invited = competitionInvites[c.Id].Contains(p.Id);
						info.Played = competitionEntries[c.Id].Any(e => e.PlayerId == p.Id);
						return info;
					}), r.Filter, p => p.DisplayName)
				};
			});
			On<InvitePlayersToCompetitionRequest>("InvitePlayersToCompetition", r => {
				var c = MyCompetition(r.CompetitionId);
				var invited = (r.PlayerIds ?? new long[0]).Where(players.ContainsKey).ToArray();
				foreach (var id in invited) {
					if (competitionInvites[c.Id].Add(id)) {
						SendGameMessage(id, ApiConstants.GAME_TYPE_SHOW_JUMPING, "JoinCompetition", c.Id, me.Name + " invites you to the competition " + c.Title + ".");
					}
				}
				return new InvitePlayersToCompetitionResponse { InvitedPlayerIds = invited };
			});
			On<GetMyCompetitionsListRequest>("GetMyCompetitionsList", r => new GetMyCompetitionsListResponse {
				CompetitionsInfo = CompetitionList(c => c.CreatedByPlayerId == me.Id && OfType(c.CourseDesignTypeId, r.CourseDesignType) && InState(c, r.State), r.Filter, r.IncludePreviewBytes)
			});
			On<GetPublicCompetitionsListRequest>("GetPublicCompetitionsList", r => new GetPublicCompetitionsListResponse {
				CompetitionsInfo = CompetitionList(c => !c.PrivateCompetition && OfType(c.CourseDesignTypeId, r.CourseDesignType) && InState(c, r.State), r.Filter, r.IncludePreviewBytes)
			});
			On<GetCompetitionsICanPlayListRequest>("GetCompetitionsICanPlayList", r => new GetCompetitionsICanPlayListResponse {
				CompetitionsInfo = CompetitionList(c => Visible(c) && OfType(c.CourseDesignTypeId, r.CourseDesignType) && !c.Finished && c.OpenDateTime <= Now && (!Full(c) || Entry(c) != null), r.Filter, r.IncludePreviewBytes)
			});
			On<GetCompetitionInfoRequest>("GetCompetitionInfo", r => new GetCompetitionInfoResponse {
				CompetitionInfo = CompetitionOut(Competition(r.CompetitionId), r.IncludePreviewBytes)
			});
			On<JoinCompetitionRequest>("JoinCompetition", r => {
				var c = Playable(r.CompetitionId);
				if (c.OpenDateTime > Now) {
					throw Fail("The competition has not opened yet.");
				}
				var entry = Entry(c) ?? NewEntry(c);
				entry.HorseId = r.HorseId;
				entry.HorseName = r.HorseName;
				return new JoinCompetitionResponse { CourseDesignXml = designFiles[c.CourseDesignId] };
			});
			On<SubmitCompetitionResultRequest>("SubmitCompetitionResult", r => {
				var c = Playable(r.CompetitionId);
				var entry = Entry(c) ?? NewEntry(c);
				if (r.HorseId != null) {
					entry.HorseId = r.HorseId;
				}
				if (r.Performance != null && (entry.Performance == null || Score(r.Performance) < Score(entry.Performance))) {
					entry.Performance = r.Performance;
				}
				var ranked = Ranked(c);
				if (c.MaxPlayersAllowed > 0 && ranked.Count(e => e.Performance != null) >= c.MaxPlayersAllowed) {
					Finish(c);
				}
				return new SubmitCompetitionResultResponse { CurrentRank = entry.Rank, TotalNumberOfParticipants = ranked.Count, CompetitionIsFinished = c.Finished };
			});
			On<GetCompetitionResultsRequest>("GetCompetitionResults", r => {
				var c = Competition(r.CompetitionId);
				return new GetCompetitionResultsResponse { CompetitionId = c.Id, Results = Page(Ranked(c).Select(ResultOut<CompetitionResult>), r.Filter, e => e.PlayerDisplayName) };
			});
			On<GetMyResultsInCompetitionsRequest>("GetMyResultsInCompetitions", r => new GetMyResultsInCompetitionsResponse {
				Results = Page(competitions.Values.OrderByDescending(c => c.OpenDateTime).Where(c => Entry(c) != null && OfType(c.CourseDesignTypeId, r.CourseDesignType)).Select(c => {
					Ranked(c);
					var result = ResultOut<CompetitionResultExtended>(Entry(c));
					result.CompetitionInfo = CompetitionOut(c, r.IncludePreviewBytes);
					return result;
				}), r.Filter, e => e.Title)
			});
			On<CloseCompetitionRequest>("CloseCompetition", r => {
				Finish(MyCompetition(r.CompetitionId));
				return new CloseCompetitionResponse();
			});
			On<DeleteCompetitionRequest>("DeleteCompetition", r => {
				var c = MyCompetition(r.CompetitionId);
				competitions.Remove(c.Id);
				competitionEntries.Remove(c.Id);
				competitionInvites.Remove(c.Id);
				return new DeleteCompetitionResponse();
			});
			On<RateCompetitionRequest>("RateCompetition", r => {
				Competition(r.Id);
				return new RateCompetitionResponse();
			});
		}

		CompetitionInfo Competition(long id)
		{
			CompetitionInfo c = Stored(competitions, id, "competition");
			if (!c.Finished && c.CloseDateTime != DateTime.MinValue && c.CloseDateTime <= Now) {
				Finish(c);
			}
			return c;
		}

		CompetitionInfo MyCompetition(long id)
		{
			var c = Competition(id);
			if (c.CreatedByPlayerId != me.Id) {
				throw Fail("The competition belongs to another player.");
			}
			return c;
		}

		CompetitionInfo Playable(long id)
		{
			var c = Competition(id);
			if (c.Finished) {
				throw Fail("The competition is finished.");
			}
			if (!Visible(c)) {
				throw Fail("The competition is private.");
			}
			return c;
		}

		bool Visible(CompetitionInfo c)
		{
			return !c.PrivateCompetition || c.CreatedByPlayerId == me.Id || competitionInvites[c.Id].Contains(me.Id);
		}

		bool Full(CompetitionInfo c)
		{
			return c.MaxPlayersAllowed > 0 && competitionEntries[c.Id].Count >= c.MaxPlayersAllowed;
		}

		bool InState(CompetitionInfo c, CompetitionStates state)
		{
			switch (state) {
			case CompetitionStates.Ongoing:
				return !c.Finished && c.OpenDateTime <= Now;
			case CompetitionStates.Forthcoming:
				return !c.Finished && c.OpenDateTime > Now;
			case CompetitionStates.Finished:
				return c.Finished;
			default:
				return true;
			}
		}

		CompetitionResult Entry(CompetitionInfo c)
		{
			return competitionEntries[c.Id].FirstOrDefault(e => e.PlayerId == me.Id);
		}

		CompetitionResult NewEntry(CompetitionInfo c)
		{
			if (Full(c)) {
				throw Fail("The competition is full.");
			}
			var entry = new CompetitionResult { CompetitionId = c.Id, Title = c.Title, PrizeCupImageIndex = c.PrizeCupImageIndex, PlayerId = me.Id, PlayerDisplayName = me.Name, Rank = int.MaxValue };
			competitionEntries[c.Id].Add(entry);
			return entry;
		}

		static decimal Score(CompetitionPerformance p)
		{
			return p.TotalPenaltyPoints * 100000m + p.TimeAchievedSeconds;
		}

		/// <summary>Entries with a result first, best first, ranked 1, 2, ...; the others are unranked (int.MaxValue).</summary>
		List<CompetitionResult> Ranked(CompetitionInfo c)
		{
			var list = competitionEntries[c.Id].OrderBy(e => e.Performance == null).ThenBy(e => e.Performance == null ? 0 : Score(e.Performance)).ToList();
			for (int i = 0; i < list.Count; i++) {
				list[i].Rank = list[i].Performance != null ? i + 1 : int.MaxValue;
			}
			return list;
		}

		void Finish(CompetitionInfo c)
		{
			c.Finished = true;
			var winner = Ranked(c).FirstOrDefault(e => e.Performance != null);
			if (winner != null) {
				c.WinnerPlayerId = winner.PlayerId;
				c.WinnerPlayerDisplayName = winner.PlayerDisplayName;
				c.WinnerHorseId = winner.HorseId;
				c.WinnerHorseName = winner.HorseName;
			}
			foreach (var e in competitionEntries[c.Id]) {
				SendGameMessage(e.PlayerId, ApiConstants.GAME_TYPE_SHOW_JUMPING, "GetCompetitionResults", c.Id, "The competition " + c.Title + " has finished.");
			}
		}

		CompetitionInfoExtended[] CompetitionList(Func<CompetitionInfo, bool> where, ResultSetFilter filter, bool includePreviewBytes)
		{
			var list = competitions.Keys.ToList().Select(Competition).Where(where).OrderByDescending(c => c.OpenDateTime);
			return Page(list, filter, c => c.Title).Select(c => CompetitionOut(c, includePreviewBytes)).ToArray();
		}

		CompetitionInfoExtended CompetitionOut(CompetitionInfo c, bool includePreviewBytes)
		{
			var info = Copy<CompetitionInfoExtended>(c);
			info.NumPlayersPlayed = competitionEntries[c.Id].Count;
			var design = designs[c.CourseDesignId];
			info.CourseDesignInfo = Copy<CourseDesignExtendedInfo>(design);
			info.CourseDesignInfo.LockedForCompetitionId = c.Id;
			info.CourseDesignInfo.PreviewBytes = includePreviewBytes ? design.PreviewBytes : null;
			return info;
		}

		static T ResultOut<T>(CompetitionResult e) where T : CompetitionResult, new()
		{
			var result = Copy<T>(e);
			result.Performance = e.Performance ?? new CompetitionPerformance();
			return result;
		}
	}
}
