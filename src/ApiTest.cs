/*
 * Runs a Unity test harness that sends sample requests through the ApiClient on the same
 * GameObject from on-screen IMGUI buttons and logs the replies. Start looks up the client and
 * subscribes one handler to each of its response events. OnDestroy removes the same handlers, so
 * the two lists must be edited together. Each OnGUI button sends one asynchronous request built
 * from fixed sample ids, GUIDs and filters. The handlers subscribed to the matching events cast
 * the payload and write it to the console with the error string. Login first authenticates the
 * local user through Unity's Social API and only then calls LoginAsync with that user's id and
 * name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using EvviTor;

/// <summary>
/// RequireComponent makes the editor add an ApiClient whenever this component is added, so the
/// GetComponent lookup in Start has a component to find.
/// </summary>
[RequireComponent(typeof(ApiClient))]
public class ApiTest : MonoBehaviour {

	/// <summary>
	/// Set in Start and used by OnGUI for every request and by OnDestroy to detach handlers; it
	/// stays null until Start has run.
	/// </summary>
	private ApiClient apiClient;

	// Use this for initialization
	void Start () {
		
		// transform.GetComponent searches only this GameObject, which is where RequireComponent
		// places the client.
		apiClient = transform.GetComponent<ApiClient>();
		
		// Every subscription below has a matching removal in OnDestroy. A handler added here
		// without that removal leaves the client holding a delegate to this component after it is
		// destroyed.
		apiClient.LoginEvent += HandleLoginEvent;
		apiClient.LogoutEvent += HandleLogoutEvent;
		apiClient.UploadCourseDesignEvent += HandleUploadCourseDesignEvent;
		apiClient.DownloadCourseDesignEvent += HandleDownloadCourseDesignEvent;
		apiClient.GetMyCourseDesignsListEvent += HandleGetMyCourseDesignsListEvent;
		apiClient.GetPublicCourseDesignsListEvent += HandleGetPublicCourseDesignsListEvent;
		apiClient.DeleteCourseDesignEvent += HandleDeleteCourseDesignEvent;
		apiClient.GetMyRatingForCourseDesignEvent += HandleGetMyRatingForCourseDesignEvent;
		apiClient.RateCourseDesignEvent += HandleRateCourseDesignEvent;
		apiClient.CreateCompetitionEvent += HandleCreateCompetitionEvent;
		apiClient.GetMyCompetitionsListEvent += HandleGetMyCompetitionsListEvent;
		apiClient.GetPublicCompetitionsListEvent += HandleGetPublicCompetitionsListEvent;
		apiClient.JoinCompetitionEvent += HandleJoinCompetitionEvent;
		apiClient.SubmitCompetitionResultEvent += HandleSubmitCompetitionResultEvent;
		apiClient.GetCompetitionResultsEvent += HandleGetCompetitionResultsEvent;
		apiClient.GetMyResultsInCompetitionsEvent += HandleGetMyResultsInCompetitionsEvent;
		apiClient.GetMessagesEvent += HandleGetMessagesEvent;
		apiClient.CloseCompetitionEvent += HandleCloseCompetitionEvent;
		apiClient.GetPlayersToInviteToCompetitionEvent += HandleGetPlayersToInviteToCompetitionEvent;
		apiClient.InvitePlayersToCompetitionEvent += HandleInvitePlayersToCompetitionEvent;
		apiClient.GetCompetitionsICanPlayListEvent += HandleGetCompetitionsICanPlayListEvent;
		apiClient.CopyPublicCourseDesignToMyCourseDesignsEvent += HandleCopyPublicCourseDesignToMyCourseDesignsEvent;
		apiClient.DeleteCompetitionEvent += HandleDeleteCompetitionEvent;
		apiClient.GetCompetitionInfoEvent += HandleGetCompetitionInfoEvent;
		apiClient.RateCompetitionEvent += HandleRateCompetitionEvent;
		apiClient.CreateContestEvent += HandleCreateContestEvent;
		apiClient.GetHorseMetadataEvent += HandleGetHorseMetadataEvent;
		apiClient.GetHorseDataEvent += HandleGetHorseDataEvent;
		apiClient.SubmitHorseDataEvent += HandleSubmitHorseDataEvent;
		apiClient.EnterContestEvent += HandleEnterContestEvent;
		apiClient.SubmitContestVoteEvent += HandleSubmitContestVoteEvent;
		apiClient.GetContestResultsEvent += HandleGetContestResultsEvent;
		apiClient.GetContestsEvent += HandleGetContestsEvent;
		apiClient.GetPlayersToInviteToContestEvent += HandleGetPlayersToInviteToContestEvent;
		apiClient.InvitePlayersToContestEvent += HandleInvitePlayersToContestEvent;
		apiClient.GetGameMessagesEvent += HandleGetGameMessagesEvent;
		apiClient.GetGameMessagesCountEvent += HandleGetGameMessagesCountEvent;
		apiClient.GetContestInfoEvent += HandleGetContestInfoEvent;
		// This handler does not follow the Handle prefix of the others, so searching for that
		// prefix will miss it in both lists.
		apiClient.GetPlayerInfoEvent += ApiClient_GetPlayerInfoEvent;
	}
	
	/// <summary>
	/// Unsubscribes every handler added in Start, in the same order, so the client keeps no
	/// delegates pointing at this destroyed component.
	/// </summary>
	void OnDestroy()
	{
		// If the component was destroyed before Start ran, apiClient is still null and there is
		// nothing to detach.
		if (apiClient != null) {
		
			apiClient.LoginEvent -= HandleLoginEvent;
			apiClient.LogoutEvent -= HandleLogoutEvent;
			apiClient.UploadCourseDesignEvent -= HandleUploadCourseDesignEvent;
			apiClient.DownloadCourseDesignEvent -= HandleDownloadCourseDesignEvent;
			apiClient.GetMyCourseDesignsListEvent -= HandleGetMyCourseDesignsListEvent;
			apiClient.GetPublicCourseDesignsListEvent -= HandleGetPublicCourseDesignsListEvent;
			apiClient.DeleteCourseDesignEvent -= HandleDeleteCourseDesignEvent;
			apiClient.GetMyRatingForCourseDesignEvent -= HandleGetMyRatingForCourseDesignEvent;
			apiClient.RateCourseDesignEvent -= HandleRateCourseDesignEvent;
			apiClient.CreateCompetitionEvent -= HandleCreateCompetitionEvent;
			apiClient.GetMyCompetitionsListEvent -= HandleGetMyCompetitionsListEvent;
			apiClient.GetPublicCompetitionsListEvent -= HandleGetPublicCompetitionsListEvent;
			apiClient.JoinCompetitionEvent -= HandleJoinCompetitionEvent;
			apiClient.SubmitCompetitionResultEvent -= HandleSubmitCompetitionResultEvent;
			apiClient.GetCompetitionResultsEvent -= HandleGetCompetitionResultsEvent;
			apiClient.GetMyResultsInCompetitionsEvent -= HandleGetMyResultsInCompetitionsEvent;
			apiClient.GetMessagesEvent -= HandleGetMessagesEvent;
			apiClient.CloseCompetitionEvent -= HandleCloseCompetitionEvent;
			apiClient.GetPlayersToInviteToCompetitionEvent -= HandleGetPlayersToInviteToCompetitionEvent;
			apiClient.InvitePlayersToCompetitionEvent -= HandleInvitePlayersToCompetitionEvent;
			apiClient.GetCompetitionsICanPlayListEvent -= HandleGetCompetitionsICanPlayListEvent;
			apiClient.CopyPublicCourseDesignToMyCourseDesignsEvent -= HandleCopyPublicCourseDesignToMyCourseDesignsEvent;	
			apiClient.DeleteCompetitionEvent -= HandleDeleteCompetitionEvent;
			apiClient.GetCompetitionInfoEvent -= HandleGetCompetitionInfoEvent;
			apiClient.RateCompetitionEvent -= HandleRateCompetitionEvent;
			apiClient.CreateContestEvent -= HandleCreateContestEvent;
			apiClient.GetHorseMetadataEvent -= HandleGetHorseMetadataEvent;
			apiClient.GetHorseDataEvent -= HandleGetHorseDataEvent;
			apiClient.SubmitHorseDataEvent -= HandleSubmitHorseDataEvent;
			apiClient.EnterContestEvent -= HandleEnterContestEvent;
			apiClient.SubmitContestVoteEvent -= HandleSubmitContestVoteEvent;
			apiClient.GetContestResultsEvent -= HandleGetContestResultsEvent;
			apiClient.GetContestsEvent -= HandleGetContestsEvent;
			apiClient.GetPlayersToInviteToContestEvent -= HandleGetPlayersToInviteToContestEvent;
			apiClient.InvitePlayersToContestEvent -= HandleInvitePlayersToContestEvent;
			apiClient.GetGameMessagesEvent -= HandleGetGameMessagesEvent;
			apiClient.GetGameMessagesCountEvent -= HandleGetGameMessagesCountEvent;
			apiClient.GetContestInfoEvent -= HandleGetContestInfoEvent;
			apiClient.GetPlayerInfoEvent -= ApiClient_GetPlayerInfoEvent;
		}
	}
	
	/// <summary>
	/// Every handler has the signature (resp, error, userObject). The `as` cast gives null when
	/// resp is null or of another type, and string concatenation prints a null as empty text. So a
	/// failed call logs "Resp = " followed only by the error.
	/// </summary>
	void HandleCloseCompetitionEvent (object resp, string error, object userObject)
	{
		CloseCompetitionResponse response = resp as CloseCompetitionResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	/// <summary>
	/// The text after "Resp = " is whatever GetMessagesResponse.ToString returns; this holds for
	/// each handler that concatenates its response object.
	/// </summary>
	void HandleGetMessagesEvent (object resp, string error, object userObject)
	{
		GetMessagesResponse response = resp as GetMessagesResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	void HandleGetMyResultsInCompetitionsEvent (object resp, string error, object userObject)
	{
		GetMyResultsInCompetitionsResponse response = resp as GetMyResultsInCompetitionsResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	/// <summary>
	/// Pairs with the Get Competition Results button, which asks for competition 14.
	/// </summary>
	void HandleGetCompetitionResultsEvent (object resp, string error, object userObject)
	{
		GetCompetitionResultsResponse response = resp as GetCompetitionResultsResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	/// <summary>
	/// Logs the reply to the Submit Competition Result button, which sends one fixed performance
	/// for competition 14.
	/// </summary>
	void HandleSubmitCompetitionResultEvent (object resp, string error, object userObject)
	{
		SubmitCompetitionResultResponse response = resp as SubmitCompetitionResultResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	/// <summary>
	/// Logs the reply to Join Competition, which uses competition 16 rather than the 14 used by the
	/// result buttons.
	/// </summary>
	void HandleJoinCompetitionEvent (object resp, string error, object userObject)
	{
		JoinCompetitionResponse response = resp as JoinCompetitionResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	void HandleGetPublicCompetitionsListEvent (object resp, string error, object userObject)
	{
		GetPublicCompetitionsListResponse response = resp as GetPublicCompetitionsListResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	void HandleGetMyCompetitionsListEvent (object resp, string error, object userObject)
	{
		GetMyCompetitionsListResponse response = resp as GetMyCompetitionsListResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	void HandleCreateCompetitionEvent (object resp, string error, object userObject)
	{
		CreateCompetitionResponse response = resp as CreateCompetitionResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	/// <summary>
	/// The cast type must match the object the client raises this event with. Otherwise response is
	/// null and the log shows only the error, even on success.
	/// </summary>
	void HandleRateCourseDesignEvent (object resp, string error, object userObject)
	{
		RateCourseDesignResponse response = resp as RateCourseDesignResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	void HandleRateCompetitionEvent (object resp, string error, object userObject)
	{
		RateCompetitionResponse response = resp as RateCompetitionResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	void HandleGetMyRatingForCourseDesignEvent (object resp, string error, object userObject)
	{
		GetMyRatingForCourseDesignResponse response = resp as GetMyRatingForCourseDesignResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	void HandleDeleteCourseDesignEvent (object resp, string error, object userObject)
	{
		DeleteCourseDesignResponse response = resp as DeleteCourseDesignResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	void HandleGetPublicCourseDesignsListEvent (object resp, string error, object userObject)
	{
		// Both course design list handlers cast to the types with the 2 suffix. Changing either
		// cast to another list response type makes the log print an empty response.
		GetPublicCourseDesignsListResponse2 response = resp as GetPublicCourseDesignsListResponse2;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	void HandleGetMyCourseDesignsListEvent (object resp, string error, object userObject)
	{
		GetMyCourseDesignsListResponse2 response = resp as GetMyCourseDesignsListResponse2;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	/// <summary>
	/// The download payload is raw bytes, so it is decoded before logging.
	/// </summary>
	void HandleDownloadCourseDesignEvent (object resp, string error, object userObject)
	{
		DownloadCourseDesignResponse response = resp as DownloadCourseDesignResponse;
		
		// When the cast succeeds, the whole CourseDesignXml byte array is decoded as UTF-8 and
		// logged. When it fails, an empty string takes its place and only the error text follows.
		Debug.Log("Resp = " + ((response != null) ? Encoding.UTF8.GetString(response.CourseDesignXml, 0, response.CourseDesignXml.Length) : string.Empty) + " error = " + error);
	}
	
	/// <summary>
	/// Unlike the other handlers, upload logs only the Success flag of a reply.
	/// </summary>
	void HandleUploadCourseDesignEvent (object resp, string error, object userObject)
	{
		UploadCourseDesignResponse response = resp as UploadCourseDesignResponse;
		
		// The error string is logged only on this branch, when resp is null or not an
		// UploadCourseDesignResponse; any error text sent alongside a reply is not printed.
		if (response != null) {
			Debug.Log("Upload result: " + response.Success);
		}
		else {
			Debug.Log("Upload Course Design Error: " + error);
		}
	}
	
	/// <summary>
	/// Logs the reply to inviting players 1, 2 and 3 to competition 16.
	/// </summary>
	void HandleInvitePlayersToCompetitionEvent (object resp, string error, object userObject)
	{
		InvitePlayersToCompetitionResponse response = resp as InvitePlayersToCompetitionResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	void HandleGetPlayersToInviteToCompetitionEvent (object resp, string error, object userObject)
	{
		GetPlayersToInviteToCompetitionResponse response = resp as GetPlayersToInviteToCompetitionResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	void HandleGetCompetitionsICanPlayListEvent (object resp, string error, object userObject)
	{
		GetCompetitionsICanPlayListResponse response = resp as GetCompetitionsICanPlayListResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	/// <summary>
	/// The matching request passes the course design id as a string rather than a Guid.
	/// </summary>
	void HandleCopyPublicCourseDesignToMyCourseDesignsEvent (object resp, string error, object userObject)
	{
		CopyPublicCourseDesignToMyCourseDesignsResponse response = resp as CopyPublicCourseDesignToMyCourseDesignsResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	void HandleDeleteCompetitionEvent (object resp, string error, object userObject)
	{
		DeleteCompetitionResponse response = resp as DeleteCompetitionResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	void HandleGetCompetitionInfoEvent (object resp, string error, object userObject)
	{
		GetCompetitionInfoResponse response = resp as GetCompetitionInfoResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	/// <summary>
	/// The Login button that leads here is shown only while ApiClient.Token is empty.
	/// </summary>
	void HandleLoginEvent (object resp, string error, object userObject)
	{
		LoginResponse response = resp as LoginResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	/// <summary>
	/// Logs the reply to the Logout button, which OnGUI shows only while ApiClient.Token is
	/// non-empty.
	/// </summary>
	void HandleLogoutEvent (object resp, string error, object userObject)
	{
		LogoutResponse response = resp as LogoutResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	/// <summary>
	/// Logs the reply for the Create Contest button, whose request goes through
	/// CreatePublicContestAsync.
	/// </summary>
	void HandleCreateContestEvent (object resp, string error, object userObject)
	{
		CreateContestResponse response = resp as CreateContestResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	void HandleGetHorseMetadataEvent (object resp, string error, object userObject)
	{
		GetHorseMetadataResponse response = resp as GetHorseMetadataResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	void HandleGetHorseDataEvent (object resp, string error, object userObject)
	{
		GetHorseDataResponse response = resp as GetHorseDataResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	/// <summary>
	/// The matching request reads five asset files from disk before sending, so this handler runs
	/// only if all of those reads succeeded.
	/// </summary>
	void HandleSubmitHorseDataEvent (object resp, string error, object userObject)
	{
		SubmitHorseDataResponse response = resp as SubmitHorseDataResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	/// <summary>
	/// Enter Contest and Submit Contest Vote both send contest 2 with the same horse GUID that the
	/// horse data buttons use.
	/// </summary>
	void HandleEnterContestEvent (object resp, string error, object userObject)
	{
		EnterContestResponse response = resp as EnterContestResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	void HandleSubmitContestVoteEvent (object resp, string error, object userObject)
	{
		SubmitContestVoteResponse response = resp as SubmitContestVoteResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	void HandleGetContestResultsEvent (object resp, string error, object userObject)
	{
		GetContestResultsResponse response = resp as GetContestResultsResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	/// <summary>
	/// The matching request asks for up to 100 rows, ten times the page size of the other list
	/// buttons, so this log line can be long.
	/// </summary>
	void HandleGetContestsEvent (object resp, string error, object userObject)
	{
		GetContestsResponse response = resp as GetContestsResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	void HandleGetContestInfoEvent (object resp, string error, object userObject)
	{
		GetContestInfoResponse response = resp as GetContestInfoResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	/// <summary>
	/// The matching request passes 16 as the contest id, the same number the competition buttons
	/// use for a competition.
	/// </summary>
	void HandleGetPlayersToInviteToContestEvent (object resp, string error, object userObject)
	{
		GetPlayersToInviteToContestResponse response = resp as GetPlayersToInviteToContestResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	/// <summary>
	/// The matching request invites players 4, 5 and 6 to contest 362.
	/// </summary>
	void HandleInvitePlayersToContestEvent (object resp, string error, object userObject)
	{
		InvitePlayersToContestResponse response = resp as InvitePlayersToContestResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	void HandleGetGameMessagesEvent (object resp, string error, object userObject)
	{
		GetGameMessagesResponse response = resp as GetGameMessagesResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}
	
	/// <summary>
	/// Sent with the same two arguments as Get Game Messages, so the two replies can be compared
	/// directly in the console.
	/// </summary>
	void HandleGetGameMessagesCountEvent (object resp, string error, object userObject)
	{
		GetGameMessagesCountResponse response = resp as GetGameMessagesCountResponse;
		
		Debug.Log("Resp = " + response + " error = " + error);
	}

	/// <summary>
	/// No cast is done here, so resp is logged through its own ToString whatever its runtime type.
	/// </summary>
	void ApiClient_GetPlayerInfoEvent (object resp, string error, object userObject)
	{
		Debug.Log("Resp = " + resp + " error = " + error);
	}

	/// <summary>
	/// Unity can call OnGUI several times per frame for layout and repaint, but GUI.Button returns
	/// true only for the event that completes a click, so each click sends one request. Buttons are
	/// 300 by 50 and sit in three columns at x = 200, 600 and 1000, each starting at y = 200 and
	/// stepping 50 down. For example, Get Contests is the thirteenth slot of the x = 600 column:
	/// 200 + 12 × 50 = 800.
	/// </summary>
	void OnGUI()
	{
		// Token is read through the type name, so it is a static value shared by every ApiClient,
		// not state of this component's client.
		if (string.IsNullOrEmpty(ApiClient.Token))
		{
			if (GUI.Button(new Rect(200, 200, 300, 50), "Login"))
			{
				// Authenticate reports its result through the callback, usually after this GUI
				// event has finished, so LoginAsync runs later and only on success.
				Social.localUser.Authenticate((success) => {
					
					if (success)
					{
						Debug.Log("Authentication successful");
						// The platform id, display name and underage flag are logged before login
						// so they can be compared with what the server receives.
						string userinfo = "Username: " + Social.localUser.userName + 
							"\nUser ID: " + Social.localUser.id + 
							"\nIsUnderage: " + Social.localUser.underage;
						Debug.Log(userinfo);
						
						// The platform user id and display name are the two credentials sent;
						// without a successful Social authentication no login request is made.
						apiClient.LoginAsync(Social.localUser.id, Social.localUser.userName, null);
					}
					else
					{
						Debug.Log("Authentication failed");
					}
	            });
			}
		}
		else
		{
			// Logout takes the first slot of the middle column and is visible only while a token
			// exists, so it replaces the Login button at x = 200 rather than appearing beside it.
			if (GUI.Button(new Rect(600, 200, 300, 50), "Logout"))
			{
				apiClient.LogoutAsync();
			}
		}
		
		if (GUI.Button(new Rect(200, 250, 300, 50), "List My Course Designs"))
		{
			// The course design type enum is cast to int because this method takes an int. The
			// remaining positional values take their meaning from ApiClient.
			apiClient.GetMyCourseDesignsListAsync(0, string.Empty, 
				(int) CourseDesignTypes.ShowJumping, 0, 10, true);
		}
		
		if (GUI.Button(new Rect(200, 300, 300, 50), "List Public Course Designs"))
		{
			// Same type filter and the same 0 and 10 values as the My list, but with a different
			// set of boolean flags.
			apiClient.GetPublicCourseDesignsListAsync(0, true, false, string.Empty, 
				(int) CourseDesignTypes.ShowJumping, 0, 10, false);
		}
		
		if (GUI.Button(new Rect(200, 350, 300, 50), "Upload Course Design"))
		{
			// The design is passed by name as a string; the two true flags and the null follow
			// ApiClient's parameter order.
			apiClient.UploadCourseDesignAsync(
				"My CH-EU-S Herning (DEN) 20.-25.08.2013 12b_Team_A_O", true, true, null);
		}
		
		if (GUI.Button(new Rect(200, 400, 300, 50), "Download Course Design"))
		{
			// Download, delete, get rating, rate, competition creation and copy all use this one
			// course design GUID, so these buttons act on the same design.
			apiClient.DownloadCourseDesignAsync(new Guid("D51262FD-8F83-41C7-BBAC-2AA6D1D9E41B"));
		}
		
		if (GUI.Button(new Rect(200, 450, 300, 50), "Delete Course Design"))
		{
			// Delete sends the design id with a free-text reason string.
			apiClient.DeleteCourseDesignAsync(new Guid("D51262FD-8F83-41C7-BBAC-2AA6D1D9E41B"), "Delete reason");
		}
		
		if (GUI.Button(new Rect(200, 500, 300, 50), "Get My Rating For Course Design"))
		{
			apiClient.GetMyRatingForCourseDesignAsync(new Guid("D51262FD-8F83-41C7-BBAC-2AA6D1D9E41B"));
		}
		
		if (GUI.Button(new Rect(200, 550, 300, 50), "Rate Course Design"))
		{
			// Sends a fixed AdvancedQuality rating with a null third argument for the same design.
			apiClient.RateCourseDesignAsync(
				new Guid("D51262FD-8F83-41C7-BBAC-2AA6D1D9E41B"), 
				CourseDesignRatings.AdvancedQuality, null, false);
		}
		
		if (GUI.Button(new Rect(200, 600, 300, 50), "Create Competition"))
		{
			// The competition opens at the moment of the click and closes one day later. For
			// example, a click at 10:00 local time gives a window until 10:00 the next day,
			// because DateTime.Now is local time.
			CompetitionInfo info = new CompetitionInfo();
			info.CloseDateTime = DateTime.Now.AddDays(1);
			info.MaxPlayersAllowed = 10;
			info.MessageToPlayers = "Let's play!";
			info.OpenDateTime = DateTime.Now;
			// PlayControlsMode and CourseDesignTypeId are byte fields, so the enum values are cast
			// down to byte.
			info.PlayControlsMode = (byte) PlayControlsModes.Controller;
			info.PrivateCompetition = false;
			info.PrizeCupImageIndex = 1;
			info.Title = "My Competition";
			// Here the design id is a string, though it is the same GUID the course design buttons
			// pass as a Guid.
			info.CourseDesignId = "D51262FD-8F83-41C7-BBAC-2AA6D1D9E41B";
			info.CourseDesignTypeId = (byte) CourseDesignTypes.ShowJumping;
			
			apiClient.CreateCompetitionAsync(info);
		}

		if (GUI.Button(new Rect(200, 650, 300, 50), "Create Contest"))
		{
			// The event is set one hour ahead and voting ends two hours ahead, so voting stays
			// open for one hour after the event time.
			ContestInfo info = new ContestInfo();
			info.AwardMedalNumber = 1;
			info.AwardRosetteNumber = 2;
			info.AwardTrophyNumber = 3;
			// AwardRosetteCountryId is a byte field, so the Countries value is cast like the other
			// enum fields.
			info.AwardRosetteCountryId = (byte) Countries.Denmark;
			info.Description = "Descr";
			info.EndVotingDateTime = DateTime.Now.AddHours(2.0);
			info.EventDateTime = DateTime.Now.AddHours(1.0);
			info.MaxPlayersAllowed = 2;
			info.Title = "Title";
			
			apiClient.CreatePublicContestAsync(info);
		}
		
		if (GUI.Button(new Rect(200, 700, 300, 50), "Get Horse Metadata"))
		{
			// The same horse GUID is used by the metadata, data, submit, contest entry and vote
			// buttons.
			apiClient.GetHorseMetadataAsync(
				new Guid("fa889231-072c-41d9-b4a9-07376efa5a74"));
		}
		
		if (GUI.Button(new Rect(200, 750, 300, 50), "Get Horse Data"))
		{
			// Requests data for the fixed horse GUID with a true flag and a null third argument,
			// in ApiClient's parameter order.
			apiClient.GetHorseDataAsync(new Guid("fa889231-072c-41d9-b4a9-07376efa5a74"), true, null);
		}
		
		if (GUI.Button(new Rect(200, 800, 300, 50), "Submit Horse Data"))
		{
			HorseData horseData = new HorseData();
			horseData.HorseId = new Guid("fa889231-072c-41d9-b4a9-07376efa5a74").ToString(); // New guid to create a 'custom animal', a pre-existing guid to replace a pre-existing horse.
			// HorseName is set before any path is built, because every path below is derived from
			// it.
			horseData.HorseName = "Appaloosa 1";
			
			// Each asset is read the same way: the path is built from the horse name, the bytes
			// are read and the file's UTC modification time is stored beside them.
			// File.ReadAllBytes throws if a file is missing, which ends this OnGUI call before
			// SubmitHorseDataAsync runs.
			string path = Paths.InfoPathToCustomAnimal(horseData.HorseName);
			horseData.Pedigree = File.ReadAllBytes(path);
			horseData.PedigreeLastModifiedTime = DateUtils.GetTimeModifiedUtc(path);
			
			// The path variable is reused for each asset, so each read must follow its own
			// assignment.
			path = Paths.PathToCustomAnimalPortraitPicture(horseData.HorseName);
			horseData.PortraitPicture = File.ReadAllBytes(path);
			horseData.PortraitPictureLastModifiedTime = DateUtils.GetTimeModifiedUtc(path);
			
			path = Paths.PathToCustomAnimalPreviewPicture(horseData.HorseName);
			horseData.PreviewPicture = File.ReadAllBytes(path);
			horseData.PreviewPictureLastModifiedTime = DateUtils.GetTimeModifiedUtc(path);
			
			// The extra false and "Horse" arguments select the texture and mesh files; their
			// meaning is defined by Paths.
			path = Paths.PathToCustomAnimalTexture(horseData.HorseName, false);
			horseData.Texture = File.ReadAllBytes(path);
			horseData.TextureLastModifiedTime = DateUtils.GetTimeModifiedUtc(path);
			
			path = Paths.PathToCustomAnimalMesh(horseData.HorseName, "Horse");
			horseData.Mesh = File.ReadAllBytes(path);
			horseData.MeshLastModifiedTime = DateUtils.GetTimeModifiedUtc(path);
			
			// The assembled HorseData is logged before sending, so the record in the console
			// matches what is submitted.
			Debug.Log(horseData);
			
			apiClient.SubmitHorseDataAsync(horseData);
		}

		if (GUI.Button(new Rect(600, 250, 300, 50), "Get My Competitions"))
		{
			// A new filter is built on every click: first page (index 0) of ten rows, the "My"
			// search string, and the newest-opening competitions first.
			EvviTor.ResultSetFilter filter = new EvviTor.ResultSetFilter();
			filter.NumRowsPerPage = 10;
			filter.PageIndex = 0;
			filter.SearchString = "My";
			// SortType is a byte field, so the ResultSortTypes value is cast.
			filter.SortType = (byte) EvviTor.ResultSortTypes.CompetitionOpenDateTimeDescending;
			
			// States.All with the ShowJumping type lists this user's competitions in every state.
			apiClient.GetMyCompetitionsAsync(CourseDesignTypes.ShowJumping, EvviTor.CompetitionStates.All, filter, true);
		}
		
		if (GUI.Button(new Rect(600, 300, 300, 50), "Get Public Competitions"))
		{
			EvviTor.ResultSetFilter filter = new EvviTor.ResultSetFilter();
			filter.NumRowsPerPage = 10;
			filter.PageIndex = 0;
			filter.SearchString = string.Empty;
			filter.SortType = (byte) EvviTor.ResultSortTypes.CompetitionOpenDateTimeDescending;
			
			// Public list is limited to Ongoing competitions and uses an empty search string.
			apiClient.GetPublicCompetitionsListAsync(CourseDesignTypes.ShowJumping, 
				EvviTor.CompetitionStates.Ongoing, filter, true);
		}
		
		if (GUI.Button(new Rect(600, 350, 300, 50), "Join Competition"))
		{
			// Joins competition 16 with a fixed horse GUID and that horse's name.
			apiClient.JoinCompetitionAsync(16, new Guid("3191d99d-11a8-46e6-9a1b-d5efa94e43b2"),
				"Hanoverian 1");
		}
		
		if (GUI.Button(new Rect(600, 400, 300, 50), "Submit Competition Result"))
		{
			EvviTor.CompetitionPerformance perf = new EvviTor.CompetitionPerformance();
			// The M suffix makes this a decimal literal, so 101.598 is stored exactly rather than
			// as a binary float.
			perf.TimeAchievedSeconds = 101.598M;
			perf.OtherPenaltyPoints = 1;
			perf.PenaltyPointsForObstacles = 4;
			perf.PenaltyPointsForTime = 2;
			
			// Submits for competition 14 with the same horse GUID used to join.
			apiClient.SubmitCompetitionResultAsync(14, new Guid("3191d99d-11a8-46e6-9a1b-d5efa94e43b2"), perf);
		}
		
		if (GUI.Button(new Rect(600, 450, 300, 50), "Get Competition Results"))
		{
			// Only paging is set here; SortType and SearchString keep whatever defaults
			// ResultSetFilter gives them.
			EvviTor.ResultSetFilter filter = new EvviTor.ResultSetFilter();
			filter.NumRowsPerPage = 10;
			filter.PageIndex = 0;
			
			apiClient.GetCompetitionResultsAsync(14, filter);
		}
		
		if (GUI.Button(new Rect(600, 500, 300, 50), "Get My Results In Competitions"))
		{
			// Results across all design types, highest score first, filtered by the "My" search
			// string.
			EvviTor.ResultSetFilter filter = new EvviTor.ResultSetFilter();
			filter.NumRowsPerPage = 10;
			filter.PageIndex = 0;
			filter.SortType = (byte) EvviTor.ResultSortTypes.ScoreDescending;
			filter.SearchString = "My";
			
			apiClient.GetMyResultsInCompetitionsAsync(CourseDesignTypes.All, filter, true);
		}
		
		if (GUI.Button(new Rect(600, 550, 300, 50), "Get Messages"))
		{
			// Requests messages with a false flag; the reply goes to HandleGetMessagesEvent.
			apiClient.GetMessagesAsync(false);
		}
		
		if (GUI.Button(new Rect(600, 600, 300, 50), "Close Competition"))
		{
			// Closes competition 16, the same one the join and invite buttons use.
			apiClient.CloseCompetitionAsync(16);
		}
		
		if (GUI.Button(new Rect(600, 650, 300, 50), "Enter Contest"))
		{
			// Enters contest 2 with the shared horse GUID.
			apiClient.EnterContestAsync(2, new Guid("fa889231-072c-41d9-b4a9-07376efa5a74"));
		}
		
		if (GUI.Button(new Rect(600, 700, 300, 50), "Submit Contest Vote"))
		{
			// Votes in contest 2 for the same horse GUID that Enter Contest uses.
			apiClient.SubmitContestVoteAsync(2, new Guid("fa889231-072c-41d9-b4a9-07376efa5a74"));
		}
		
		if (GUI.Button(new Rect(600, 750, 300, 50), "Get Contest Results"))
		{
			EvviTor.ResultSetFilter filter = new EvviTor.ResultSetFilter();
			filter.NumRowsPerPage = 10;
			filter.PageIndex = 0;
			
			// The three true flags are passed in ApiClient's parameter order, and the filter pages
			// the results ten rows at a time.
			apiClient.GetContestResultsAsync(2, true, true, true, filter);
		}
		
		if (GUI.Button(new Rect(600, 800, 300, 50), "Get Contests"))
		{
			EvviTor.ResultSetFilter filter = new EvviTor.ResultSetFilter();
			// One page of 100 rows, with ContestStates.All and four false flags.
			filter.NumRowsPerPage = 100;
			filter.PageIndex = 0;
			
			apiClient.GetContestsAsync(EvviTor.ContestStates.All, false, false, false, false, filter);
		}
		
		if (GUI.Button(new Rect(1000, 200, 300, 50), "Get Players To Invite To Competition"))
		{
			// For GetPlayersToInviteToCompetition, these are allowed: DefaultOrderNone, NameAscending, NameDescending, LevelAscending, LevelDescending
			EvviTor.ResultSetFilter filter = new EvviTor.ResultSetFilter();
			// DefaultOrderNone is one of the sort values the comment above lists as allowed for
			// this request.
			filter.NumRowsPerPage = 10;
			filter.PageIndex = 0;
			filter.SortType = (byte) EvviTor.ResultSortTypes.DefaultOrderNone;
			filter.SearchString = string.Empty;
			
			// Lists players who can be invited to competition 16.
			apiClient.GetPlayersToInviteToCompetitionAsync(16, filter);
		}
		
		if (GUI.Button(new Rect(1000, 250, 300, 50), "Invite Players To Competition"))
		{
			// The player ids are longs, so the list is a List<long>.
			apiClient.InvitePlayersToCompetitionAsync(16, new List<long>() { 1, 2, 3 });
		}
		
		if (GUI.Button(new Rect(1000, 300, 300, 50), "Get Competitions I Can Play"))
		{
			// For the shared horse GUID, lists ShowJumping competitions on the first page,
			// earliest opening first.
			EvviTor.ResultSetFilter filter = new EvviTor.ResultSetFilter();
			filter.NumRowsPerPage = 10;
			filter.PageIndex = 0;
			filter.SearchString = string.Empty;
			filter.SortType = (byte) EvviTor.ResultSortTypes.CompetitionOpenDateTimeAscending;
			
			apiClient.GetCompetitionsICanPlayListAsync(new Guid("3191d99d-11a8-46e6-9a1b-d5efa94e43b2"), 
				CourseDesignTypes.ShowJumping, filter, true);
		}
		
		if (GUI.Button(new Rect(1000, 350, 300, 50), "Copy Public Course Design To My Course Designs"))
		{
			// Copies the shared course design into this user's designs, passing its id as a
			// string.
			apiClient.CopyPublicCourseDesignToMyCourseDesignsAsync("D51262FD-8F83-41C7-BBAC-2AA6D1D9E41B");
		}
		
		if (GUI.Button(new Rect(1000, 400, 300, 50), "Delete Competition"))
		{
			// Deletes competition 21, a different id from the ones the other competition buttons
			// use.
			apiClient.DeleteCompetitionAsync(21);
		}
		
		if (GUI.Button(new Rect(1000, 450, 300, 50), "Get Competition Info"))
		{
			// Gets info for competition 26 with a true flag.
			apiClient.GetCompetitionInfoAsync(26, true);
		}
		
		if (GUI.Button(new Rect(1000, 500, 300, 50), "Rate Competition"))
		{
			// Rates competition 25 with RatingStars.NoRating and a null third argument.
			apiClient.RateCompetitionAsync(25, RatingStars.NoRating, null, true);
		}
		
		if (GUI.Button(new Rect(1000, 550, 300, 50), "Get Players To Invite To Contest"))
		{
			// For GetPlayersToInviteToContestAsync, these are allowed: DefaultOrderNone, NameAscending, NameDescending, LevelAscending, LevelDescending
			EvviTor.ResultSetFilter filter = new EvviTor.ResultSetFilter();
			filter.NumRowsPerPage = 10;
			filter.PageIndex = 0;
			// Uses the same paging, sort value and empty search as the competition invite list.
			filter.SortType = (byte) EvviTor.ResultSortTypes.DefaultOrderNone;
			filter.SearchString = string.Empty;
			
			// Lists players who can be invited to contest 16.
			apiClient.GetPlayersToInviteToContestAsync(16, filter);
		}
		
		if (GUI.Button(new Rect(1000, 600, 300, 50), "Invite Players To Contest"))
		{
			// Invites players 4, 5 and 6 to contest 362, a different contest from the 2 used by
			// enter, vote and results.
			apiClient.InvitePlayersToContestAsync(362, new List<long>() { 4, 5, 6 });
		}
		
		if (GUI.Button(new Rect(1000, 650, 300, 50), "Get Game Messages"))
		{
			// The design type enum is cast to int because this method takes an int.
			apiClient.GetGameMessagesAsync((int) CourseDesignTypes.ShowJumping, true);
		}
		
		if (GUI.Button(new Rect(1000, 700, 300, 50), "Get Game Messages Count"))
		{
			// Same arguments as Get Game Messages, so the count applies to the same type and flag.
			apiClient.GetGameMessagesCountAsync(
				(int) CourseDesignTypes.ShowJumping, true);
		}
		
		if (GUI.Button(new Rect(1000, 750, 300, 50), "Get Contest Info"))
		{
			// Requests info for the fixed contest id 200.
			apiClient.GetContestInfoAsync(200);
		}
		
		if (GUI.Button(new Rect(1000, 800, 300, 50), "Get Player Info"))
		{
			// Requests info for one fixed player id; the reply is logged by
			// ApiClient_GetPlayerInfoEvent.
			apiClient.GetPlayerInfoAsync(38062);
		}
	}

	// Update is called once per frame
	void Update () {
	
	}
}
