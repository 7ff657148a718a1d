using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class PaintingTests : IDisposable
{
	public PaintingTests()
	{
		// A horse picked in an earlier test would be sought again on the new farm.
		NavigationController.GameParams.SelectedAnimalName = null;
	}

	public void Dispose()
	{
		Engine.StopApp();
	}

	// What a tap at the middle of the screen hits: the model's mesh, once the customize screen has put it in view.
	static RaycastHit HitAtMiddle()
	{
		RaycastHit hit = new RaycastHit();
		Assert.True(Engine.RunUntil(() => Physics.Raycast(Camera.main.ScreenPointToRay(new Vector2(Screen.width / 2, Screen.height / 2)), out hit)
			&& hit.collider is MeshCollider, 100));
		return hit;
	}

	// The coat pixel under the middle of the screen.
	static Color CoatUnderMiddle()
	{
		RaycastHit hit = HitAtMiddle();
		var coat = (Texture2D)AnimalFactory.GetMainTexturedMaterial(GameObjectUtils.gameObjectFromHit(hit), AnimalTypes.Horse).mainTexture;
		return coat.GetPixel((int)(hit.textureCoord.x * coat.width), (int)(hit.textureCoord.y * coat.height));
	}

	static void OpenPaint()
	{
		Engine.ClickRow("Appaloosa 1");
		Engine.ClickButton("Paint");
	}

	[Fact]
	public void ATapPaintsTheHorsesCoatWhichSaveKeepsAndUndoTakesBack()
	{
		ArtAndDesignTests.OpenArtHorses();
		OpenPaint();
		Color blank = CoatUnderMiddle();
		Engine.Tap(Screen.width / 2, Screen.height / 2);
		Color painted = CoatUnderMiddle();
		Assert.NotEqual(blank, painted);
		Engine.ClickButton("Save");
		Assert.True(File.Exists(Paths.PathToCustomAnimalTexture("Appaloosa 1", false)));

		Assert.True(GUIRecorder.ClickNext("Back"));
		Engine.Run(5);
		OpenPaint();
		Assert.Equal(painted, CoatUnderMiddle());
		Engine.Tap(Screen.width / 2, Screen.height / 2);
		Assert.NotEqual(painted, CoatUnderMiddle());
		Engine.ClickButton("Undo");
		Assert.Equal(painted, CoatUnderMiddle());
	}

	[Fact]
	public void APushOnTheHorseInSculptMovesItsVerticesWhichSaveKeeps()
	{
		FarmTests.PickHorseInBarn();
		Assert.True(GUIRecorder.ClickNext("Customize"));
		Assert.True(Engine.RunUntilShown("GUI/BreedingGUISkin/Sculpt", 100));
		Assert.True(GUIRecorder.ClickNext("Sculpt"));
		Mesh mesh = ((MeshCollider)HitAtMiddle().collider).sharedMesh;
		Engine.Tap(Screen.width / 2, Screen.height / 2);
		Engine.ClickButton("Save");

		Vector3[] pushed = SpritePackages.LoadAnimalCustomizedMeshData(NavigationController.GameParams.SelectedAnimalName, mesh.name);
		Assert.Contains(pushed, v => v.magnitude > 1e-4f);
	}
}
