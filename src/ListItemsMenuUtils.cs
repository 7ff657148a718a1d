/*
 * Fills ListItem rows for the list menus from course designs, competitions, contests, players,
 * chats and messages. Each AddListItemProperties method copies display fields and builds a
 * one-line summary in parameter1. It also picks the dates for dateModified and dateModified2 and
 * stores the source object in userInfo, so a menu can cast it back when a row is chosen. Embedded
 * preview bytes are decoded into a Texture2D, either through CreatePreviewTexture or with the same
 * steps inline. Three of the methods then set the source's byte array to null.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;

public class ListItemsMenuUtils
{
    public ListItemsMenuUtils()
    {
    }
  /// <summary>
  /// The 4x4 size is only a placeholder, because LoadImage resizes the texture to the decoded
  /// image. Compress(true) converts it at high quality. Apply(true, true) uploads it and marks it
  /// no longer readable, so script cannot read its pixels back afterwards.
  /// </summary>
  public static Texture2D CreatePreviewTexture(byte[] previewImageBytes)
  {
    Texture2D tex = new Texture2D(4, 4, TextureFormat.RGB24, false, true);
    tex.LoadImage(previewImageBytes);
    tex.Compress(true);
    tex.Apply(true, true);
    return tex;
  }
  public static void AddListItemPropertiesFromCourseDesign(ListItem item, CourseDesign design, bool includePreview)
  {
    item.guid = design.GUID;
    item.name = design.name;
    item.description = design.description;
    // dateModified starts at DateTime.MinValue and each non-empty date string overwrites it in
    // turn. A design's dateModified therefore wins over dateCreated, and a design with neither
    // keeps MinValue.
    item.dateModified = DateTime.MinValue;
    if (!string.IsNullOrEmpty(design.dateCreated))
        item.dateModified = System.DateTime.Parse(design.dateCreated);
    if (!string.IsNullOrEmpty(design.dateModified))
        item.dateModified = System.DateTime.Parse(design.dateModified);
    // In the format "0.00 m" the space and m are literal text. A height of 1.2 with 8 efforts, 350
    // m/min and 75 s reads "1.20 m  8 efforts  350 m/min  75 s   ", followed by the date as day,
    // short month and year.
    item.parameter1 = design.heightMeters.ToString("0.00 m") + "  " + design.NumEfforts + " efforts  " + design.speedMetersPerMinute + " m/min  " + design.timeAllowedSeconds + " s   " + item.dateModified.ToString("dd MMM yyyy");
    item.typeParameter = design.type.ToString();
    item.type2Parameter = design.MaxObstacleHeight;
    if (includePreview)
      item.previewTexture = SpritePackages.LoadCourseDesignPreview(design.name, false);
    if (design != null)
      item.userInfo = design.name;
  }
  public static void AddListItemPropertiesFromCourseDesignInfo(ListItem item, EvviTor.CourseDesignExtendedInfo2 design)
  {
    item.guid = new Guid(design.Id);
    item.name = design.Name;
    item.description = design.Description;
    // The date shown is DateModified unless it equals DateTime.MinValue, in which case DateCreated
    // is used; dateModified below makes the same choice.
    item.parameter1 = design.HeightMeters.ToString("0.00 m") + "  " + design.NumEfforts + " efforts  " + design.SpeedMetersPerMinute + " m/min  " + design.TimeAllowedSeconds + " s   " + design.CreatedByPlayerName + "   " + (design.DateModified != DateTime.MinValue ? design.DateModified : design.DateCreated).ToString("dd MMM yyyy");
    // The rating part is added only when there is at least one rating, while the download count is
    // always appended. An unrated design with 42 downloads therefore ends in " | 42".
    if (design.RatingsCount > 0)
      item.parameter1 = item.parameter1 + " | " + UIUtils.StringFromRating(design.Rating, design.RatingsCount);
    item.parameter1 += " | " + design.DownloadCount;
    item.dateModified = design.DateModified != DateTime.MinValue ? design.DateModified : design.DateCreated;
    // TypeId goes through its string form and Enum.Parse, which accepts either a member name or a
    // number, and ToString then yields the member name. A number that matches no member comes back
    // as its digits.
    item.typeParameter = Enum.Parse(typeof (CourseDesignTypes), design.TypeId.ToString()).ToString();
    item.type2Parameter = (float) System.Convert.ToDouble(design.HeightMeters);
    item.chatId = design.ChatId;
    item.userInfo = design;
    if (design.PreviewBytes == null || design.PreviewBytes.Length <= 0)
      return;
    item.previewTexture = ListItemsMenuUtils.CreatePreviewTexture(design.PreviewBytes);
    // The decoded texture now lives on the item, so the byte array is dropped from the design,
    // which is also the object kept in userInfo.
    design.PreviewBytes = null;
  }
  public static void AddListItemPropertiesFromCompetitionResultExtended(ListItem item, EvviTor.CompetitionResultExtended result)
  {
    // A rank below 100000 counts as ranked and becomes the item id. Any other rank gets a random
    // id from 100000 to 200000, which keeps it above every ranked id.
    bool ranked = result.Rank < 100000;
    if (ranked)
    {
      item.id = result.Rank;
    }
    else
    {
      item.id = 100000 + (int) (UnityEngine.Random.value * 100000f);
    }
    item.name = result.Title;
    EvviTor.CourseDesignInfo courseDesignInfo = result.CompetitionInfo.CourseDesignInfo;
    // The localized template fills eight slots. The rank prints as "-" only when it is at least
    // int.MaxValue, so an unranked value between 100000 and that limit still prints as a number.
    // The last slot holds "Finished" only for finished competitions.
    item.parameter1 = string.Format(TextManager.GetText("Rank {0}/{1}  {2}s  {3}sp  horse {4}  {5}  {6}  {7}"), result.Rank >= int.MaxValue ? "-" : result.Rank.ToString() , result.CompetitionInfo.NumPlayersPlayed, result.Performance.TimeAchievedSeconds, result.Performance.TotalPenaltyPoints, result.HorseName,  UIUtils.StringFromTwoDates(result.CompetitionInfo.OpenDateTime, result.CompetitionInfo.CloseDateTime), courseDesignInfo.HeightMeters.ToString("0.00 m") + "  " + courseDesignInfo.NumEfforts + " efforts  " + courseDesignInfo.SpeedMetersPerMinute + " m/min  " + courseDesignInfo.TimeAllowedSeconds + " s  ", !result.CompetitionInfo.Finished ? string.Empty : TextManager.GetText("Finished"));
    item.parameter2 = !result.CompetitionInfo.PrivateCompetition ? string.Empty : TextManager.GetText("Private");
    item.dateModified = result.CompetitionInfo.OpenDateTime;
    // Here dateModified2 prefers the course's DateCreated and falls back to DateModified only when
    // DateCreated is MinValue. This is the reverse of the choice made for competition infos.
    item.dateModified2 = result.CompetitionInfo.CourseDesignInfo.DateCreated == DateTime.MinValue ? result.CompetitionInfo.CourseDesignInfo.DateModified : result.CompetitionInfo.CourseDesignInfo.DateCreated;
    if (result.CompetitionInfo.CourseDesignInfo.PreviewBytes != null && result.CompetitionInfo.CourseDesignInfo.PreviewBytes.Length > 0)
    {
        item.previewTexture = ListItemsMenuUtils.CreatePreviewTexture(result.CompetitionInfo.CourseDesignInfo.PreviewBytes);
        result.CompetitionInfo.CourseDesignInfo.PreviewBytes = null;
    }
    item.userInfo = result;
  }
  public static void AddListItemPropertiesFromCompetitionInfoExtended(ListItem item, EvviTor.CompetitionInfoExtended competitionInfo)
  {
    item.id = competitionInfo.Id;
    item.name = competitionInfo.Title;
    EvviTor.CourseDesignInfo courseDesignInfo = competitionInfo.CourseDesignInfo;
    string courseSummary = courseDesignInfo.HeightMeters.ToString("0.00 m") + "  " + courseDesignInfo.NumEfforts + " efforts  " + courseDesignInfo.SpeedMetersPerMinute + " m/min  " + courseDesignInfo.TimeAllowedSeconds + " s   ";
    string stateLabel = string.Empty;
        // Finished takes priority; otherwise the local current time is compared with the open and
        // close times. A competition whose close time has passed but that is not flagged finished
        // gets no label.
        if (competitionInfo.Finished)
            stateLabel = TextManager.GetText("finished");
        else if (competitionInfo.OpenDateTime < DateTime.Now && competitionInfo.CloseDateTime > DateTime.Now)
            stateLabel = TextManager.GetText("ongoing");
        else if (competitionInfo.OpenDateTime > DateTime.Now)
            stateLabel = TextManager.GetText("forthcoming");
    item.parameter1 = string.Format(TextManager.GetText("{0}   {1}   {2}   players {3}/{4}   {5}   {6}"), UIUtils.StringFromTwoDates(competitionInfo.OpenDateTime, competitionInfo.CloseDateTime), courseSummary, competitionInfo.CreatedByPlayerDisplayName, competitionInfo.NumPlayersPlayed, competitionInfo.MaxPlayersAllowed, stateLabel, !string.IsNullOrEmpty(competitionInfo.WinnerPlayerDisplayName) ? TextManager.GetText("winner ") + competitionInfo.WinnerPlayerDisplayName : string.Empty);
    // PlayControlsMode reaches GameControlsType through its string form. A name that
    // GameControlsType lacks makes Enum.Parse throw.
    string titleString = GameControlsUtils.GetTitleString((GameControlsType) Enum.Parse(typeof (GameControlsType), competitionInfo.PlayControlsMode.ToString()));
    // For a private competition ", Private" is appended after the controls title.
    item.parameter2 = string.Format("{0}{1}", titleString, !competitionInfo.PrivateCompetition ? string.Empty : ", " + TextManager.GetText("Private"));
    item.dateModified = competitionInfo.CloseDateTime;
    item.dateModified2 = competitionInfo.CourseDesignInfo.DateModified == DateTime.MinValue ? competitionInfo.CourseDesignInfo.DateCreated : competitionInfo.CourseDesignInfo.DateModified;
    if (competitionInfo.CourseDesignInfo.PreviewBytes != null && competitionInfo.CourseDesignInfo.PreviewBytes.Length > 0)
    {
      // These are the same decode steps as CreatePreviewTexture, written out inline.
      item.previewTexture = new Texture2D(4, 4, TextureFormat.RGB24, false, true);
      item.previewTexture.LoadImage(competitionInfo.CourseDesignInfo.PreviewBytes);
      item.previewTexture.Compress(true);
      item.previewTexture.Apply(true, true);
      competitionInfo.CourseDesignInfo.PreviewBytes = null;
    }
    item.userInfo = competitionInfo;
  }
  public static void AddListItemPropertiesFromContestInfoExtended(ListItem item, EvviTor.ContestInfoExtended contestInfo)
  {
    item.id = contestInfo.Id;
    item.name = contestInfo.Title + (!contestInfo.Finished ? string.Empty : " [Finished]");
        // While entering or voting is allowed, the matching label switches to its upper-case
        // wording.
        string enterLabel = !contestInfo.EnterAllowed ? TextManager.GetText("Event ") : TextManager.GetText("ENTER before ");
        string votingLabel = !contestInfo.VoteAllowed ? TextManager.GetText("Voting ") : TextManager.GetText("VOTING ");
        // "f" prints the full date with a short time in the current culture. The winner text is
        // filled in only when a winner display name exists.
        item.parameter1 = string.Format(TextManager.GetText("{0} {1}\n{2} till {3} \nCreated by  {4}   horses {5}/{6}  total votes {7}   {8}"), enterLabel, contestInfo.EventDateTime.ToString("f"), votingLabel, contestInfo.EndVotingDateTime.ToString("f"), contestInfo.CreatedByPlayerDisplayName, contestInfo.NumPlayersEnteredContest, contestInfo.MaxPlayersAllowed, contestInfo.NumPlayersVoted, !string.IsNullOrEmpty(contestInfo.WinnerPlayerDisplayName) ? (TextManager.GetText("winner ") + contestInfo.WinnerHorseName + " owner " + contestInfo.WinnerPlayerDisplayName + " votes " + contestInfo.NumVotesForTheWinner) : string.Empty);
    item.parameter2 = contestInfo.Description;
    item.dateModified = contestInfo.EventDateTime;
        item.previewTextureScaleMode = ScaleMode.ScaleAndCrop;
        // AwardRosetteCountryId is used as a position in the array that Enum.GetValues returns,
        // which is sorted by value; it is not parsed as a value. Id 0 picks the first country, and
        // an id past the end throws.
        item.previewTexture = AwardFactory.CreateContestPreview(contestInfo.AwardTrophyNumber, contestInfo.AwardMedalNumber, contestInfo.AwardRosetteNumber, (RosetteCountries) Enum.GetValues(typeof (RosetteCountries)).GetValue(contestInfo.AwardRosetteCountryId), true);
    item.userInfo = contestInfo;
  }
  public static void AddListItemPropertiesFromPlayerInfo(ListItem item, EvviTor.PlayerInfo playerInfo)
  {
    item.id = playerInfo.Id;
    item.name = playerInfo.DisplayName;
    // When the player has neither played nor been invited, parameter1 keeps whatever the item
    // already held.
    if (playerInfo.Played)
      item.parameter1 = TextManager.GetText("Played");
    else if (playerInfo.Invited)
      item.parameter1 = TextManager.GetText("Invited");
    item.dateModified = playerInfo.LastLoginDateTime;
    item.userInfo = playerInfo;
  }
  public static void AddListItemPropertiesFromChatPlayerInfo(ListItem item, EvviTor.PlayerInfo playerInfo)
  {
    item.id = playerInfo.Id;
    item.name = playerInfo.DisplayName;
    // This checks the same flags but uses chat labels: Played shows "Friend", Invited shows
    // "Blocked", and neither clears parameter1.
    if (playerInfo.Played)
      item.parameter1 = TextManager.GetText("Friend");
    else if (playerInfo.Invited)
      item.parameter1 = TextManager.GetText("Blocked");
    else
      item.parameter1 = string.Empty;
    item.dateModified = playerInfo.LastLoginDateTime;
    item.userInfo = playerInfo;
  }
  public static void AddListItemPropertiesFromChatInfo(ListItem item, EvviTor.ChatInfo chatInfo)
  {
    item.id = chatInfo.Id;
    item.name = chatInfo.Title;
    string str = string.Empty;
    // Names are joined with ", " and no trailing separator, so three players give "A, B, C". A
    // null list leaves parameter1 empty.
    if (chatInfo.Players != null)
    {
      for (int index = 0; index < chatInfo.Players.Length; ++index)
      {
        EvviTor.PlayerInfo player = chatInfo.Players[index];
        str += player.DisplayName;
        if (index < chatInfo.Players.Length - 1)
          str += ", ";
      }
    }
    item.parameter1 = str;
    item.dateModified = chatInfo.LastMessageDateTime;
    // The row is bold while the last read message id is below the newest message id.
    item.bold = chatInfo.LastReadMessageId < chatInfo.LastMessageId;
    item.userInfo = chatInfo;
    item.chatId = chatInfo.Id;
  }
  public static void AddListItemPropertiesFromCompetitionResult(ListItem item, EvviTor.CompetitionResult result)
  {
    // This uses the same id scheme as the extended result: ranks below 100000 are the ids, and the
    // others draw a random id from 100000 upward.
    bool ranked = result.Rank < 100000;
    if (ranked)
    {
      item.id = result.Rank;
    }
    else
    {
      item.id = 100000 + (int) (UnityEngine.Random.value * 100000f);
    }
        // An unranked row shows "-" as its rank, and its summary holds only the horse name, with
        // no time or penalties.
        item.name = (!ranked ? "-" : result.Rank.ToString()) + "    " + result.PlayerDisplayName;
        if (ranked)
      item.parameter1 = string.Format(TextManager.GetText("{0}s  {1}sp  Horse {2}"), result.Performance.TimeAchievedSeconds, result.Performance.TotalPenaltyPoints, result.HorseName);
    else
      item.parameter1 = string.Format("Horse {0}", result.HorseName);
    item.userInfo = result;
  }
  public static void AddListItemPropertiesFromContestEntry(ListItem item, EvviTor.ContestResult result)
  {
    item.id = result.Id;
    item.name = result.HorseName;
    item.parameter1 = string.Format("{0} votes", result.NumVotes);
    // The picture is decoded with the same steps as CreatePreviewTexture, and the horse's picture
    // bytes stay on the result.
    if (result.Horse.PreviewPicture != null)
    {
      item.previewTexture = new Texture2D(4, 4, TextureFormat.RGB24, false, true);
      item.previewTexture.LoadImage(result.Horse.PreviewPicture);
      item.previewTexture.Compress(true);
      item.previewTexture.Apply(true, true);
    }
    item.parameter2 = !result.VotedByMe ? string.Empty : "Voted";
    item.userInfo = result;
  }
  public static void AddListItemPropertiesFromMessage(ListItem item, EvviTor.Message message)
  {
    item.id = message.Id;
    item.name = message.ContentText;
    item.parameter1 = UIUtils.StringFromDate(message.DateTimeSent);
    item.dateModified = message.DateTimeSent;
    item.userInfo = message;
  }
}
