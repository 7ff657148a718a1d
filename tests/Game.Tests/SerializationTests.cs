/*
 * Round-trips a course design and a pedigree through SpritePackages save and load, each in the
 * scene it needs. It also checks that a missing or corrupt pedigree file loads as null. Saves go
 * to local files under names the tests choose, so afterwards the lists of saved names include
 * them.
 */
using System.IO;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SerializationTests
{
	[Fact]
	public void CourseDesignSavedReadsBackAsTheBuiltInOne()
	{
		Engine.StartScene("Jumping");
		TextAsset builtIn = Resources.Load("Games/Jumping/CourseDesign/CourseDesigns/Course 1/CourseDesign") as TextAsset;
		CourseDesign design = SpritePackages.LoadCourseDesign(builtIn);

		// The course is saved under a new name and read back by that name rather than from the
		// resource, so the checks compare what was written.
		Assert.True(SpritePackages.SaveCourseDesign(design, "My course"));
		CourseDesign loaded = SpritePackages.LoadCourseDesign("My course");

		Assert.Equal(CourseDesignTypes.ShowJumping, loaded.type);
		Assert.Equal(3, loaded.NumObstacles);
		Assert.Equal(design.waypoints.Length, loaded.waypoints.Length);
		Assert.Equal(design.FinishWaypoint.x, loaded.FinishWaypoint.x);
		Assert.Contains("My course", SpritePackages.CourseDesignNames);
	}

	[Fact]
	public void PedigreeSavedReadsBack()
	{
		Engine.StartScene("Paddock");
		Pedigree pedigree = new Pedigree();
		pedigree.animalType = AnimalTypes.Horse;
		pedigree.animalBreed = AnimalBreeds.Friesian;
		pedigree.gender = Gender.Female;
		pedigree.age = 4.5f;

		Assert.True(SpritePackages.SaveAnimalPedigree(pedigree, "Bella"));
		Pedigree loaded = SpritePackages.LoadAnimalPedigree("Bella");

		Assert.Equal(AnimalBreeds.Friesian, loaded.animalBreed);
		Assert.Equal(Gender.Female, loaded.gender);
		Assert.Equal(4.5f, loaded.age);
		// The exact array means Bella must be the only horse name saved at this point.
		Assert.Equal(new[] { "Bella" }, SpritePackages.GetAnimalNamesOfType(AnimalTypes.Horse).ToArray());
	}

	[Fact]
	public void MissingOrDamagedFilesLoadAsNothing()
	{
		Engine.StartScene("Paddock");
		Assert.Null(SpritePackages.LoadAnimalPedigree("Nobody"));

		Assert.True(SpritePackages.SaveAnimalPedigree(new Pedigree(), "Broken"));
		// The saved file is overwritten with cut-off XML, so the load must fail to parse and
		// return null.
		File.WriteAllText(Paths.InfoPathToCustomAnimal("Broken"), "<Pedigree><age>old");
		Assert.Null(SpritePackages.LoadAnimalPedigree("Broken"));
	}
}
