/*
 * Starts each app on a first run and checks what it seeds into storage through SpritePackages. For
 * Show Jumping that is the built-in course designs with their previews, riders, paddock horses and
 * tack; for Breeding, the horses of each breed. xUnit makes a new instance for each test and calls
 * Dispose after it, so every test ends with StopApp.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class FirstRunTests : IDisposable
{
	static void FirstRun(string app, string shows)
	{
		Engine.StartApp(app);
		// Storage is checked only after the control named by shows has appeared.
		Assert.True(Engine.RunUntilShown(shows, 400));
	}

	public void Dispose()
	{
		Engine.StopApp();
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
		// The names are sorted first, so the check does not depend on the order in which they are
		// stored.
		Assert.Equal(new[] { "ShowJumpingRider 1", "ShowJumpingRider 2" }, riders.OrderBy(n => n));
		Assert.Contains(Settings.ShowJumpingSettings.SelectedRiderName, riders);
		foreach (string scene in BuiltInSpritePackages.ShowJumpingPaddockSceneNames)
		{
			var builtIn = BuiltInSpritePackages.BuiltInAnimalsTypesForScene(scene).Select(p => p.animalBreed);
			// Assert.Equal compares two sequences in order, so the paddock must hold the built-in
			// breeds in the built-in order.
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
		// Eight breeds of five horses make 40, so 6 of the 46 names fall outside these eight
		// breeds.
		Assert.Equal(46, SpritePackages.AnimalNames.Count);
	}
}
