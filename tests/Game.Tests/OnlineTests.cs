/*
 * Drives ApiClient through sign-in, course upload, public listing and download, and checks each
 * answer as the client's events deliver it. The constructor connects Online, starts the main menu
 * scene, resets the platform and local user, then adds ApiClient to a fresh object and runs one
 * frame. Dispose destroys that object before disposing Online. Every request goes through Call,
 * which clears the shared response and error fields, starts the request, and has Online.Wait until
 * Answer fills one of them, with a limit of 5000.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's ApiClient, on a "Game" object as the screens add it, against the game server stand-in on a loopback port.
/// </summary>
[Collection("Engine")]
public class OnlineTests : IDisposable
{
	/// <summary>
	/// Connected first in the constructor and disposed last in Dispose, after the ApiClient object
	/// is gone.
	/// </summary>
	readonly Online online = new Online();
	readonly ApiClient api;
	/// <summary>
	/// These hold the last values handed to Answer. Call resets both to null, so a non-null value
	/// means the current request has answered.
	/// </summary>
	object response;
	string error;

	public OnlineTests()
	{
		online.Connect();
		Engine.StartScene("MainMenu");
		// Each test starts on Windows with a new local user, whatever an earlier test set, because
		// the theory below changes the platform.
		Application.platform = RuntimePlatform.WindowsPlayer;
		Social.localUser = new UnityEngine.SocialPlatforms.Impl.LocalUser();
		api = new GameObject("Game").AddComponent<ApiClient>();
		// One frame runs the new component through the player loop before any test calls it.
		PlayerLoop.RunFrame();
	}

	public void Dispose()
	{
		UnityEngine.Object.DestroyImmediate(api.gameObject);
		online.Dispose();
	}

	/// <summary>On Windows the account saved in Settings signs in; elsewhere the Google Play Games user.</summary>
	[Theory]
	[InlineData(RuntimePlatform.WindowsPlayer)]
	[InlineData(RuntimePlatform.Android)]
	public void SignsInAndShowsThePlayersName(RuntimePlatform platform)
	{
		Application.platform = platform;
		SignIn("Anna");

		// The login answer must carry a token, and ApiClient must hold the same token in its
		// static Token for later requests.
		Assert.False(string.IsNullOrEmpty(((EvviTor.LoginResponse)response).Token));
		Assert.Equal(((EvviTor.LoginResponse)response).Token, ApiClient.Token);
		// A further frame lets the screen draw the signed-in name. On Android the expected name is
		// the process user's name; on Windows it is the account name given to SignIn.
		PlayerLoop.RunFrame();
		string name = platform == RuntimePlatform.Android ? Environment.UserName : "Anna";
		Assert.Contains(GUIRecorder.Controls, c => c.Kind == "Label" && c.Text == name);
	}

	[Fact]
	public void PublishedCourseDesignIsListedAndDownloadedByAnotherPlayer()
	{
		// A copy of the built-in first course gets a new GUID and name and is saved locally, so
		// the upload has a file under that name to send.
		CourseDesign design = SpritePackages.LoadCourseDesign(Resources.Load<TextAsset>("Games/Jumping/CourseDesign/CourseDesigns/Course 1/CourseDesign"));
		design.GUID = Guid.NewGuid();
		design.name = "Anna's Course";
		SpritePackages.SaveCourseDesign(design, design.name);
		SignIn("Anna");
		api.UploadCourseDesignEvent += Answer;
		Call(() => api.UploadCourseDesignAsync(design.name, true, true, new byte[] { 1, 2, 3 }));
		Assert.True(((EvviTor.UploadCourseDesignResponse)response).Success);

		// Signing in as a second player checks that the course reaches another account. Single
		// fails if the list holds anything other than that one course.
		SignIn("Bert");
		api.GetPublicCourseDesignsListEvent += Answer;
		Call(() => api.GetPublicCourseDesignsListAsync((int)CourseDesignTypes.Any, true, false, string.Empty, 0, 0, 20, false));
		EvviTor.CourseDesignExtendedInfo2 listed = ((EvviTor.GetPublicCourseDesignsListResponse2)response).courseDesignsInfo.Single();
		Assert.Equal("Anna's Course", listed.Name);
		Assert.Equal("Anna", listed.CreatedByPlayerName);
		api.DownloadCourseDesignEvent += Answer;
		// The listed Id is turned into a Guid. The downloaded XML is parsed back and compared with
		// the saved course on GUID, name, waypoint count and NumEfforts.
		Call(() => api.DownloadCourseDesignAsync(new Guid(listed.Id)));
		CourseDesign downloaded = SpritePackages.LoadCourseDesign(((EvviTor.DownloadCourseDesignResponse)response).CourseDesignXml);

		Assert.Equal(design.GUID, downloaded.GUID);
		Assert.Equal(design.name, downloaded.name);
		Assert.Equal(design.waypoints.Length, downloaded.waypoints.Length);
		Assert.Equal(design.NumEfforts, downloaded.NumEfforts);
	}

	[Fact]
	public void RequestWithoutTokenIsAnsweredLoginRequired()
	{
		// SignIn is never called in this test, and the expected answer is an error with no
		// response object.
		api.GetMyCourseDesignsListEvent += Answer;
		Call(() => api.GetMyCourseDesignsListAsync((int)CourseDesignTypes.Any, string.Empty, 0, 0, 20, false));

		Assert.Null(response);
		Assert.Equal("Login required.", error);
	}

	/// <summary>Signs in as CreateAccountScript leaves the account in Settings, and as a web screen asks.</summary>
	void SignIn(string name)
	{
		// The account is stored through Online.SetAccount, then AuthenticateLocalUser is called
		// with this test class's type name.
		Online.SetAccount(name);
		api.LoginEvent += Answer;
		Call(() => api.AuthenticateLocalUser(GetType().ToString()));
		// The handler is removed so a later SignIn does not attach a second copy. Any error fails
		// the sign-in at once.
		api.LoginEvent -= Answer;
		Assert.Null(error);
	}

	/// <summary>
	/// This matches the signature of every ApiClient event used here; userObject is ignored.
	/// </summary>
	void Answer(object resp, string err, object userObject)
	{
		response = resp;
		error = err;
	}

	/// <summary>Starts a call and runs frames until its event has answered.</summary>
	void Call(Action call)
	{
		// Both fields are cleared first; otherwise an earlier answer would end the wait at once.
		response = null;
		error = null;
		call();
		Online.Wait(() => response != null || error != null, 5000);
	}
}
