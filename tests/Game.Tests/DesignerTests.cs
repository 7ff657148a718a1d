using System;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class DesignerTests
{
	// The index of the first control of the kind whose text is the given one, or -1.
	static int Find(string kind, string text)
	{
		return GUIRecorder.Controls.ToList().FindIndex(c => c.Kind == kind && c.Text != null && c.Text.Trim() == text);
	}

	// Runs frames until the control shows, at most maxFrames, and gives its index.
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

	static void Tap(float x, float y)
	{
		Input.SimulateTouch(new Vector2(x, y));
		Run(5);
	}

	[Fact]
	public void DesignerSavesANewDesignToTheLocalCourseList()
	{
		Engine.StartApp("show-jumping");
		Run(1);

		Click("Course Design", 400);
		Assert.True(GUIRecorder.ClickNext(RunUntilShown("Label", "<New Design>", 50) - 1));
		Run(5);
		Click("Create");
		Click("Done", 100);
		Click("Add Waypoints");
		Tap(300, 300);
		Tap(350, 300);
		Tap(400, 300);
		Click("Done");
		Tap(350, 300);
		Click("Make Obstacle");
		Click("Done");
		Click("Save");
		Assert.True(GUIRecorder.TypeNext(RunUntilShown("Label", "Name:", 20) + 1, "My Test Course"));
		Run(5);
		Click("Save");

		Assert.Contains("My Test Course", SpritePackages.CourseDesignNames);
	}
}
