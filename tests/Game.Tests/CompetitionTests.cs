using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Show Jumping's online screens, two players on one game server stand-in, each in a data folder of its own.
/// </summary>
[Collection("Engine")]
public class CompetitionTests : IDisposable
{
	readonly Online online = new Online();

	public void Dispose()
	{
		Engine.StopApp();
		online.Dispose();
	}

	/// <summary>Starts Show Jumping in a new data folder with the player's account, as Settings → Create Account leaves it.</summary>
	void StartAs(string name)
	{
		Engine.StartApp("show-jumping");
		online.Connect();
		Online.SetAccount(name);
		Assert.True(Online.Wait(() => Find("Button", "Show Jumping") >= 0));
	}

	static void Run(int frames)
	{
		Online.Wait(() => false, frames);
	}

	static int Find(string kind, string text)
	{
		return GUIRecorder.Controls.ToList().FindIndex(c => c.Kind == kind && (c.Text == text || c.TextureName == "GUI/" + text));
	}

	static void Click(string text)
	{
		Assert.True(Online.Wait(() => Find("Button", text) >= 0 || Find("Texture", text) >= 0), text + string.Join("\n", GUIRecorder.Controls));
		Assert.True(GUIRecorder.ClickNext(text));
		Run(5);
	}

	/// <summary>Clicks the list row (the invisible button under it) whose label has the text.</summary>
	static void ClickRow(string text)
	{
		Assert.True(Online.Wait(() => Find("Label", text) >= 0), text);
		Run(30);
		var controls = GUIRecorder.Controls.ToList();
		Rect label = controls[Find("Label", text)].Rect;
		Assert.True(GUIRecorder.ClickNext(controls.FindLastIndex(Find("Label", text), c => c.Kind == "Button" && c.Text == "" && c.Rect.Contains(label.center))));
		Run(5);
	}

	/// <summary>Saves a copy of the built-in Course 1 as a new local design, "Anna's Course".</summary>
	static CourseDesign SaveAnnasCourse()
	{
		CourseDesign design = SpritePackages.LoadCourseDesign(Resources.Load<TextAsset>("Games/Jumping/CourseDesign/CourseDesigns/Course 1/CourseDesign"));
		design.GUID = Guid.NewGuid();
		design.name = "Anna's Course";
		SpritePackages.SaveCourseDesign(design, design.name);
		return design;
	}

	/// <summary>Types into the last empty text field, the one a dialog draws over the list's search field.</summary>
	static void Type(string text)
	{
		Assert.True(Online.Wait(() => Find("TextField", "") >= 0));
		Assert.True(GUIRecorder.TypeNext(GUIRecorder.Controls.ToList().FindLastIndex(c => c.Kind == "TextField" && c.Text == ""), text));
		Run(5);
	}

	[Fact]
	public void PublishedDesignBecomesACompetitionThatAnInvitedPlayerEntersAndIsRankedIn()
	{
		StartAs("Bert");
		Click("CompetitionsButton");
		Click("News");
		Assert.True(Online.Shown("Bert"));

		// Anna publishes her design: the publish screen follows a clean test round (MotionTests rides one), so the
		// test goes to its node.
		StartAs("Anna");
		CourseDesign design = SaveAnnasCourse();
		NavigationController.GameParams.SelectedCourseDesign = design;
		var root = MenuNavigationPath.NavigationPath.currentNode;
		MenuNavigationPath.NavigationPath.currentNode = root.ChildNodes[1].ChildNodes[0].ChildNodes[0].ChildNodes[0].ChildNodes[0].ChildNodes[1];
		NavigationController.LoadCurrentScene(true);
		Click("Public (Available for everyone to play)");
		Click("Everyone can Play, Save and Edit my Course Design");
		Click("Everyone can post comments about my Course Design");
		Click("Publish!");
		Assert.True(Online.Shown("Success"));

		Click("HomeButton");
		Click("CompetitionsButton");
		Click("Create | Manage");
		ClickRow("<New Competition>");
		Click("Create");
		// The competition's one tab lists the player's published designs, not the local ones.
		Click("My Web");
		ClickRow("Anna's Course");
		Assert.True(Find("Label", "Course 1") < 0);
		Click("Next");
		Click("Public\n(Available for everyone to play)");
		Type("Spring Cup");
		// Back from the opening date returns to the title.
		Click("Next");
		Click("BreedingGUISkin/Back");
		Assert.True(Online.Wait(() => Find("TextField", "Spring Cup") >= 0));
		for (int stage = 0; stage < 5; stage++)
			Click("Next");
		for (int award = 0; award < 3; award++)
			Click("Skip");
		Click("Comments are not allowed");
		Click("Create!");
		Assert.True(Online.Shown("Success"));
		Click("Invite Players");
		ClickRow("Bert");
		Click("Invite");
		Assert.True(Online.Shown("Invited"));

		// Bert finds the design on the Web tab, flags it and rides it.
		StartAs("Bert");
		Click("Show Jumping");
		Click("Menu");
		Click("CoursesButton");
		Click("Web");
		ClickRow("Anna's Course");
		Click(Find("Button", "!") >= 0 ? "!" : "FlagAsInappropriate");
		Assert.True(Online.Shown("Flagged as Inappropriate"));
		Click("Play");
		Click("Menu");
		Assert.True(Online.Shown("Anna's Course") && Find("Button", "Rate") >= 0);

		StartAs("Bert");
		Click("CompetitionsButton");
		Click("News");
		ClickRow("Anna invites you to the competition Spring Cup.");
		Click("Enter Competition");
		Click("Play");
		Click("Select");
		Assert.True(Online.Wait(() => GameObject.Find("Game").GetComponent<ShowJumpingCompetitionGameMenuScript>() != null));
		Assert.Equal("Anna's Course", NavigationController.GameParams.SelectedCourseDesign.name);
		// Bert rides the round, jumping at each fence, to its end; the game submits the result.
		Assert.True(Online.Wait(() => { Input.SimulateKey(KeyCode.Space); return GameController.mainGameController != null && GameController.mainGameController.GameState == GameStates.GameIsOver; }));
		Click("Menu");
		Assert.True(Online.Shown("Your current rank is 1 of 1. "));

		StartAs("Bert");
		Click("CompetitionsButton");
		Click("Results");
		Assert.True(Online.Wait(() => GUIRecorder.Controls.Any(c => c.Text != null && c.Text.StartsWith("Rank 1/1 ") && c.Text.Contains("s  0sp  "))));
		// The flag of a score flags the competition it was made in.
		ClickRow("Spring Cup");
		Click("FlagAsInappropriate");
		Assert.True(Online.Shown("Flagged as Inappropriate"));
	}

	[Fact]
	public void NewsFetchesAFullPageOfMessagesOnce()
	{
		StartAs("Bert");
		Click("CompetitionsButton");
		Click("News");
		Assert.True(Online.Shown("Bert"));

		// Anna invites Bert to forty competitions, a full page of the news list, through the game's ApiClient.
		online.Connect();
		Online.SetAccount("Anna");
		var api = new GameObject("Invites").AddComponent<ApiClient>();
		object response = null;
		ApiClient.ApiEventHandler answer = (resp, error, userObject) => response = resp ?? error;
		api.LoginEvent += answer;
		api.UploadCourseDesignEvent += answer;
		api.CreateCompetitionEvent += answer;
		api.GetPlayersToInviteToCompetitionEvent += answer;
		api.InvitePlayersToCompetitionEvent += answer;
		Func<Action, object> call = start => {
			response = null;
			start();
			Assert.True(Online.Wait(() => response != null));
			return response;
		};
		call(() => api.AuthenticateLocalUser("Invites"));
		CourseDesign design = SaveAnnasCourse();
		call(() => api.UploadCourseDesignAsync(design.name, true, true, new byte[] { 1 }));
		long bert = 0;
		for (int i = 1; i <= 40; i++) {
			var info = new EvviTor.CompetitionInfo { CourseDesignId = design.GUID.ToString(), Title = "Cup " + i, CloseDateTime = DateTime.Now.AddDays(1) };
			long id = ((EvviTor.CreateCompetitionResponse)call(() => api.CreateCompetitionAsync(info))).CompetitionId;
			if (bert == 0)
				bert = ((EvviTor.GetPlayersToInviteToCompetitionResponse)call(() => api.GetPlayersToInviteToCompetitionAsync(id, new EvviTor.ResultSetFilter { NumRowsPerPage = 20 }))).Players.Single(p => p.DisplayName == "Bert").Id;
			call(() => api.InvitePlayersToCompetitionAsync(id, new List<long> { bert }));
		}
		UnityEngine.Object.DestroyImmediate(api.gameObject);

		StartAs("Bert");
		Click("CompetitionsButton");
		Click("News");
		Assert.True(Online.Shown("Anna invites you to the competition Cup 40."));
		Assert.True(Online.Wait(() => !Engine.Shows("Loading...")));
		// The messages come in one call, so scrolling to the last of them, Cup 1, asks for no more.
		for (int drag = 0; drag < 9; drag++) {
			Input.SimulateDrag(new Vector2(512, 200), new Vector2(512, 700), 5);
			Run(7);
			Assert.False(Engine.Shows("Loading..."));
		}
		Assert.True(Engine.Shows("Anna invites you to the competition Cup 1."));
	}

	[Fact]
	public void PlayersTalkInAPublicDiscussion()
	{
		StartAs("Bert");
		Click("CompetitionsButton");
		Click("BreedingGUISkin/PublicDiscussions2");
		ClickRow("New discussion");
		Click("I ACCEPT");
		Type("Best fences?");
		Click("Create Public Discussion");
		Assert.True(Online.Shown("Best fences?"));
		Type("Oxers, of course.");
		Click("Send");
		Assert.True(Online.Shown("Bert: Oxers, of course."));

		StartAs("Anna");
		Click("CompetitionsButton");
		Click("BreedingGUISkin/PublicDiscussions2");
		ClickRow("Best fences?");
		Click("I ACCEPT");
		Assert.True(Online.Shown("Bert: Oxers, of course."));
	}
}
