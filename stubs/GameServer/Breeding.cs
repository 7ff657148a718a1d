// Stand-in for the game's server (not available here): breeding. Horses are stored file by file
// as the client submits them; contests take entries before their event time and votes until
// voting ends; a horse for sale moves to the buyer for coins. Coins come only from sales, since
// in-app purchases are answered as unpaid.
using System;
using System.Collections.Generic;
using System.Linq;
using EvviTor;

namespace GameServer
{
	public partial class Server
	{
		readonly Dictionary<string, HorseData> horses = new Dictionary<string, HorseData>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, long> horseOwners = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
		readonly HashSet<string> sportHorses = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, HorseSaleData> horseSaleData = new Dictionary<string, HorseSaleData>(StringComparer.OrdinalIgnoreCase);
		readonly List<SaleInfo> sales = new List<SaleInfo>();
		readonly Dictionary<long, ContestInfoExtended> contests = new Dictionary<long, ContestInfoExtended>();
		readonly HashSet<long> privateContests = new HashSet<long>();
		readonly Dictionary<long, HashSet<long>> contestInvites = new Dictionary<long, HashSet<long>>();
		readonly List<ContestResult> contestEntries = new List<ContestResult>();
		readonly List<(long Entry, long Player, DateTime When)> votes = new List<(long, long, DateTime)>();

		void AddBreedingOperations()
		{
			On<GetHorseMetadataRequest>("GetHorseMetadata", r => new GetHorseMetadataResponse {
				Metadata = horses.ContainsKey(r.HorseId ?? "") ? Copy<HorseMetadata>(horses[r.HorseId]) : null
			});
			On<SubmitHorseDataRequest>("SubmitHorseData", r => SubmitHorseData(r.Data));
			On<GetHorseDataRequest>("GetHorseData", r => {
				var data = Copy<HorseData>(Horse(r.HorseId));
				if (!r.IncludeHorseTextureMeshAndPregnancy) {
					data.Texture = data.Mesh = data.PregnancyFolderFatherPedigree = data.PregnancyFolderFatherMesh = data.PregnancyFolderFatherTexture = null;
				}
				return new GetHorseDataResponse { Data = data };
			});
			On<GetMyHorsesInfoRequest>("GetMyHorsesInfo", r => new GetMyHorsesInfoResponse {
				MyHorsesInfo = Page(MyHorses().Select(h => HorseOut(h, false)), r.Filter, h => h.HorseName)
			});
			On<GetMySportHorsesInfoRequest>("GetMySportHorsesInfo", r => new GetMySportHorsesInfoResponse {
				SportHorsesInfo = Page(MyHorses().Where(h => sportHorses.Contains(h.HorseId) && !(r.horseIdsToIgnore ?? new string[0]).Contains(h.HorseId, StringComparer.OrdinalIgnoreCase))
					.Select(h => HorseOut(h, r.includePreviewBytes)), r.Filter, h => h.HorseName)
			});
			On<GetHorsePreviewPictureRequest>("GetHorsePreviewPicture", r => Horse(r.Id).PreviewPicture ?? new byte[0]);
			On<GetHorsePortraitPictureRequest>("GetHorsePortraitPicture", r => new GetHorsePortraitPictureResponse { PortraitPicture = Horse(r.Id).PortraitPicture });
			On<MakeSportHorseRequest>("MakeSportHorse", r => {
				sportHorses.Add(MyHorse(r.HorseId).HorseId);
				return new MakeSportHorseResponse { Info = r.HorseId };
			});
			On<CreateContestRequest>("CreateContest", r => CreateContest(r.Info, false));
			On<CreatePrivateContestRequest>("CreatePrivateContest", r => CreateContest(r.Info, true));
			On<GetContestsRequest>("GetContests", r => new GetContestsResponse {
				ContestsInfo = Page(contests.Keys.ToList().Select(Contest).Where(c => ContestVisible(c)
					&& (r.ContestState != (int)ContestStates.Enter || !c.Finished && c.EventDateTime > Now)
					&& (r.ContestState != (int)ContestStates.Voting || !c.Finished && c.EventDateTime <= Now)
					&& (r.ContestState != (int)ContestStates.Finished || c.Finished)
					&& (!r.OnlyContestsCreatedByMe || c.CreatedByPlayerId == me.Id)
					&& (!r.OnlyContestsIHaveEntered || Entries(c).Any(e => e.PlayerId == me.Id))
					&& (!r.OnlyContestsIHaveVoted || Entries(c).Any(e => VotedBy(e, me.Id)))).OrderByDescending(c => c.EventDateTime), r.Filter, c => c.Title)
					.Select(c => ContestOut(c, r.IncludePreviewBytes)).ToArray()
			});
			On<GetContestInfoRequest>("GetContestInfo", r => new GetContestInfoResponse { ContestInfo = ContestOut(Contest(r.ContestId), true) });
			On<GetPlayersToInviteToContestRequest>("GetPlayersToInviteToContest", r => {
				var c = Contest(r.ContestId);
				return new GetPlayersToInviteToContestResponse {
					Players = Page(players.Values.Where(p => p != me).OrderBy(p => p.Name).Select(p => {
						var info = p.Info();
						info.Invited = contestInvites[c.Id].Contains(p.Id);
						info.Played = Entries(c).Any(e => e.PlayerId == p.Id);
						return info;
					}), r.Filter, p => p.DisplayName)
				};
			});
			On<InvitePlayersToContestRequest>("InvitePlayersToContest", r => {
				var c = Contest(r.ContestId);
				if (c.CreatedByPlayerId != me.Id) {
					throw Fail("The contest belongs to another player.");
				}
				var invited = (r.PlayerIds ?? new long[0]).Where(players.ContainsKey).ToArray();
				foreach (var id in invited) {
					if (contestInvites[c.Id].Add(id)) {
						SendGameMessage(id, ApiConstants.GAME_TYPE_BREEDING, "JoinContest", c.Id, me.Name + " invites you to the contest " + c.Title + ".");
					}
				}
				return new InvitePlayersToContestResponse { InvitedPlayerIds = invited };
			});
			On<EnterContestRequest>("EnterContest", r => {
				var c = Contest(r.Entry.ContestId);
				var horse = MyHorse(r.Entry.HorseId);
				if (!ContestVisible(c) || c.Finished || c.EventDateTime <= Now) {
					throw Fail("The contest does not take entries.");
				}
				if (c.MaxPlayersAllowed > 0 && Entries(c).Count() >= c.MaxPlayersAllowed) {
					throw Fail("The contest is full.");
				}
				if (Entries(c).Any(e => string.Equals(e.HorseId, horse.HorseId, StringComparison.OrdinalIgnoreCase))) {
					throw Fail("The horse is in the contest already.");
				}
				contestEntries.Add(new ContestResult {
					Id = NewId(), ContestId = c.Id, HorseId = horse.HorseId, RiderName = r.Entry.RiderName, Title = c.Title,
					AwardTrophyNumber = c.AwardTrophyNumber, AwardMedalNumber = c.AwardMedalNumber, AwardRosetteNumber = c.AwardRosetteNumber, AwardRosetteCountryId = c.AwardRosetteCountryId,
					PlayerId = me.Id, PlayerDisplayName = me.Name, HorseName = horse.HorseName
				});
				return new EnterContestResponse();
			});
			On<GetContestResultsRequest>("GetContestResults", r => {
				var c = Contest(r.ContestId);
				return new GetContestResultsResponse {
					ContestId = c.Id,
					Results = Page(RankedEntries(c).Select(e => {
						var result = Copy<ContestResult>(e);
						result.VotedByMe = VotedBy(e, me.Id);
						HorseData h;
						result.Horse = horses.TryGetValue(e.HorseId, out h) ? HorseOut(h, r.IncludePreviewPicture) : new HorseData { HorseId = e.HorseId, HorseName = e.HorseName };
						if (h != null) {
							result.Horse.Pedigree = r.IncludePedigree ? h.Pedigree : null;
							result.Horse.PortraitPicture = r.IncludePortraitPicture ? h.PortraitPicture : null;
						}
						return result;
					}), r.Filter, e => e.HorseName)
				};
			});
			On<SubmitContestVoteRequest>("SubmitContestVote", r => {
				var c = Contest(r.ContestId);
				var entry = Entries(c).FirstOrDefault(e => string.Equals(e.HorseId, r.HorseId, StringComparison.OrdinalIgnoreCase));
				if (entry == null) {
					throw Fail("The horse is not in the contest.");
				}
				if (c.Finished || c.EventDateTime > Now) {
					throw Fail("Voting is not open.");
				}
				if (VotedBy(entry, me.Id)) {
					throw Fail("You have voted for this horse already.");
				}
				votes.Add((entry.Id, me.Id, Now));
				return new SubmitContestVoteResponse();
			});
			On<GetHorsesSaleDataRequest>("GetHorsesSaleData", r => new GetHorsesSaleDataResponse {
				SaleData = (r.HorseIds ?? new string[0]).Select(id => horseSaleData.ContainsKey(id ?? "") ? horseSaleData[id] : new HorseSaleData { HorseId = id }).ToArray()
			});
			On<SubmitHorseSaleDataRequest>("SubmitHorseSaleData", r => {
				horseSaleData[MyHorse(r.SaleData.HorseId).HorseId] = r.SaleData;
				return new SubmitHorseSaleDataResponse();
			});
			On<PurchaseHorseRequest>("PurchaseHorse", PurchaseHorse);
			On<GetSalesInfoRequest>("GetSalesInfo", r => new GetSalesInfoResponse {
				SalesInfo = Page(sales.Where(s => (r.SaleInfoType == SaleInfoTypes.MySales ? s.FromPlayerId : s.ToPlayerId) == me.Id
					&& (r.saleIds == null || r.saleIds.Length == 0 || r.saleIds.Contains(s.Id))).OrderByDescending(s => s.DateAndTime), r.Filter, s => s.HorseName)
					.Select(s => {
						var sale = Copy<SaleInfo>(s);
						sale.SoldByMe = s.FromPlayerId == me.Id;
						sale.PurchasedByMe = s.ToPlayerId == me.Id;
						HorseData h;
						sale.Horse = horses.TryGetValue(s.HorseId, out h) ? HorseOut(h, r.IncludePreviewBytes) : new HorseData { HorseId = s.HorseId, HorseName = s.HorseName };
						return sale;
					}).ToArray()
			});
			On<GetMyCoinsInfoRequest>("GetMyCoinsInfo", r => new GetMyCoinsInfoResponse {
				Info = new CoinsInfo { PlayerId = me.Id, DisplayName = me.Name, Coins = me.Coins, CoinsEarned = me.CoinsEarned, CoinsSpent = me.CoinsSpent }
			});
			On<DoInAppPurchaseRequest>("DoInAppPurchase", r => {
				throw Fail("The purchase has not been paid.");
			});
			On<GetBreedingStatsRequest>("GetBreedingStats", r => BreedingStats());
		}

		object SubmitHorseData(HorseData data)
		{
			Guid guid;
			if (data == null || !Guid.TryParse(data.HorseId, out guid)) {
				throw Fail("The horse has no id.");
			}
			HorseData horse;
			if (horses.TryGetValue(data.HorseId, out horse)) {
				MyHorse(data.HorseId);
			} else {
				horse = new HorseData { HorseId = data.HorseId };
				horses[horse.HorseId] = horse;
				horseOwners[horse.HorseId] = me.Id;
			}
			if (!string.IsNullOrEmpty(data.HorseName)) {
				horse.HorseName = data.HorseName;
			}
			// Each file that came along replaces the stored one, together with its time.
			foreach (var field in typeof(HorseData).GetFields().Where(f => f.FieldType == typeof(byte[]))) {
				if (field.GetValue(data) != null) {
					field.SetValue(horse, field.GetValue(data));
					var time = typeof(HorseMetadata).GetField(field.Name + "LastModifiedTime");
					time.SetValue(horse, time.GetValue(data));
				}
			}
			return new SubmitHorseDataResponse { HorseId = horse.HorseId, Updated = true };
		}

		HorseData Horse(string id)
		{
			return Stored(horses, id, "horse");
		}

		HorseData MyHorse(string id)
		{
			var horse = Horse(id);
			if (horseOwners[horse.HorseId] != me.Id) {
				throw Fail("The horse belongs to another player.");
			}
			return horse;
		}

		IEnumerable<HorseData> MyHorses()
		{
			return horses.Values.Where(h => horseOwners[h.HorseId] == me.Id).OrderBy(h => h.HorseName);
		}

		/// <summary>The horse's metadata, with the preview picture when asked for.</summary>
		static HorseData HorseOut(HorseData h, bool includePreviewPicture)
		{
			var data = Copy<HorseData>(Copy<HorseMetadata>(h));
			data.PreviewPicture = includePreviewPicture ? h.PreviewPicture : null;
			return data;
		}

		object PurchaseHorse(PurchaseHorseRequest r)
		{
			var horse = Horse(r.HorseId);
			var seller = PlayerById(horseOwners[horse.HorseId]);
			HorseSaleData sale;
			if (seller == me) {
				throw Fail("You own this horse already.");
			}
			if (!horseSaleData.TryGetValue(horse.HorseId, out sale) || !sale.ForSale) {
				throw Fail("The horse is not for sale.");
			}
			if (me.Coins < sale.Price) {
				throw Fail("You do not have enough coins.");
			}
			me.Coins -= sale.Price;
			me.CoinsSpent += sale.Price;
			seller.Coins += sale.Price;
			seller.CoinsEarned += sale.Price;
			horseOwners[horse.HorseId] = me.Id;
			sportHorses.Remove(horse.HorseId);
			horseSaleData.Remove(horse.HorseId);
			var info = new SaleInfo {
				Id = NewId(), HorseId = horse.HorseId, HorseName = horse.HorseName, FromPlayerId = seller.Id, FromPlayer = seller.Name,
				ToPlayerId = me.Id, ToPlayer = me.Name, Price = sale.Price, DateAndTime = Now
			};
			sales.Add(info);
			return new PurchaseHorseResponse { Info = info.Id.ToString() };
		}

		object CreateContest(ContestInfo info, bool isPrivate)
		{
			var c = Copy<ContestInfoExtended>(info ?? new ContestInfo());
			c.Id = NewId();
			c.CreatedByPlayerId = me.Id;
			c.CreatedByPlayerDisplayName = me.Name;
			c.DateCreated = Now;
			contests[c.Id] = c;
			contestInvites[c.Id] = new HashSet<long>();
			if (isPrivate) {
				privateContests.Add(c.Id);
			}
			return new CreateContestResponse { ContestId = c.Id };
		}

		ContestInfoExtended Contest(long id)
		{
			ContestInfoExtended c = Stored(contests, id, "contest");
			if (!c.Finished && c.EndVotingDateTime != DateTime.MinValue && c.EndVotingDateTime <= Now) {
				c.Finished = true;
				c.FinishedDateTime = Now;
				var winner = RankedEntries(c).FirstOrDefault();
				if (winner != null) {
					c.WinnerPlayerId = winner.PlayerId;
					c.WinnerPlayerDisplayName = winner.PlayerDisplayName;
					c.WinnerHorseId = winner.HorseId;
					c.WinnerHorseName = winner.HorseName;
					c.NumVotesForTheWinner = winner.NumVotes;
				}
			}
			return c;
		}

		bool ContestVisible(ContestInfoExtended c)
		{
			return !privateContests.Contains(c.Id) || c.CreatedByPlayerId == me.Id || contestInvites[c.Id].Contains(me.Id);
		}

		IEnumerable<ContestResult> Entries(ContestInfoExtended c)
		{
			return contestEntries.Where(e => e.ContestId == c.Id);
		}

		bool VotedBy(ContestResult e, long player)
		{
			return votes.Any(v => v.Entry == e.Id && v.Player == player);
		}

		/// <summary>Entries by votes, most first, ranked 1, 2, ...</summary>
		List<ContestResult> RankedEntries(ContestInfoExtended c)
		{
			var list = Entries(c).ToList();
			foreach (var e in list) {
				e.NumVotes = votes.Count(v => v.Entry == e.Id);
			}
			list = list.OrderByDescending(e => e.NumVotes).ThenBy(e => e.Id).ToList();
			for (int i = 0; i < list.Count; i++) {
				list[i].Rank = i + 1;
			}
			return list;
		}

		ContestInfoExtended ContestOut(ContestInfoExtended c, bool includePreviewBytes)
		{
			var info = Copy<ContestInfoExtended>(c);
			info.NumPlayersEnteredContest = Entries(c).Count();
			info.NumPlayersVoted = votes.Where(v => Entries(c).Any(e => e.Id == v.Entry)).Select(v => v.Player).Distinct().Count();
			info.PreviewBackgroundColor = c.PreviewBackgroundColor ?? new RGBColor();
			info.PreviewBytes = includePreviewBytes ? c.PreviewBytes : null;
			return info;
		}

		object BreedingStats()
		{
			var weekAgo = Now.AddDays(-7);
			var popular = votes.Where(v => v.When >= weekAgo).GroupBy(v => v.Entry).OrderByDescending(g => g.Count()).FirstOrDefault();
			var expensive = sales.Where(s => s.DateAndTime >= weekAgo).OrderByDescending(s => s.Price).FirstOrDefault();
			var stats = new GetBreedingStatsResponse {
				TotalTurnover = sales.Sum(s => s.Price),
				TotalNumberOfSales = sales.Count,
				TotalNumberOfContests = contests.Count,
				TotalNumberOfLikes = votes.Count,
				TotalNumberOfHorses = horses.Count,
				HorseSalesByDay = sales.GroupBy(s => s.DateAndTime.Date).OrderBy(g => g.Key).Select(g => new object[] { g.Key, g.Count() }).ToArray(),
				ContestVoteByDay = votes.GroupBy(v => v.When.Date).OrderBy(g => g.Key).Select(g => new object[] { g.Key, g.Count() }).ToArray()
			};
			if (popular != null) {
				var entry = contestEntries.First(e => e.Id == popular.Key);
				stats.MostPopularHorseOfTheWeekId = entry.HorseId;
				stats.MostPopularHorseOfTheWeekName = entry.HorseName;
				stats.MostPopularHorseOfTheWeekOwnerId = entry.PlayerId;
				stats.MostPopularHorseOfTheWeekOwnerName = entry.PlayerDisplayName;
				stats.MostPopularHorseOfTheWeekNumVotes = popular.Count();
			}
			if (expensive != null) {
				stats.MostExpensiveHorseOfTheWeekId = expensive.HorseId;
				stats.MostExpensiveHorseOfTheWeekName = expensive.HorseName;
				stats.MostExpensiveHorseOfTheWeekOwnerId = expensive.ToPlayerId;
				stats.MostExpensiveHorseOfTheWeekOwnerName = expensive.ToPlayer;
				stats.MostExpensiveHorseOfTheWeekPriceSold = expensive.Price;
			}
			return stats;
		}
	}
}
