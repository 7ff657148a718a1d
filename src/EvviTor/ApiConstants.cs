/*
 * Defines the constants of a request protocol and the [Serializable] public-field classes it
 * carries for chats, coins, competitions, contests and course designs. The constants cover method
 * name strings, token and header field sizes, game type codes and a chat picture embed format. The
 * classes hold data only, apart from computed properties such as TotalPenaltyPoints, EnterAllowed
 * and VoteAllowed and ToString overrides that build one-line text dumps. Several types nest
 * others, so serializing one writes the whole graph beneath it. BinaryFormatter and similar
 * formatters store fields by name, so renaming, removing or retyping a field changes which earlier
 * data can be read back.
 */
using System;

namespace EvviTor
{
	/// <summary>
	/// Every member is const, so its value is compiled into each piece of code that uses it;
	/// changing a value means rebuilding that code as well.
	/// </summary>
	public class ApiConstants
	{
		public const string API_HOST = "http://api.example/api/ShowJumpingAPI/API.ashx";
		
		/// <summary>
		/// Game types are plain int codes 1 and 2 rather than an enum, so nothing here checks that
		/// a passed value is one of them.
		/// </summary>
		public const int GAME_TYPE_SHOW_JUMPING = 1;
		public const int GAME_TYPE_BREEDING = 2;
		
		public const int LOGIN_REQUEST_EXPIRE_MINUTES = 1;
		
		/// <summary>
		/// TOKEN_DATETIME_FORMAT writes year to second as 14 digits with no separators: a
		/// four-digit year, then two digits each for month, day, 24-hour hour, minute and second.
		/// The fixed width sorts in time order as text.
		/// </summary>
		public const int TOKEN_EXPIRE_DAYS = 3;
		public const string TOKEN_DATETIME_FORMAT = "yyyyMMddHHmmss";
		public const int TOKEN_FIELD_LENGTH = 50;
		
		/// <summary>
		/// The sizes add up: API_METHOD_NAME_LENGTH 48 plus API_SERIALIZATION_TYPE_LENGTH 2 is 50,
		/// equal to TOKEN_FIELD_LENGTH, and 50 plus 50 is API_HEADER_LENGTH 100. Changing any one
		/// of them breaks that sum.
		/// </summary>
		public const int API_METHOD_NAME_LENGTH = 48;
		public const int API_SERIALIZATION_TYPE_LENGTH = 2;
		public const int API_HEADER_LENGTH = 100;
		
		/// <summary>
		/// In each method constant the string value, not the constant's name, is the method name.
		/// The longest value, CopyPublicCourseDesignToMyCourseDesigns, has 39 characters, within
		/// API_METHOD_NAME_LENGTH of 48.
		/// </summary>
		public const string API_METHOD_LOGIN = "Login";
		public const string API_METHOD_LOGOUT = "Logout";		
		public const string API_METHOD_UPLOAD_COURSE_DESIGN = "UploadCourseDesign";
		public const string API_METHOD_DOWNLOAD_COURSE_DESIGN = "DownloadCourseDesign";
		public const string API_METHOD_GET_MY_COURSE_DESIGNS_LIST = "GetMyCourseDesignsList";
		public const string API_METHOD_GET_MY_COURSE_DESIGNS_LIST2 = "GetMyCourseDesignsList2";
		public const string API_METHOD_GET_PUBLIC_COURSE_DESIGNS_LIST = "GetPublicCourseDesignsList";
		public const string API_METHOD_GET_PUBLIC_COURSE_DESIGNS_LIST2 = "GetPublicCourseDesignsList2";
		public const string API_METHOD_COPY_PUBLIC_COURSE_DESIGN_TO_MY_COURSE_DESIGNS = "CopyPublicCourseDesignToMyCourseDesigns";
		public const string API_METHOD_DELETE_COURSE_DESIGN = "DeleteCourseDesign";
		public const string API_METHOD_GET_MY_RATING_FOR_COURSE_DESIGN = "GetMyRatingForCourseDesign";
		public const string API_METHOD_RATE_COURSE_DESIGN = "RateCourseDesign";		
		public const string API_METHOD_CREATE_COMPETITION = "CreateCompetition";
		public const string API_METHOD_GET_PLAYERS_TO_INVITE_TO_COMPETITION = "GetPlayersToInviteToCompetition";
		public const string API_METHOD_INVITE_PLAYERS_TO_COMPETITION = "InvitePlayersToCompetition";
		public const string API_METHOD_GET_MY_COMPETITIONS_LIST = "GetMyCompetitionsList";
		public const string API_METHOD_GET_PUBLIC_COMPETITIONS_LIST = "GetPublicCompetitionsList";
		public const string API_METHOD_GET_COMPETITIONS_I_CAN_PLAY_LIST = "GetCompetitionsICanPlayList";
		public const string API_METHOD_GET_COMPETITION_INFO = "GetCompetitionInfo";
		public const string API_METHOD_JOIN_COMPETITION = "JoinCompetition";
		public const string API_METHOD_SUBMIT_COMPETITION_RESULT = "SubmitCompetitionResult";
		public const string API_METHOD_CLOSE_COMPETITION = "CloseCompetition";
		public const string API_METHOD_DELETE_COMPETITION = "DeleteCompetition";
		public const string API_METHOD_GET_COMPETITION_RESULTS = "GetCompetitionResults";
		public const string API_METHOD_GET_MY_RESULTS_IN_COMPETITIONS = "GetMyResultsInCompetitions";
		public const string API_METHOD_RATE_COMPETITION = "RateCompetition";
		public const string API_METHOD_GET_MESSAGES = "GetMessages";
		public const string API_METHOD_SUBMIT_PLAYER_PORTRAIT_PICTURE = "SubmitPlayerPortraitPicture";
		public const string API_METHOD_GET_PLAYER_PORTRAIT_PICTURE = "GetPlayerPortraitPicture";
		public const string API_METHOD_GET_COURSE_DESIGN_PREVIEW = "GetCourseDesignPreview";
		public const string API_METHOD_CREATE_CONTEST = "CreateContest";
		public const string API_METHOD_GET_HORSE_METADATA = "GetHorseMetadata";
		public const string API_METHOD_GET_HORSE_DATA = "GetHorseData";
		public const string API_METHOD_SUBMIT_HORSE_DATA = "SubmitHorseData";
		public const string API_METHOD_ENTER_CONTEST = "EnterContest";
		public const string API_METHOD_SUBMIT_CONTEST_VOTE = "SubmitContestVote";
		public const string API_METHOD_GET_CONTEST_RESULTS = "GetContestResults";
		public const string API_METHOD_GET_CONTESTS = "GetContests";
		public const string API_METHOD_GET_PLAYERS_TO_INVITE_TO_CONTEST = "GetPlayersToInviteToContest";
		public const string API_METHOD_INVITE_PLAYERS_TO_CONTEST = "InvitePlayersToContest";
		public const string API_METHOD_GET_GAME_MESSAGES = "GetGameMessages";
		public const string API_METHOD_GET_GAME_MESSAGES_COUNT = "GetGameMessagesCount";
		public const string API_METHOD_GET_CONTEST_INFO = "GetContestInfo";
		
		public const string API_METHOD_GET_HORSES_SALE_DATA = "GetHorsesSaleData";
		public const string API_METHOD_SUBMIT_HORSE_SALE_DATA = "SubmitHorseSaleData";
		public const string API_METHOD_PURCHASE_HORSE = "PurchaseHorse";
		public const string API_METHOD_MAKE_SPORT_HORSE = "MakeSportHorse";
		public const string API_METHOD_SUBMIT_GAME_TYPE = "SubmitGameType";
		public const string API_METHOD_GET_MY_COINS_INFO = "GetMyCoinsInfo";
		public const string API_METHOD_GET_MY_HORSES_OWNERSHIP_STATUS = "GetMyHorsesOwnershipStatus";
		public const string API_METHOD_GET_SALES_INFO = "GetSalesInfo";
		public const string API_METHOD_GET_MY_SPORT_HORSES_INFO = "GetMySportHorsesInfo";
		public const string API_METHOD_GET_MY_HORSES_INFO = "GetMyHorsesInfo";
		public const string API_METHOD_DELETE_HORSE = "DeleteHorse";
		public const string API_METHOD_GET_HORSE_PREVIEW_PICTURE = "GetHorsePreviewPicture";
		
		public const string API_METHOD_SEND_MESSAGE_TO_PLAYER = "SendMessageToPlayer";
		
		public const string API_METHOD_BLOCK_PLAYER = "BlockPlayer";
		
		public const string API_METHOD_FRIEND_PLAYERS = "FriendPlayers";
		public const string API_METHOD_UNFRIEND_PLAYERS = "UnfriendPlayers";
		
		public const string API_METHOD_GET_FRIEND_PLAYERS = "GetFriendPlayers";
		public const string API_METHOD_GET_MESSAGES_AS_CONVERSATION = "GetMessagesAsConversation";
		public const string API_METHOD_GET_PLAYERS_TO_CHAT = "GetPlayersToChat";
		public const string API_METHOD_UNBLOCK_PLAYER = "UnblockPlayer";
		
		public const string API_METHOD_CREATE_CHAT = "CreateChat";
		public const string API_METHOD_ADD_PLAYERS_TO_CHAT = "AddPlayersToChat";
		public const string API_METHOD_ADD_MESSAGE_TO_CHAT = "AddMessageToChat";
		public const string API_METHOD_DELETE_CHAT_MESSAGE = "DeleteChatMessage";
		
		public const string API_METHOD_GET_PLAYER_CHATS_WITH_UNREAD_MESSAGES_COUNT = "GetPlayerChatsWithUnreadMessagesCount";
		public const string API_METHOD_GET_PLAYER_CHATS = "GetPlayerChats";
		public const string API_METHOD_GET_CHAT_MESSAGES = "GetChatMessages";
		public const string API_METHOD_GET_ATTACHED_CHAT_IDS = "GetAttachedChatIds";
		/// <summary>
		/// The constant name says DISCUSSION but the value is GetPublicConversationChats, so search
		/// for the value, not the name, when tracing it.
		/// </summary>
		public const string API_METHOD_GET_PUBLIC_DISCUSSION_CHATS = "GetPublicConversationChats";
		public const string API_METHOD_REMOVE_CHAT_FROM_PLAYER_UI = "RemoveChatFromPlayerUI";
		public const string API_METHOD_SET_AVAILABLE_FOR_CHAT = "SetAvailableForChat";
		
		public const string API_METHOD_GET_HORSE_PORTRAIT_PICUTRE = "GetHorsePortraitPicture";
		
		public const string API_METHOD_CREATE_PRIVATE_CONTEST = "CreatePrivateContest";
		
		public const string API_METHOD_GET_BREEDING_STATS = "GetBreedingStats";
		
		public const string API_METHOD_GET_HORSE_ACHIEVEMENTS = "GetHorseAchievements";
		
		public const string API_METHOD_CREATE_TEAM = "CreateTeam";
		public const string API_METHOD_END_TEAM = "EndTeam";
		public const string API_METHOD_GET_PLAYER_TEAMS = "GetPlayerTeams";
		public const string API_METHOD_ADD_PLAYER_TO_TEAM = "AddPlayerToTeam";
		public const string API_METHOD_REMOVE_PLAYER_FROM_TEAM = "RemovePlayerFromTeam";
		public const string API_METHOD_LEAVE_TEAM = "LeaveTeam";
		public const string API_METHOD_GET_TEAMS = "GetTeams";
		public const string API_METHOD_ASK_TO_JOIN_TEAM = "AskToJoinTeam";
		public const string API_METHOD_CHANGE_TEAM_MANAGER = "ChangeTeamManager";
		public const string API_METHOD_INVITE_PLAYERS_TO_JOIN_TEAM = "InvitePlayersToJoinTeam";
		public const string API_METHOD_JOIN_TEAM = "JoinTeam";
		public const string API_METHOD_GET_TEAM_INFO = "GetTeamInfo";
		public const string API_METHOD_GET_TEAM_INVITED_PLAYERS = "GetTeamInvitedPlayers";
		public const string API_METHOD_GET_PLAYERS_REQUESTED_TO_JOIN_TEAM = "GetPlayersRequestedToJoinTeam";
		public const string API_METHOD_DELETE_TEAM_INVITES_TO_PLAYERS = "DeleteTeamInvitesToPlayers";
		/// <summary>
		/// The value says Players where the constant says PLAYER; match on the value.
		/// </summary>
		public const string API_METHOD_DELETE_PLAYER_REQUESTS_TO_JOIN_TEAM = "DeletePlayersRequestsToJoinTeam";
		public const string API_METHOD_GET_PLAYER_RESULTS_IN_COMPETITIONS = "GetPlayerResultsInCompetitions";
		public const string API_METHOD_GET_TEAM_RESULTS_IN_COMPETITIONS = "GetTeamResultsInCompetitions";
		
		public const string API_METHOD_UPLOAD_TEAM_ICON = "UploadTeamIcon";
		public const string API_METHOD_GET_TEAM_ICON = "GetTeamIcon";
		
		public const string API_METHOD_UPLOAD_PLAYER_CHAT_PICTURE = "UploadPlayerChatPicture";
		public const string API_METHOD_GET_PLAYER_CHAT_PICTURE = "GetPlayerChatPicture";
		
		public const string API_METHOD_GET_PLAYER_INFO = "GetPlayerInfo";
		
		public const string API_METHOD_GET_PLAYER_EMOTICON_PICTURE_IDS = "GetPlayerEmoticonPictureIds";
		public const string API_METHOD_SET_PLAYER_EMOTICON_PICTURE_ID = "SetPlayerEmoticonPictureId";
		
		public const string API_METHOD_REPORT_ERROR = "ReportError";
		
		public const string API_METHOD_DO_IN_APP_PURCHASE = "DoInAppPurchase";		
				
		/// <summary>
		/// Composite format with two placeholders joined by a colon inside the id attribute;
		/// string.Format with 3 and 7 gives &lt;img id="3:7"/&gt;.
		/// </summary>
		public const string CHAT_PICTURE_EMBED_FORMAT = "<img id=\"{0}:{1}\"/>";
		
		public const int NUM_PLAYER_EMOTICONS = 8;
	}
	
	/// <summary>
	/// Carries a chat type, a long id and a GUID string alongside ChatId and NumChatMessages;
	/// arrays of it travel in GetAttachedChatIdsRequest and GetAttachedChatIdsResponse.
	/// </summary>
	[Serializable]
	public class AttachedChatIdInfo
	{
		public ChatTypes ChatType;
		public long LongId;
		public string GuidId;
		public long ChatId;
		public long NumChatMessages;
		public string[] OtherInfo;

		public override string ToString ()
		{
			// NumChatMessages is left out. An array argument such as OtherInfo prints as its type
			// name, System.String[], not its items, and the same holds for every OtherInfo, Info
			// or Players array in these ToString methods.
			return string.Format ("[AttachedChatIdInfo ChatType={0}, LongId={1}, GuidId={2}, ChatId={3}, OtherInfo={4}]", ChatType, LongId, GuidId, ChatId, OtherInfo);
		}
	}

	[Serializable]
	public class ChatInfo
	{
		public long Id;
		public string Title;
		public long CreatedByPlayerId;
		public string CreatedByPlayerDisplayName;
		public DateTime CreatedDateTime;
		public bool Private;
		public ChatTypes ChatType;
		public DateTime LastMessageDateTime;
		public long NumMessages;
		public bool ShowChatInPlayerUI;
		public long LastMessageId;
		public long LastReadMessageId;
		public string LastMessage;
		/// <summary>
		/// Players holds PlayerInfo objects, so serializing a ChatInfo also writes each player in
		/// the array.
		/// </summary>
		public PlayerInfo[] Players;
		
		public string[] OtherInfo;
		
		public override string ToString ()
		{
			// LastMessageId is not printed, although LastReadMessageId is.
			return string.Format ("[ChatInfo Id={0}, Title={1}, CreatedByPlayerId={2}, CreatedByPlayerDisplayName={3}, CreatedDateTime={4}, Private={5}, ChatType={6}, LastMessageDateTime={7}, NumMessages={8}, ShowChatInPlayerUI={9}, LastReadMessageId={10}, LastMessage={11}, Players={12}, OtherInfo={13}]", Id, Title, CreatedByPlayerId, CreatedByPlayerDisplayName, CreatedDateTime, Private, ChatType, LastMessageDateTime, NumMessages, ShowChatInPlayerUI, LastReadMessageId, LastMessage, Players, OtherInfo);
		}
	}
	
	[Serializable]
	public class ChatMessage
	{
		public long Id;
		public long ChatId;
		public long PlayerId;
		public string PlayerDisplayName;
		public string Message;
		
		public DateTime DateTimeSent;
		
		public string[] OtherInfo;
		
		public override string ToString ()
		{
			return string.Format ("[ChatMessage Id={0}, ChatId={1}, PlayerId={2}, PlayerDisplayName={3}, Message={4}, DateTimeSent={5}, OtherInfo={6}]", Id, ChatId, PlayerId, PlayerDisplayName, Message, DateTimeSent, OtherInfo);
		}
	}
	
	/// <summary>
	/// One count per ChatTypes value, giving how many chats of that type have unread messages.
	/// </summary>
	[Serializable]
	public class ChatsWithUnreadMessagesCountInfo
	{
		public ChatTypes ChatType;
		public int ChatsWithUnreadMessagesCount;
	}
	
	[Serializable]
	public class CoinsInfo
	{
		public long PlayerId;
		public string DisplayName;
		/// <summary>
		/// Coin amounts use decimal, which keeps base-10 amounts exact, unlike double.
		/// </summary>
		public decimal Coins;
		public decimal CoinsEarned;
		public decimal CoinsSpent;
		public string[] Info;

		public override string ToString ()
		{
			return string.Format ("[CoinsInfo PlayerId={0}, DisplayName={1}, Coins={2}, CoinsEarned={3}, CoinsSpent={4}, Info={5}]", PlayerId, DisplayName, Coins, CoinsEarned, CoinsSpent, Info);
		}
	}

	/// <summary>
	/// Plain competition record with no ToString of its own; CompetitionInfoExtended adds the
	/// course design and a short text form.
	/// </summary>
	[Serializable]
	public class CompetitionInfo 
	{
		public long Id;
		public long CreatedByPlayerId;
		public DateTime DateCreated;
		public string CreatedByPlayerDisplayName;
		public string CourseDesignId;
		public int CourseDesignTypeId;
		public string Title;
		public string MessageToPlayers;
		public int PrizeCupImageIndex;
		public int PlayControlsMode;
		public DateTime OpenDateTime;
		public DateTime CloseDateTime;
		public bool PrivateCompetition;
		public int MaxPlayersAllowed;
		public int NumPlayersPlayed;
		public bool Finished;
		public long WinnerPlayerId;
		public string WinnerPlayerDisplayName;
		public string WinnerHorseId;
		public string WinnerHorseName;
	}
	
	[Serializable]
	public class CompetitionInfoExtended : CompetitionInfo 
	{
		public CourseDesignExtendedInfo CourseDesignInfo;

		public override string ToString ()
		{
			// Example: Id 5, Title T, creator P and Finished true give [CompetitionInfoExtended
			// (5) T created by P Open <open> Close <close> Finished ]. When Finished is false the
			// Finished part is dropped and the close time is followed directly by ]. The course
			// design is not printed.
			return "[CompetitionInfoExtended (" + Id + ") " +  Title + " created by " + CreatedByPlayerDisplayName + " Open " + OpenDateTime + " Close " + CloseDateTime + (Finished ? " Finished " : string.Empty) + "]";
		}
	}

	/// <summary>
	/// Penalty parts are stored separately. The total is computed on each read and is not a field,
	/// so it is never serialized and always matches the parts.
	/// </summary>
	[Serializable]
	public class CompetitionPerformance
	{
		public decimal TimeAchievedSeconds;
		public int PenaltyPointsForObstacles;
		public int PenaltyPointsForTime;
		public int OtherPenaltyPoints;
		
		public int TotalPenaltyPoints 
		{
			get 
			{
				// Example: 4 for obstacles, 1 for time and 0 other give 5.
				return PenaltyPointsForObstacles + PenaltyPointsForTime + OtherPenaltyPoints;
			}
		}

		public override string ToString ()
		{
			return string.Format ("[CompetitionPerformance TimeAchievedSeconds={0}, TotalPenaltyPoints={1}]", TimeAchievedSeconds, TotalPenaltyPoints);
		}
	}
	
	[Serializable]
	public class CompetitionResult
	{
		public long CompetitionId;
		public string Title;
		public int Rank;
		public int PrizeCupImageIndex;
		public long PlayerId;
		public string PlayerDisplayName;
		public string HorseId;
		public string HorseName;
		public CompetitionPerformance Performance;

		public override string ToString ()
		{
			string toReturn = Title + " ";
			// Example: Title T, Rank 2, player P and horse H give T 2 P H; with Rank int.MaxValue
			// they give T -- P H instead.
			toReturn += string.Format("{0} {1} {2} ", Rank != int.MaxValue ? Rank.ToString() : "--", PlayerDisplayName, HorseName) ;
			
			// The time part, e.g. 61.5SEC/4SP for 61.5 seconds and 4 penalty points, is added only
			// when Performance exists and its time is above zero. A missing or zero-time
			// performance leaves the trailing space after HorseName.
			if (Performance != null && Performance.TimeAchievedSeconds > 0) {
				toReturn += string.Format("{0}SEC/{1}SP", Performance.TimeAchievedSeconds, Performance.TotalPenaltyPoints);
			}
			
			return toReturn;
		}
	}
	
	[Serializable]
	public class CompetitionResultExtended : CompetitionResult
	{
		/// <summary>
		/// Adds the full CompetitionInfoExtended, which in turn carries a CourseDesignExtendedInfo
		/// with its PreviewBytes. Serializing one result therefore writes the whole competition and
		/// design.
		/// </summary>
		public CompetitionInfoExtended CompetitionInfo;
	}
	
	[Serializable]
	public class ContestInfo 
	{
		public string Title;
		public string Description;
		public int AwardTrophyNumber;
		public int AwardMedalNumber;
		public int AwardRosetteNumber;
		public int AwardRosetteCountryId;
		public DateTime EventDateTime;
		public DateTime EndVotingDateTime;
		public int MaxPlayersAllowed;
		/// <summary>
		/// RGBColor, like every other field type here, must itself be serializable for a
		/// ContestInfo to serialize.
		/// </summary>
		public RGBColor PreviewBackgroundColor;
		public int PreviewImageIndex;
		public byte[] PreviewBytes;

		public override string ToString ()
		{
			// PreviewBytes prints as its length, 0 when null. AwardRosetteCountryId appears after
			// MaxPlayersAllowed, so the printed order differs from the field order.
			return string.Format ("[ContestInfo Title={0}, Description={1}, AwardTrophyNumber={2}, AwardMedalNumber={3}, AwardRosetteNumber={4}," +
			                       "EventDateTime={5}, EndVotingDateTime={6}, MaxPlayersAllowed={7}, AwardRosetteCountryId={8}, " +
			                       "PreviewBackgroundColor={9}, PreviewImageIndex={10}, PreviewBytes={11}]", 
			                       Title, Description, AwardTrophyNumber, AwardMedalNumber, AwardRosetteNumber, EventDateTime, EndVotingDateTime, 
			                       MaxPlayersAllowed, AwardRosetteCountryId, PreviewBackgroundColor, PreviewImageIndex, 
			                       PreviewBytes == null ? 0 : PreviewBytes.Length);
		}
	}
	
	[Serializable]
	public class ContestInfoExtended : ContestInfo 
	{
		public long Id;
		public long CreatedByPlayerId;
		public string CreatedByPlayerDisplayName;
		public DateTime FinishedDateTime;
		public bool Finished;
		public int NumPlayersEnteredContest;
		public int NumPlayersVoted;
		public long WinnerPlayerId;
		public string WinnerPlayerDisplayName;
		public string WinnerHorseId;
		public string WinnerHorseName;
		public int NumVotesForTheWinner;
		
		public DateTime DateCreated;
		
		/// <summary>
		/// Read fresh on every access against local DateTime.Now. The event must still be in the
		/// future, fewer than MaxPlayersAllowed players may have entered, and the contest must not
		/// be finished; MaxPlayersAllowed 10 with 10 entered gives false.
		/// </summary>
		public bool EnterAllowed 
		{
			get 
			{
				return EventDateTime > DateTime.Now && NumPlayersEnteredContest < MaxPlayersAllowed && !Finished;
			}
		}
		
		/// <summary>
		/// Holds only strictly between EventDateTime and EndVotingDateTime, while not finished and
		/// with at least one entry. EnterAllowed needs EventDateTime after now and this needs it
		/// before, so the two cannot both hold against the same clock reading.
		/// </summary>
		public bool VoteAllowed 
		{
			get 
			{
				return EventDateTime < DateTime.Now && EndVotingDateTime > DateTime.Now && !Finished && NumPlayersEnteredContest > 0;
			}
		}

		public override string ToString ()
		{
			// Starts with ContestInfo's bracketed text and appends the extended fields with no
			// closing bracket.
			return string.Format ("{0}ContestInfoExtended Id={1}, CreatedByPlayerId={2}, CreatedByPlayerDisplayName={3}, FinishedDateTime={4}, Finished={5}, NumPlayersEnteredContest={6}, NumPlayersVoted={7}, WinnerPlayerId={8}, WinnerPlayerDisplayName={9}, WinnerHorseId={10}, WinnerHorseName={11}, NumVotesForTheWinner={12}, DateCreated={13}", base.ToString(), Id, CreatedByPlayerId, CreatedByPlayerDisplayName, FinishedDateTime, Finished, NumPlayersEnteredContest, NumPlayersVoted, WinnerPlayerId, WinnerPlayerDisplayName, WinnerHorseId, WinnerHorseName, NumVotesForTheWinner, DateCreated);
		}
	}
	
	[Serializable]
	public class ContestEntry
	{
		public long ContestId;
		public string HorseId;
		public string RiderName;
		
		public override string ToString ()
		{
			return string.Format ("[ContestEntry ContestId={0}, HorseId={1}, RiderName={2}]", ContestId, HorseId, RiderName);
		}
	}
	
	/// <summary>
	/// Inherits ContestId, HorseId and RiderName from ContestEntry and adds award, vote and rank
	/// figures plus the full HorseData. Serializing a result therefore also writes the horse's byte
	/// arrays.
	/// </summary>
	[Serializable]
	public class ContestResult : ContestEntry
	{
		public long Id;
		public string Title;
		public int AwardTrophyNumber;
		public int AwardMedalNumber;
		public int AwardRosetteNumber;
		public int AwardRosetteCountryId;
		public long PlayerId;
		public string PlayerDisplayName;
		public string HorseName;
		public int NumVotes;
		public bool VotedByMe;
		public int Rank;		
		public HorseData Horse;
		
		public override string ToString ()
		{
			// Horse prints through HorseData.ToString, which shows byte array lengths rather than
			// contents; a null Horse prints as empty text.
			return base.ToString () + string.Format ("[ContestResult Id={0}, Title={1}, AwardTrophyNumber={2}, AwardMedalNumber={3}, AwardRosetteNumber={4}, AwardRosetteCountryId={5}, PlayerId={6}, PlayerDisplayName={7}, HorseName={8}, NumVotes={9} VotedByMe={10} Rank={11} Horse={12}]", Id, Title, AwardTrophyNumber, AwardMedalNumber, AwardRosetteNumber, AwardRosetteCountryId, PlayerId, PlayerDisplayName, HorseName, NumVotes, VotedByMe, Rank, Horse);
		}
	}
	
	[Serializable]
	public class ContestVote
	{
		public long ContestId;
		public string VoteForHorseId;
		
		public override string ToString ()
		{
			return string.Format ("[ContestVote ContestId={0}, VoteForHorseId={1}]", ContestId, VoteForHorseId);
		}
	}

	/// <summary>
	/// Inherits CourseDesignInfo, declared further down, which C# allows. ToString shows only Name,
	/// and CourseDesignExtendedInfo2 inherits that same ToString.
	/// </summary>
	[Serializable]
	public class CourseDesignExtendedInfo : CourseDesignInfo
	{
		public long CreatedByPlayerId;
		public string CreatedByPlayerName;
		public long LockedForCompetitionId;
		public int DownloadCount;
		public decimal Rating;
		public int RatingsCount;
		public bool FlaggedAsInappropriate;

		public byte[] PreviewBytes;
		
		public override string ToString ()
		{
			return string.Format ("[CourseDesignExtendedInfo {0}]", this.Name);
		}
	}
	
	[Serializable]
	public class CourseDesignExtendedInfo2 : CourseDesignExtendedInfo
	{
		public long ChatId;
		public long NumChatMessages;
		
		public string[] OtherInfo;
	}
	
	/// <summary>
	/// Base course design record with no ToString, so its text form is the default full type name.
	/// </summary>
	[Serializable]
	public class CourseDesignInfo
	{
		public string Id;
		public string Name;
		public string Description;
		public int TypeId;
		public bool Training;
		public string Scene;
		public decimal HeightMeters;
		public decimal LengthMeters;
		public int TimeAllowedSeconds;
		public int TimeLimitSeconds;
		public int SpeedMetersPerMinute;
		public int NumEfforts;
		public bool AvailableForAllToPlay;
		public bool AvailableForAllToDownload;
		public DateTime DateCreated;
		public DateTime DateModified;
	}
	
	[Serializable]
	public class CourseDesignRating
	{
		public int Rating;
		public string Comment;
		public bool FlaggedAsInappropriate;
	}

	/// <summary>
	/// Request and response each wrap an AttachedChatIdInfo array; nothing in these classes rejects
	/// a null or empty array.
	/// </summary>
	[Serializable]
	public class GetAttachedChatIdsRequest
	{
		public AttachedChatIdInfo[] RequestedInfo;
	}
	
	[Serializable]
	public class GetAttachedChatIdsResponse
	{
		public AttachedChatIdInfo[] Info;
	}
}
