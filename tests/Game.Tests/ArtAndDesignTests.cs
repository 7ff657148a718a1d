/*
 * Drives the Show Jumping app through its course designer and Art screens, and checks the results
 * in stored data (SpritePackages), written files, scene objects and the controls that GUIRecorder
 * recorded. The app is worked by clicking buttons and rows by their text, tapping screen points
 * and running frames. The two static helpers build a three-waypoint course and stop at the save
 * dialog, and DesignerTests uses them too. The Engine collection keeps these tests from running in
 * parallel with the other classes in that collection, since all of them work through the static
 * Engine.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ArtAndDesignTests
{
	// A new design of three waypoints `spacing` pixels apart, the middle one an obstacle of the given type,
	// left with the save dialog open; a competition type, where given, is chosen in the arena first.
	internal static void DesignAndOpenSaveDialog(int spacing, string obstacleType = null, string courseType = null)
	{
		Engine.StartApp("show-jumping");
		Engine.Run(1);
		Engine.ClickButton("Course Design", 400);
		Engine.ClickRow("<New Design>");
		Engine.ClickButton("Create");
		Engine.RunUntilShown("Course Plans", 20);
		// The first Create opens Course Plans, and this second <New Design> row there starts a
		// design without a picked image. CoursePlansKeepAPickedImageAndADesignOverItSaves loads an
		// image at this point instead.
		Engine.ClickRow("<New Design>");
		Engine.ClickButton("Create");
		// The competition type is changed only when a type is given, and the new type is picked by
		// its label; otherwise the button still reads Show Jumping.
		if (courseType != null)
		{
			Engine.ClickButton("Competition Type: Show Jumping", 100);
			Engine.ClickButton(courseType);
		}
		Engine.ClickButton("Done", 100);
		DrawCourseAndOpenSaveDialog(spacing, obstacleType);
	}

	// The designer's part of the above, from its main screen.
	internal static void DrawCourseAndOpenSaveDialog(int spacing, string obstacleType)
	{
		Engine.ClickButton("Add Waypoints");
		for (int i = 0; i < 3; i++)
			Engine.Tap(300 + i * spacing, 300);
		Engine.ClickButton("Done");
		// Tapping x 300 + spacing hits the middle waypoint, the one that Make Obstacle then
		// applies to.
		Engine.Tap(300 + spacing, 300);
		Engine.ClickButton("Make Obstacle");
		if (obstacleType != null)
			Engine.ClickButton(obstacleType);
		Engine.ClickButton("Done");
		// This Save only opens the save dialog; each caller clicks Save again to store the design.
		Engine.ClickButton("Save");
	}

	[Fact]
	public void SavingAnInvalidDesignListsItsErrorsAndFixMovesTheWaypoint()
	{
		// A spacing of 20 puts waypoint 1 too close to the wall, so Save in the dialog lists the
		// error instead of saving.
		DesignAndOpenSaveDialog(20, "Wall");
		Engine.ClickButton("Save");

		string waypointError = "Please move waypoint 1 at least 7 meters before obstacle 1";
		Assert.True(Engine.RunUntilShown("Label", waypointError, 20) >= 0);
		// After Fix!, the first Save reopens the dialog and the second saves from inside it, as in
		// the helper.
		Engine.ClickButton("Fix!");
		Engine.ClickButton("Save");
		Engine.ClickButton("Save");

		// Fix! still shows because another error remains: the waypoint message must be gone, and a
		// finish line message must be among the recorded controls.
		Assert.True(Engine.RunUntilShown("Button", "Fix!", 20) >= 0);
		Assert.Equal(-1, Engine.Find("Label", waypointError));
		Assert.Contains(GUIRecorder.Controls, c => c.Text != null && c.Text.StartsWith("Please move the finish line."));
	}

	[Fact]
	public void ExportPlanSavesTheCoursePlanAsAPicture()
	{
		DesignAndOpenSaveDialog(50);
		// RunUntilShown gives the index of the Name: label among the recorded controls, and the
		// name field is the control right after it.
		Engine.Type(Engine.RunUntilShown("Label", "Name:", 20) + 1, "Plan Test");
		Engine.ClickButton("Export Plan");

		// The exported picture takes the typed name.
		Assert.True(File.Exists(Path.Combine(Paths.PathToAppPictures, "Plan Test.png")));
	}

	[Fact]
	public void TestRideStartsTheRoundInCourseDesignTestMode()
	{
		DesignAndOpenSaveDialog(50);
		Engine.ClickButton("Test | Publish");
		Assert.True(Engine.RunUntilShown("GUI/Menu", 300));
		Assert.True(GUIRecorder.ClickNext("Menu"));

		Assert.True(Engine.RunUntilShown("Button", "Test Again", 50) >= 0);
		Assert.True(GameObject.Find("Game").GetComponent<ShowJumpingGameController>().courseDesignTestMode);
		// Publish waits for a clean round (MotionTests rides one).
		Assert.Equal(-1, Engine.Find("Button", "Publish Course Design"));
	}

	[Fact]
	public void PresentDesignDrawsThePreviewLineOfTheRoute()
	{
		DesignAndOpenSaveDialog(50);
		Engine.ClickButton("Present Design");
		Engine.ClickButton("Start", 400);
		Engine.Run(50);

		Assert.True(GameObject.Find("PreviewMesh").GetComponent<MeshFilter>().sharedMesh.vertices.Length > 0);
	}

	[Fact]
	public void DeletingALocalDesignRemovesItFromTheList()
	{
		Engine.StartApp("show-jumping");
		Engine.Run(1);
		Engine.ClickButton("Course Design", 400);
		Engine.ClickRow("Course 1");
		Engine.ClickButton("Delete");
		Engine.ClickButton("Delete");

		// Both the stored design list and the screen must have dropped Course 1.
		Assert.DoesNotContain("Course 1", SpritePackages.CourseDesignNames);
		Assert.Equal(-1, Engine.Find("Label", "Course 1"));
	}

	// Starts Show Jumping and opens Art → Horses.
	internal static void OpenArtHorses()
	{
		Engine.StartApp("show-jumping");
		Assert.True(Engine.RunUntilShown("GUI/ArtButton", 400));
		Assert.True(GUIRecorder.ClickNext("ArtButton"));
		Assert.True(Engine.RunUntilShown("GUI/HorsesButton", 50));
		Assert.True(GUIRecorder.ClickNext("HorsesButton"));
	}

	[Fact]
	public void ArtManageRenamesAHorse()
	{
		OpenArtHorses();
		Engine.ClickRow("Appaloosa 1");
		Engine.ClickButton("Manage");
		// Here the name field is the control just before the Rename button.
		Engine.Type(Engine.RunUntilShown("Button", "Rename", 50) - 1, "Star");
		Engine.ClickButton("Rename");

		Assert.True(Engine.RunUntilShown("Label", "Name changed", 10) >= 0);
		// The rename must reach the stored horse list: the new name is in it and the old name is
		// gone.
		var horses = SpritePackages.GetAnimalNamesOfType(AnimalTypes.Horse);
		Assert.Contains("Star", horses);
		Assert.DoesNotContain("Appaloosa 1", horses);
	}
}
