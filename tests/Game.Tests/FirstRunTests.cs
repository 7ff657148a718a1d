using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class FirstRunTests : IDisposable
{
	// A first run: the game's once-a-process statics (the startup flag, the cached settings) are cleared, the app
	// starts in a new data folder, and frames run until the main menu's buttons show.
	static void FirstRun(string app, string shows)
	{
		typeof(ShowJumpingMainMenuScript).GetField("runOnceAtGameStartup", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
		foreach (FieldInfo field in typeof(Settings).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
			field.SetValue(null, null);
		Play.Start(app, Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
		MenuNavigationPath.NavigationPath = App.IsBreeding ? MenuNavigationPath.CreateBreedingNavigationPath()
			: (MenuNavigationPath)typeof(MenuNavigationPath).GetMethod("CreateShowJumpingNavigationPath", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
		for (int i = 0; i < 400 && !GUIRecorder.Controls.Any(c => c.Text == shows); i++)
			PlayerLoop.RunFrame();
		Assert.Contains(GUIRecorder.Controls, c => c.Text == shows);
	}

	public void Dispose()
	{
		App.breeding = false;
		MenuNavigationPath.NavigationPath = (MenuNavigationPath)typeof(MenuNavigationPath).GetMethod("CreateShowJumpingNavigationPath", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
	}

	[Fact]
	public void ShowJumpingSeedsItsCourseDesignsHorsesRidersAndTack()
	{
		FirstRun("show-jumping", "Show Jumping");

		foreach (string design in BuiltInSpritePackages.CourseDesignsList)
		{
			Assert.Equal(design, SpritePackages.LoadCourseDesign(design).name);
			Assert.NotNull(SpritePackages.LoadCourseDesignPreview(design, true));
		}
		var riders = SpritePackages.GetAnimalNamesOfType(AnimalTypes.Human, AnimalBreeds.ShowJumpingRider);
		Assert.Equal(new[] { "ShowJumpingRider 1", "ShowJumpingRider 2" }, riders.OrderBy(n => n));
		Assert.Contains(Settings.ShowJumpingSettings.SelectedRiderName, riders);
		foreach (string scene in BuiltInSpritePackages.ShowJumpingPaddockSceneNames)
		{
			var builtIn = BuiltInSpritePackages.BuiltInAnimalsTypesForScene(scene).Select(p => p.animalBreed);
			Assert.Equal(builtIn, SpritePackages.AnimalNamesOnScene(scene).Select(n => SpritePackages.LoadAnimalPedigree(n).animalBreed));
		}
		foreach (AmmunitionInfo tack in BuiltInSpritePackages.BuiltInAmmunitionList)
			Assert.Single(SpritePackages.GetAmmunitionNamesOfType(tack.AmmunitionType, tack.AmmunitionItemType));
	}

	[Fact]
	public void BreedingCreatesFiveHorsesOfEachBreedOnItsFarm()
	{
		FirstRun("breeding", "Menu");

		AnimalBreeds[] breeds = { AnimalBreeds.Appaloosa, AnimalBreeds.Arabian, AnimalBreeds.Hanoverian, AnimalBreeds.Mustang,
			AnimalBreeds.ShetlandPony, AnimalBreeds.Shire, AnimalBreeds.Thoroughbred, AnimalBreeds.Zebra };
		foreach (AnimalBreeds breed in breeds)
		{
			var horses = SpritePackages.GetAnimalPedigrees(SpritePackages.GetAnimalNamesOfType(AnimalTypes.Horse, breed));
			Assert.Equal(5, horses.Count);
			Assert.Contains(horses, p => p.gender == Gender.Female);
		}
		Assert.Equal(46, SpritePackages.AnimalNames.Count);
	}
}
