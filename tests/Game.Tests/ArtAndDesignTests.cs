using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ArtAndDesignTests
{
	static int Find(string kind, string text)
	{
		return GUIRecorder.Controls.ToList().FindIndex(c => c.Kind == kind && c.Text != null && c.Text.Trim() == text);
	}

	static int RunUntilShown(string kind, string text, int maxFrames)
	{
		Engine.RunUntil(() => Find(kind, text) >= 0, maxFrames);
		return Find(kind, text);
	}

	static void Run(int frames)
	{
		for (int i = 0; i < frames; i++)
			PlayerLoop.RunFrame();
	}

	static void Click(string text, int maxFrames = 50)
	{
		Assert.True(GUIRecorder.ClickNext(RunUntilShown("Button", text, maxFrames)));
		Run(5);
	}

	// Clicks the list row whose title label has the text (the row's button is drawn just before it).
	static void ClickRow(string label)
	{
		Assert.True(GUIRecorder.ClickNext(RunUntilShown("Label", label, 50) - 1));
		Run(5);
	}

	static void Tap(float x, float y)
	{
		Input.SimulateTouch(new Vector2(x, y));
		Run(5);
	}

	// A new design of three waypoints `spacing` pixels apart, the middle one an obstacle of the given type,
	// left with the save dialog open.
	static void DesignAndOpenSaveDialog(int spacing, string obstacleType = null)
	{
		Engine.StartApp("show-jumping");
		Run(1);
		Click("Course Design", 400);
		ClickRow("<New Design>");
		Click("Create");
		Click("Done", 100);
		Click("Add Waypoints");
		for (int i = 0; i < 3; i++)
			Tap(300 + i * spacing, 300);
		Click("Done");
		Tap(300 + spacing, 300);
		Click("Make Obstacle");
		if (obstacleType != null)
			Click(obstacleType);
		Click("Done");
		Click("Save");
	}

	[Fact]
	public void SavingAnInvalidDesignListsItsErrorsAndFixMovesTheWaypoint()
	{
		DesignAndOpenSaveDialog(20, "Wall");
		Click("Save");

		string waypointError = "Please move waypoint 1 at least 7 meters before obstacle 1";
		Assert.True(RunUntilShown("Label", waypointError, 20) >= 0);
		Click("Fix!");
		Click("Save");
		Click("Save");

		Assert.True(RunUntilShown("Button", "Fix!", 20) >= 0);
		Assert.Equal(-1, Find("Label", waypointError));
		Assert.Contains(GUIRecorder.Controls, c => c.Text != null && c.Text.StartsWith("Please move the finish line."));
	}

	[Fact]
	public void ExportPlanSavesTheCoursePlanAsAPicture()
	{
		DesignAndOpenSaveDialog(50);
		Assert.True(GUIRecorder.TypeNext(RunUntilShown("Label", "Name:", 20) + 1, "Plan Test"));
		Run(5);
		Click("Export Plan");

		Assert.True(File.Exists(Path.Combine(Paths.PathToAppPictures, "Plan Test.png")));
	}

	[Fact]
	public void TestRideStartsTheRoundInCourseDesignTestMode()
	{
		DesignAndOpenSaveDialog(50);
		Click("Test | Publish");
		Assert.True(Engine.RunUntilShown("GUI/Menu", 300));
		Assert.True(GUIRecorder.ClickNext("Menu"));

		Assert.True(RunUntilShown("Button", "Test Again", 50) >= 0);
		Assert.True(GameObject.Find("Game").GetComponent<ShowJumpingGameController>().courseDesignTestMode);
		// Publish waits for a clean round, which needs the horse to move (animation root motion).
		Assert.Equal(-1, Find("Button", "Publish Course Design"));
	}

	[Fact]
	public void PresentDesignDrawsThePreviewLineOfTheRoute()
	{
		DesignAndOpenSaveDialog(50);
		Click("Present Design");
		Click("Start", 400);
		Run(50);

		Assert.True(GameObject.Find("PreviewMesh").GetComponent<MeshFilter>().sharedMesh.vertices.Length > 0);
	}

	[Fact]
	public void DeletingALocalDesignRemovesItFromTheList()
	{
		Engine.StartApp("show-jumping");
		Run(1);
		Click("Course Design", 400);
		ClickRow("Course 1");
		Click("Delete");
		Click("Delete");

		Assert.DoesNotContain("Course 1", SpritePackages.CourseDesignNames);
		Assert.Equal(-1, Find("Label", "Course 1"));
	}

	[Fact]
	public void ArtManageRenamesAHorse()
	{
		Engine.StartApp("show-jumping");
		Assert.True(Engine.RunUntilShown("GUI/ArtButton", 400));
		Assert.True(GUIRecorder.ClickNext("ArtButton"));
		Assert.True(Engine.RunUntilShown("GUI/HorsesButton", 50));
		Assert.True(GUIRecorder.ClickNext("HorsesButton"));
		ClickRow("Appaloosa 1");
		Click("Manage");
		Assert.True(GUIRecorder.TypeNext(RunUntilShown("Button", "Rename", 50) - 1, "Star"));
		Run(5);
		Click("Rename");

		Assert.True(RunUntilShown("Label", "Name changed", 10) >= 0);
		var horses = SpritePackages.GetAnimalNamesOfType(AnimalTypes.Horse);
		Assert.Contains("Star", horses);
		Assert.DoesNotContain("Appaloosa 1", horses);
	}
}
