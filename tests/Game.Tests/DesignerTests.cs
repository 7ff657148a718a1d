using System.IO;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class DesignerTests
{
	[Fact]
	public void DesignerSavesANewDesignToTheLocalCourseList()
	{
		ArtAndDesignTests.DesignAndOpenSaveDialog(50);
		// RunUntilShown gives the index of the "Name:" label, and the name's text field is the
		// control drawn right after it, hence the +1.
		Engine.Type(Engine.RunUntilShown("Label", "Name:", 20) + 1, "My Test Course");
		Engine.ClickButton("Save");

		Assert.Contains("My Test Course", SpritePackages.CourseDesignNames);
		// The course list changed only a copy of the shared label style, which keeps its size.
		Assert.Equal(Mathf.RoundToInt(UIUtils.FontSize * UIUtils.GUIScale), UIUtils.LabelStyle.fontSize);
	}

	[Fact]
	public void ObstaclesStayWhenTheArenaIsDoneAgainAfterTheTypeChanged()
	{
		ArtAndDesignTests.DesignAndOpenSaveDialog(50, null, "Free Jumping");
		Engine.ClickButton("Cancel");
		Engine.Tap(700, 600);
		Engine.ClickButton("Arena");
		Engine.ClickButton("Done");

		Assert.Equal(1, UnityEngine.Object.FindObjectOfType<CourseDesignerScript>().CourseDesign.NumObstacles);
	}

	[Fact]
	public void CameraButtonTogglesBetweenPanAndTilt()
	{
		ArtAndDesignTests.DesignAndOpenSaveDialog(50);
		Engine.ClickButton("Cancel");
		// The designer is in Pan, the mode the label shows in capitals.
		Engine.ClickButton("Tilt/PAN");
		Assert.Equal(CameraModes.Tilt, CourseDesignerScript.cameraMode);
		Engine.ClickButton("TILT/Pan");

		Assert.Equal(CameraModes.Pan, CourseDesignerScript.cameraMode);
	}

	[Fact]
	public void BackAfterLoadingAnAutoSaveOffersToSaveIt()
	{
		Engine.StartApp("show-jumping");
		Engine.Run(1);
		Engine.ClickButton("Course Design", 400);
		Engine.ClickRow("Course 1");
		// An auto-save left by an earlier visit that ended without Back.
		File.Copy(Paths.PathToCourseDesignXML("Course 1"), Paths.PathToCourseDesignAutoSaveXML("Course 1"));
		Engine.ClickButton("Edit Selected");
		Engine.ClickButton("Load", 100);
		Assert.True(Engine.RunUntilShown("Button", "Save", 100) >= 0);
		// Back is found by its texture name, since the button shows an image rather than text.
		Assert.True(GUIRecorder.ClickNext("BreedingGUISkin/Back"));
		Engine.Run(5);

		Assert.True(Engine.RunUntilShown("Discard", 20));
		Engine.ClickButton("Discard");
	}

	[Fact]
	public void CoursePlansKeepAPickedImageAndADesignOverItSaves()
	{
		Engine.StartApp("show-jumping");
		Engine.Run(1);
		Engine.ClickButton("Course Design", 400);
		Engine.ClickRow("<New Design>");
		Engine.ClickButton("Create");
		Assert.True(Engine.RunUntilShown("Label", "Plan 1", 20) >= 0);
		// Nothing picked: the list stays as it was.
		DeviceGallery.PickedImagePath = null;
		Engine.ClickRow("<Load course design image from photos>");
		Engine.ClickButton("Design");
		Assert.Empty(SpritePackages.CourseDesignCustomImageNames);

		DeviceGallery.PickedImagePath = Path.Combine(Application.persistentDataPath, "Paddock Plan.png");
		// An 8 by 8 image, so the plane's texture width of 8 checked below can only come from the
		// picked file.
		File.WriteAllBytes(DeviceGallery.PickedImagePath, new Texture2D(8, 8).EncodeToPNG());
		Engine.ClickButton("Design");
		// Cleared so that the later Design click does not pick the file again.
		DeviceGallery.PickedImagePath = null;
		Assert.True(Engine.RunUntilShown("Label", "Paddock Plan", 20) >= 0);
		Engine.ClickButton("Design");
		Engine.ClickButton("Done", 100);
		Engine.ClickButton("Done");
		Assert.Equal(8, GameObject.Find("CourseDesignImagePlane").GetComponent<Renderer>().material.mainTexture.width);
		ArtAndDesignTests.DrawCourseAndOpenSaveDialog(50, null);
		Engine.ClickButton("Save");

		Assert.Contains("My Paddock Plan", SpritePackages.CourseDesignNames);
	}
}
