using UnityEngine;
using Xunit;

[Collection("Engine")]
public class DesignerTests
{
	[Fact]
	public void DesignerSavesANewDesignToTheLocalCourseList()
	{
		ArtAndDesignTests.DesignAndOpenSaveDialog(50);
		Engine.Type(Engine.RunUntilShown("Label", "Name:", 20) + 1, "My Test Course");
		Engine.ClickButton("Save");

		Assert.Contains("My Test Course", SpritePackages.CourseDesignNames);
	}
}
