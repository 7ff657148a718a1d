/*
 * Request and response data classes that carry each named operation's inputs and results, grouped
 * one operation per region. Each class is marked Serializable and holds only public fields, so
 * those field names and types make up its serialized form. Several requests share ResultSetFilter
 * for paging, while the public course design list request pages with its own PageIndex and
 * NumRowsPerPage. LoginResponse returns a Token that LogoutRequest sends back; no other class here
 * carries a token. Some ToString overrides build multi-line text, one element per line, and others
 * print counts or array type names.
 */
using System;

namespace EvviTor
{
	#region GetPlayerEmoticonPictureIds
	[Serializable]
	public class GetPlayerEmoticonPictureIdsResponse
	{
		/// <summary>
		/// Picture ids come back as strings, while SetPlayerEmoticonPictureIdRequest sets one at a
		/// time by an int EmoticonId and a string PictureId.
		/// </summary>
		public String[] EmoticonPictureIds;
		public long PlayerId;
	}
	#endregion
}

namespace EvviTor
{
	#region GetPlayerInfo
	[Serializable]
	public class GetPlayerInfoRequest
	{
		public long PlayerId;
	}

	[Serializable]
	public class GetPlayerInfoResponse
	{
		/// <summary>
		/// The three team arrays split teams by the player's role. ToString prints only the owner
		/// array, and as an array it shows its type name rather than its teams.
		/// </summary>
		public PlayerInfo Player;
		public TeamInfo[] TeamsOfWhichPlayerIsOwner;
		public TeamInfo[] TeamsOfWhichPlayerIsManager;
		public TeamInfo[] TeamsOfWhichPlayerIsMember;
		
		/// <summary>
		/// Formatted by ToString with the current culture, so the printed date differs between
		/// machines.
		/// </summary>
		public DateTime FirstLoginDate;
		
		public int NumCourseDesignsCreated;
		public int NumTimesCourseDesignsDownloaded;
		/// <summary>
		/// Each average sits beside a count of the ratings behind it. Two averages can only be
		/// combined correctly when weighted by those counts: 4.0 over 3 ratings and 2.0 over 1
		/// rating gives (12 + 2) / 4 = 3.5, not 3.0.
		/// </summary>
		public float AverageCourseDesignsRating;
		public int AverageCourseDesignsRatingNumRatings;
		/// <summary>
		/// A string, to match RateCourseDesignRequest.Id. The competition ids below are longs, to
		/// match RateCompetitionRequest.Id.
		/// </summary>
		public String LastCreatedPublicCourseDesignId;
		
		public int NumCompetitionsCreated;
		/// <summary>
		/// Distinct and Total differ when one player enters several competitions. One player
		/// entering two competitions counts 1 in Distinct and 2 in Total.
		/// </summary>
		public int NumPlayersCompetedInCompetitionsCreatedDistinct;
		public int NumPlayersCompetedInCompetitionsCreatedTotal;
		public float AverageCompetitionsRating;
		public int AverageCompetitionsRatingNumRatings;
		public long LastCreatedPublicCompetitionId;
		
		public int NumCompetitionsPlayed;
		public long LastPlayedPublicCompetitionId;
		
		/// <summary>
		/// ToString prints this array by its type name, not its ranks.
		/// </summary>
		public int[] RanksInPublicCompetitions;

		/// <summary>
		/// Neither the breeding contest fields nor OtherInfo appear in ToString.
		/// </summary>
		public int NumBreedingContestsCreated;
		public int NumPlayersCompetedInBreedingContestsCreatedDistinct;
		public int NumPlayersCompetedInBreedingContestsCreatedTotal;
		public long LastBreedingContestCreated;

		public int NumBreedingContestsParticipated;
		public int NumHorsesParticipatedInBreedingContests;

		public string[] OtherInfo;
		
		
		/// <summary>
		/// Formats fifteen of the fields through one format string. Any field added to this output
		/// needs both a new {n} placeholder and a matching argument in the same position.
		/// </summary>
		public override string ToString ()
		{
			return string.Format("[GetPlayerInfoResponse Player={0}, TeamsOfWhichPlayerIsOwner={1}, FirstLoginDate={2}, NumCourseDesignsCreated={3}, NumTimesCourseDesignsDownloaded={4}, AverageCourseDesignsRating={5}, LastCreatedPublicCourseDesignId={6}, NumCompetitionsCreated={7}, NumPlayersCompetedInCompetitionsCreatedDistinct={8}, NumPlayersCompetedInCompetitionsCreatedTotal={9}, AverageCompetitionsRating={10}, LastCreatedPublicCompetitionId={11},  NumCompetitionsPlayed={12}, LastPlayedPublicCompetitionId={13}, RanksInPublicCompetitions={14}]", Player, TeamsOfWhichPlayerIsOwner, FirstLoginDate, NumCourseDesignsCreated, NumTimesCourseDesignsDownloaded, AverageCourseDesignsRating, LastCreatedPublicCourseDesignId, NumCompetitionsCreated, NumPlayersCompetedInCompetitionsCreatedDistinct, NumPlayersCompetedInCompetitionsCreatedTotal, AverageCompetitionsRating, LastCreatedPublicCompetitionId, NumCompetitionsPlayed, LastPlayedPublicCompetitionId, RanksInPublicCompetitions);
		}
	}
	#endregion
}

namespace EvviTor
{
	#region GetPlayerPortraitPicture
	
	[Serializable]
	public class GetPlayerPortraitPictureRequest
	{
		public long PlayerId;
		/// <summary>
		/// A preferred width only, given as an int. The returned PortraitPicture is a raw byte
		/// array with no size field beside it.
		/// </summary>
		public int PreferredWidth;
	}

	[Serializable]
	public class GetPlayerPortraitPictureResponse
	{
		public Byte[] PortraitPicture;
	}
	#endregion
}

namespace EvviTor
{
	#region GetPlayerResultsInCompetitions
	
	[Serializable]
	public class GetPlayerResultsInCompetitionsRequest
	{
		public long PlayerId;
		/// <summary>
		/// An int code, not an enum, and the same field appears in the competition and course
		/// design list requests.
		/// </summary>
		public int CourseDesignType;
		public ResultSetFilter Filter;
	}

	[Serializable]
	public class GetPlayerResultsInCompetitionsResponse
	{
		public CompetitionResultExtended[] Results;
		
		/// <summary>
		/// Puts each result on its own line between a header line and a closing bracket. The
		/// foreach needs Results to be non-null, and it types each element as CompetitionResult.
		/// </summary>
		public override string ToString ()
		{
			String str =  "[GetPlayerResultsInCompetitionsResponse \r\n";
			foreach (CompetitionResult res in Results)
			{
				str += res.ToString() + "\r\n";
			}
			str += "]";
			return str;
		}
	}
	#endregion
}

namespace EvviTor
{
	#region GetPlayersRequestedToJoinTeam
	
	[Serializable]
	public class GetPlayersRequestedToJoinTeamRequest
	{
		public long TeamId;
		/// <summary>
		/// Paging and filtering for the returned Players go through the shared ResultSetFilter
		/// rather than separate fields.
		/// </summary>
		public ResultSetFilter Filter;
	}

	[Serializable]
	public class GetPlayersRequestedToJoinTeamResponse
	{
		public PlayerInfo[] Players;
	}
	#endregion
}

namespace EvviTor
{
	#region GetPlayersToChat
	
	[Serializable]
	public class GetPlayersToChatRequest
	{
		public ResultSetFilter Filter;
	}

	[Serializable]
	public class GetPlayersToChatResponse
	{
		public PlayerInfo[] Players;
		
		/// <summary>
		/// Lines here end with "\n" only, while the competition result responses use "\r\n".
		/// Players must be non-null for the loop to run.
		/// </summary>
		public override string ToString ()
		{
			string str = "[GetPlayersToChatResponse \n";
			foreach(PlayerInfo plInf in Players)
			{
				str += plInf.ToString() + "\n";
			}
			str += "]";
			
			return str;
		}
 	}
	#endregion
}


namespace EvviTor
{
	#region GetPlayersToInviteToCompetition
	
	[Serializable]
	public class GetPlayersToInviteToCompetitionRequest
	{
		public long CompetitionId;
		public ResultSetFilter Filter;
	}

	[Serializable]
	public class GetPlayersToInviteToCompetitionResponse
	{
		public PlayerInfo[] Players;
		
		/// <summary>
		/// Same layout as the chat player list. Two players give the header, two element lines, and
		/// a closing "]".
		/// </summary>
		public override string ToString ()
		{
			string str = "[GetPlayersToInviteToCompetitionResponse \n";
			foreach(PlayerInfo plInf in Players)
			{
				str += plInf.ToString() + "\n";
			}
			str += "]";
			
			return str;
		}
 	}
	#endregion
}

namespace EvviTor
{
	#region GetPlayersToInviteToContest
	
	[Serializable]
	public class GetPlayersToInviteToContestRequest
	{
		public long ContestId;
		public ResultSetFilter Filter;
	}

	[Serializable]
	public class GetPlayersToInviteToContestResponse
	{
		public PlayerInfo[] Players;
		
		/// <summary>
		/// Builds the same text as the competition invite list, under its own header.
		/// </summary>
		public override string ToString ()
		{
			string str = "[GetPlayersToInviteToContestResponse \n";
			foreach(PlayerInfo plInf in Players)
			{
				str += plInf.ToString() + "\n";
			}
			str += "]";
			
			return str;
		}
 	}
	#endregion
}

namespace EvviTor
{
	#region GetPublicCompetitionsList
	
	[Serializable]
	public class GetPublicCompetitionsListRequest
	{
		public int CourseDesignType;
		public CompetitionStates State;
		public ResultSetFilter Filter;
		/// <summary>
		/// When false, the response presumably leaves out preview image bytes, which keeps list
		/// results smaller. The same flag appears on the course design and sales requests.
		/// </summary>
		public bool IncludePreviewBytes;
	}

	[Serializable]
	public class GetPublicCompetitionsListResponse
	{
		public CompetitionInfoExtended[] CompetitionsInfo;
		
		
		/// <summary>
		/// The header ends in "\n", but each element line ends in "\r\n", so one string mixes both
		/// line endings.
		/// </summary>
		public override string ToString ()
		{
			string str = "[GetPublicCompetitionsListResponse:\n";
			foreach (CompetitionInfoExtended res in CompetitionsInfo)
			{
				str += res.ToString() + "\r\n";
			}
			str += "]";
			return str;
		}
	}
	#endregion
}

namespace EvviTor
{
	#region GetPublicCourseDesignsList
	
	[Serializable]
	public class GetPublicCourseDesignsListRequest
	{
		public bool CreatedByOtherPlayersOnly;
		public bool AvailableForAllToDownloadOnly;
		public int CourseDesignType;
		public string SearchString;
		/// <summary>
		/// Paging here uses PageIndex and NumRowsPerPage instead of a ResultSetFilter. SortType is
		/// an int code.
		/// </summary>
		public int SortType ;
		public int PageIndex;
		public int NumRowsPerPage;
		public bool IncludePreviewBytes;
	}

	[Serializable]
	public class GetPublicCourseDesignsListResponse
	{
		/// <summary>
		/// A lower-case field name. Renaming it changes the serialized form, as with any public
		/// field here.
		/// </summary>
		public CourseDesignExtendedInfo[] courseDesignsInfo;
		
		public override string ToString ()
		{
			String str = "[GetPublicCourseDesignsListResponse:\r\n";
			foreach (CourseDesignExtendedInfo cdInfo in courseDesignsInfo)
			{
				str += cdInfo.ToString() + "\r\n";				
			}
			str += "]";
			return str;
		}
	}
	#endregion
}

namespace EvviTor
{
	#region GetPublicCourseDesignsList2
	
	[Serializable]
	public class GetPublicCourseDesignsListResponse2
	{
		public CourseDesignExtendedInfo2[] courseDesignsInfo;
		
		/// <summary>
		/// Same output as GetPublicCourseDesignsListResponse, but over CourseDesignExtendedInfo2
		/// elements and under its own header.
		/// </summary>
		public override string ToString ()
		{
			String str = "[GetPublicCourseDesignsListResponse2:\r\n";
			foreach (CourseDesignExtendedInfo2 cdInfo in courseDesignsInfo)
			{
				str += cdInfo.ToString() + "\r\n";				
			}
			str += "]";
			return str;
		}
	}
	#endregion
}

namespace EvviTor
{
	#region GetPublicDiscussionChats
	
	[Serializable]
	public class GetPublicDiscussionChatsRequest
	{
		public ResultSetFilter Filter;
	}

	[Serializable]
	public class GetPublicDiscussionChatsResponse
	{
		public ChatInfo[] Chats;
		
		public override string ToString ()
		{
			// Prints the array's type name, not the chats it holds.
			return string.Format("[GetPublicDiscussionChatsResponse Chats={0}]", Chats);
		}
	}
	#endregion
}

namespace EvviTor
{
	#region GetSalesInfo
	
	[Serializable]
	public class GetSalesInfoRequest
	{
		public SaleInfoTypes SaleInfoType;
		public bool IncludePreviewBytes;
		public ResultSetFilter Filter;
		/// <summary>
		/// A list of sale ids, alongside a SaleInfoType and a ResultSetFilter, in one request.
		/// </summary>
		public long[] saleIds;
	}

	[Serializable]
	public class GetSalesInfoResponse
	{
		public SaleInfo[] SalesInfo;
	}
	#endregion
}

namespace EvviTor
{
	#region GetTeamIcon
	
	[Serializable]
	public class GetTeamIconRequest
	{
		public long TeamId;
		public int PreferredWidth;
	}

	[Serializable]
	public class GetTeamIconResponse
	{
		public Byte[] IconBytes;
		
		public override string ToString ()
		{
			// Prints the byte count instead of the bytes. A null array prints 0, and a 2048-byte
			// icon prints "IconBytes=2048".
			return string.Format("[GetTeamIconResponse IconBytes={0}]", IconBytes == null? 0: IconBytes.Length);
		}
	}
	#endregion
}

namespace EvviTor
{
	#region GetTeamInfo
	
	[Serializable]
	public class GetTeamInfoRequest
	{
		public long TeamId;
		/// <summary>
		/// Presumably asks for the team's players to be included in the returned TeamInfo.
		/// GetTeamsRequest and GetPlayerTeamsRequest have their own flags for this.
		/// </summary>
		public bool IncludePlayers;
	}

	[Serializable]
	public class GetTeamInfoResponse
	{
		public TeamInfo Team;
	}
	#endregion
}

namespace EvviTor
{
	#region GetTeamInvitedPlayers
	
	[Serializable]
	public class GetTeamInvitedPlayersRequest
	{
		public long TeamId;
		public ResultSetFilter Filter;
	}

	[Serializable]
	public class GetTeamInvitedPlayersResponse
	{
		public PlayerInfo[] Players;
	}
	#endregion
}

namespace EvviTor
{
	#region GetTeamResultsInCompetitions
	
	[Serializable]
	public class GetTeamResultsInCompetitionsRequest
	{
		public long TeamId;
		/// <summary>
		/// Unlike the player results request, team results can be asked to include private
		/// competitions.
		/// </summary>
		public bool IncludePrivateCompetitions;
		public int CourseDesignType;
		public ResultSetFilter Filter;
	}

	[Serializable]
	public class GetTeamResultsInCompetitionsResponse
	{
		public CompetitionResultExtended[] Results;
		
		/// <summary>
		/// Same layout as the player results text. Results must be non-null for the loop to run.
		/// </summary>
		public override string ToString ()
		{
			String str =  "[GetTeamResultsInCompetitionsResponse \r\n";
			foreach (CompetitionResult res in Results)
			{
				str += res.ToString() + "\r\n";
			}
			str += "]";
			return str;
		}
	}
	#endregion
}

namespace EvviTor
{
	#region GetTeams
	
	[Serializable]
	public class GetTeamsRequest
	{
		public bool IncludeTeamPlayers;
		public ResultSetFilter Filter;
	}

	[Serializable]
	public class GetTeamsResponse
	{
		public TeamInfo[] Teams;
		
		public override String ToString ()
		{
			// Teams is printed by its array type name, so the text does not show how many teams
			// there are.
			String str = string.Format("[GetTeamsResponse Teams={0}]", Teams);
			return str;
		}
	}
	#endregion
}

namespace EvviTor
{
	#region GetPlayerTeams
	[Serializable]
	public class GetPlayerTeamsRequest
	{
		public long PlayerId;
		public bool IncludeMemberPlayers;
	}

	[Serializable]
	public class GetPlayerTeamsResponse
	{
		public TeamInfo[] TeamsOfWhichPlayerIsOwner;
		public TeamInfo[] TeamsOfWhichPlayerIsManager;
		/// <summary>
		/// Named differently from TeamsOfWhichPlayerIsMember in GetPlayerInfoResponse, though it
		/// fills the matching role.
		/// </summary>
		public TeamInfo[] PlayerTeamMembership;
		
		public override string ToString ()
		{
			return string.Format("[GetPlayerTeamsResponse TeamsOfWhichPlayerIsOwner={0}, TeamsOfWhichPlayerIsManager={1}, PlayerTeamMembership={2}]", TeamsOfWhichPlayerIsOwner, TeamsOfWhichPlayerIsManager, PlayerTeamMembership);
		}
	}
	#endregion
}

namespace EvviTor
{
	#region InvitePlayersToCompetition
	
	[Serializable]
	public class InvitePlayersToCompetitionRequest
	{
		public long CompetitionId;
		/// <summary>
		/// The response returns the ids actually invited as a separate array, which may differ from
		/// the ids sent here.
		/// </summary>
		public long[] PlayerIds;
	}

	[Serializable]
	public class InvitePlayersToCompetitionResponse
	{
		public long[] InvitedPlayerIds;
		
		/// <summary>
		/// Adds ", " after every id, the last one included. Ids 5 and 7 give
		/// "[InvitePlayersToCompetitionResponse \n5, 7, ]".
		/// </summary>
		public override string ToString ()
		{
			string str = "[InvitePlayersToCompetitionResponse \n";
			foreach(long inv in InvitedPlayerIds)
			{
				str += inv + ", ";
			}
			str += "]";
			
			return str;
		}		
	}
	#endregion
}

namespace EvviTor
{
	#region InvitePlayersToContest
	
	[Serializable]
	public class InvitePlayersToContestRequest
	{
		public long ContestId;
		public long[] PlayerIds;
	}

	[Serializable]
	public class InvitePlayersToContestResponse
	{
		public long[] InvitedPlayerIds;
		
		/// <summary>
		/// Same format as the competition invite text. A single id 9 gives
		/// "[InvitePlayersToContestResponse \n9, ]".
		/// </summary>
		public override string ToString ()
		{
			string str = "[InvitePlayersToContestResponse \n";
			foreach(long inv in InvitedPlayerIds)
			{
				str += inv + ", ";
			}
			str += "]";
			
			return str;
		}		
	}
	#endregion
}

namespace EvviTor
{
	#region InvitePlayersToJoinTeam
	
	[Serializable]
	public class InvitePlayersToJoinTeamRequest
	{
		public long TeamId;
		public long[] PlayerIds;
	}

	[Serializable]
	public class InvitePlayersToJoinTeamResponse
	{
		public long[] InvitedPlayerIds;
		
		/// <summary>
		/// Same trailing-separator format as the other invite responses. InvitedPlayerIds must be
		/// non-null for the loop to run.
		/// </summary>
		public override string ToString ()
		{
			String str = "[InvitePlayersToJoinTeamResponse \n";
			foreach(long inv in InvitedPlayerIds)
			{
				str += inv + ", ";
			}
			str += "]";
			
			return str;
		}
	}
	#endregion
}

namespace EvviTor
{
	#region JoinCompetition
	
	[Serializable]
	public class JoinCompetitionRequest
	{
		public long CompetitionId;
		/// <summary>
		/// The horse is named by a string id, as in SubmitCompetitionResultRequest,
		/// SubmitContestVoteRequest and the horse purchase and sale classes.
		/// </summary>
		public String HorseId;
		public String HorseName;
	}

	[Serializable]
	public class JoinCompetitionResponse
	{
		public Byte[] CourseDesignXml;
		
		public override string ToString ()
		{
			// Prints the length of the course design bytes rather than their content. A null array
			// prints 0.
			return string.Format("[JoinCompetitionResponse CourseDesignXml bytes = {0}]", CourseDesignXml == null? 0: CourseDesignXml.Length);
		}
	}
	#endregion
}

namespace EvviTor
{
	#region JoinTeam
	
	[Serializable]
	public class JoinTeamRequest
	{
		public long TeamId;
	}

	[Serializable]
	public class JoinTeamResponse
	{
	}
	#endregion
}

namespace EvviTor
{
	#region LeaveTeam
	
	[Serializable]
	public class LeaveTeamRequest
	{
		public long TeamId;
	}

	[Serializable]
	public class LeaveTeamResponse
	{
	}
	#endregion
}

namespace EvviTor
{
	#region Login
	
	[Serializable]
	public class LoginRequest
	{
		/// <summary>
		/// Two alternative player id fields sit side by side. ToString prints both together with
		/// DisplayName.
		/// </summary>
		public String GameCenterPlayerId;
		public String LiveAuthPlayerId; 
		public String DisplayName;
		public String DeviceModel;
		public String DeviceName;
		public String DeviceType;
		public String DeviceUniqueIdentifier;
		public String OperatingSystem;
		
		/// <summary>
		/// Only the three identity fields are printed. The device and operating system fields are
		/// left out of the text.
		/// </summary>
		public override string ToString ()
		{
			return string.Format("LoginRequest GameCenterPlayerId={0} LiveAuthPlayerId={1} DisplayName={2})", GameCenterPlayerId, LiveAuthPlayerId, DisplayName);
		}
	}

	[Serializable]
	public class LoginResponse
	{
		/// <summary>
		/// The value a caller keeps after login and sends back in LogoutRequest.Token.
		/// </summary>
		public String Token;
	}
	#endregion
}

namespace EvviTor
{
	#region Logout
	
	[Serializable]
	public class LogoutRequest
	{
		public String Token;
	}

	[Serializable]
	public class LogoutResponse
	{
	}
	#endregion
}

namespace EvviTor
{
	#region MakeSportHorse
	
	[Serializable]
	public class MakeSportHorseRequest
	{
		public String HorseId;
		public String Info;
	}

	[Serializable]
	public class MakeSportHorseResponse
	{
		public String Info;
		
		public override string ToString ()
		{
			return string.Format("[MakeSportHorseResponse Info={0}]", Info);
		}
	}
	#endregion
}

namespace EvviTor
{
	#region PurchaseHorse
	
	[Serializable]
	public class PurchaseHorseRequest
	{
		public String HorseId;
		public long ContestId;
		/// <summary>
		/// An array of strings, while PurchaseHorseResponse.Info is a single string.
		/// </summary>
		public String[] Info;
	}

	[Serializable]
	public class PurchaseHorseResponse
	{
		public String Info;
	}
	#endregion
	
	
}

namespace EvviTor
{
	#region RateCompetition
	
	[Serializable]
	public class RateCompetitionRequest
	{
		public long Id;
		/// <summary>
		/// Uses the same CourseDesignRating type as RateCourseDesignRequest, though this Id is a
		/// long competition id.
		/// </summary>
		public CourseDesignRating Rating;
	}

	[Serializable]
	public class RateCompetitionResponse
	{
	}
	#endregion
}

namespace EvviTor
{
	#region RateCourseDesign
	
	
	[Serializable]
	public class RateCourseDesignRequest
	{
		public string Id;
		public CourseDesignRating Rating;
	}

	[Serializable]
	public class RateCourseDesignResponse
	{
	}
	#endregion
}

namespace EvviTor
{
	#region RemoveChatFromPlayerUI
	
	[Serializable]
	public class RemoveChatFromPlayerUIRequest
	{
		public long ChatId;
	}

	[Serializable]
	public class RemoveChatFromPlayerUIResponse
	{
	}
	#endregion
}

namespace EvviTor
{
	#region RemovePlayerFromTeam
	
	[Serializable]
	public class RemovePlayerFromTeamRequest
	{
		public long PlayerId;
		public long TeamId;
	}

	[Serializable]
	public class RemovePlayerFromTeamResponse
	{
	}
	#endregion
}

namespace EvviTor
{
	#region ReportError
	
	[Serializable]
	public class ReportErrorRequest
	{
		public ErrorInfo Error;
		
		public override string ToString ()
		{
			return string.Format("[ReportErrorRequest Error={0}]", Error);
		}
	}

	[Serializable]
	public class ReportErrorResponse
	{
	}
	#endregion
}

namespace EvviTor
{
	#region SendMessageToPlayer
	
	[Serializable]
	public class SendMessageToPlayerRequest
	{
		public int GameType;
		public long RecipientPlayerId;
		public String Message;
		public String[] OtherInfo;

		/// <summary>
		/// Longs default to 0 and the string to null when they are not assigned, so an unset
		/// optional field is sent with those default values.
		/// </summary>
		public long OptionalCompetitionId;
		public long OptionalContestId;
		public String OptionalHorseId;
	}

	[Serializable]
	public class SendMessageToPlayerResponse
	{
		public long MessageId;
	}
	#endregion
}

namespace EvviTor
{
	#region SetAvailableForChat
	
	[Serializable]
	public class SetAvailableForChatRequest
	{
		public Boolean Available;
	}

	[Serializable]
	public class SetAvailableForChatResponse
	{
	}
	#endregion
}

namespace EvviTor
{
	#region SetPlayerEmoticonPictureId
	
	[Serializable]
	public class SetPlayerEmoticonPictureIdRequest
	{
		public int EmoticonId;
		public String PictureId;
	}

	[Serializable]
	public class SetPlayerEmoticonPictureIdResponse
	{
	}
	#endregion
}

namespace EvviTor
{
	#region SubmitCompetitionResult
	
	[Serializable]
	public class SubmitCompetitionResultRequest
	{
		public long CompetitionId;
		public String HorseId;
		public CompetitionPerformance Performance;
	}

	[Serializable]
	public class SubmitCompetitionResultResponse
	{
		public int CurrentRank;
		public int TotalNumberOfParticipants;
		public Boolean CompetitionIsFinished;
		
		public override string ToString ()
		{
			// Builds "rank/total" plus a marker. Rank 3 of 10 gives "3/10 Final" when finished and
			// "3/10 " with a trailing space when not.
			return string.Format("{0}/{1} {2}", CurrentRank, TotalNumberOfParticipants, (CompetitionIsFinished? "Final": String.Empty));
		}
	}
	#endregion
}

namespace EvviTor
{
	#region SubmitContestVote
 
	[Serializable]
	public class SubmitContestVoteRequest
	{
		public long ContestId;
		public String HorseId;
	}

	[Serializable]
	public class SubmitContestVoteResponse
	{
	}
	#endregion
}

namespace EvviTor
{
	#region SubmitGameType
	
	[Serializable]
	public class SubmitGameTypeRequest
	{
		public int GameType;
	}

	[Serializable]
	public class SubmitGameTypeResponse
	{
	}
	#endregion
}

namespace EvviTor
{
	#region SubmitHorseData
	
	[Serializable]
	public class SubmitHorseDataRequest
	{
		public HorseData Data;
		
		public override String ToString ()
		{
			// HorseData is formatted through its own ToString, which is not shown here.
			return string.Format("[SubmitHorseDataRequest Data={0}]", Data);
		}
	}

	[Serializable]
	public class SubmitHorseDataResponse
	{
		public String HorseId;
		/// <summary>
		/// The returned HorseId and Updated flag are printed together by ToString below.
		/// </summary>
		public bool Updated;
		
		public override String ToString ()
		{
			return string.Format("[SubmitHorseDataResponse HorseId={0} Updated={1}]", HorseId, Updated);
		}

	}
	#endregion
}

namespace EvviTor
{
	#region SubmitHorseSaleData
	
	[Serializable]
	public class SubmitHorseSaleDataRequest
	{
		public HorseSaleData SaleData;
	}

	[Serializable]
	public class SubmitHorseSaleDataResponse
	{

	}
	#endregion
}

namespace EvviTor
{
	#region SubmitPlayerPortraitPicture
	
	[Serializable]
	public class SubmitPlayerPortraitPictureRequest
	{
		public Byte[] PortraitPicture;
	}

	[Serializable]
	public class SubmitPlayerPortraitPictureResponse
	{
	}
	#endregion
}

namespace EvviTor
{
	#region UnblockPlayer
	
	[Serializable]
	public class UnblockPlayerRequest
	{
		public long PlayerIdToUnblock;
	}

	[Serializable]
	public class UnblockPlayerResponse
	{
	}
	#endregion
}

namespace EvviTor
{
	#region UnfriendPlayers
	
	[Serializable]
	public class UnfriendPlayersRequest
	{
		public long[] PlayerIdsToUnfriend;
	}

	[Serializable]
	public class UnfriendPlayersResponse
	{
	}
	#endregion
}

namespace EvviTor
{
	#region UploadCourseDesign
	
	[Serializable]
	public class UploadCourseDesignRequest
	{
		public CourseDesignInfo info;
		/// <summary>
		/// The course design and its preview travel as raw bytes beside the CourseDesignInfo.
		/// JoinCompetitionResponse returns a design as bytes in the same way.
		/// </summary>
		public byte[] CourseDesignXml;
		public byte[] PreviewBytes;
	}

	[Serializable]
	public class UploadCourseDesignResponse
	{
		/// <summary>
		/// The only upload response here that carries a success flag. The other upload responses
		/// have no fields.
		/// </summary>
		public bool Success;
	}
	#endregion
}

namespace EvviTor
{
	#region UploadPlayerChatPicture
	
	[Serializable]
	public class UploadPlayerChatPictureRequest
	{
		public byte[] PictureBytes;
	}

	[Serializable]
	public class UploadPlayerChatPictureResponse
	{
		/// <summary>
		/// Uploading a picture returns a string rather than an id, unlike the emoticon calls, which
		/// use a string PictureId.
		/// </summary>
		public string PictureEmbedString;
	}
	#endregion
}

namespace EvviTor
{
	#region UploadTeamIcon
	
	[Serializable]
	public class UploadTeamIconRequest
	{
		public long TeamId;
		/// <summary>
		/// Raw icon bytes with no width given. GetTeamIconRequest asks for a PreferredWidth when
		/// the icon is read back.
		/// </summary>
		public Byte[] IconBytes;
	}

	[Serializable]
	public class UploadTeamIconResponse
	{
	}
	#endregion
}
