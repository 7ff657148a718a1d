using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// What the farm scenes held in the editor: the time machine's clock, the sky and lights of the time of day, and
/// the places list, which a finger drags past its first page.
/// </summary>
[Collection("Engine")]
public class SceneContentTests : IDisposable
{
	public void Dispose()
	{
		SkyboxManagerScript.controlsEnabled = false;
		Engine.StopApp();
	}

	static Light Sun
	{
		get { return GameObject.Find("Lights/Directional light").GetComponent<Light>(); }
	}

	[Fact]
	public void HoldingTheTimeMachineClockMakesAPregnantMareFoal()
	{
		BreedingTests.StartFarmIn("MaresAndStallionsBarnPaddock");
		Assert.True(Engine.RunUntilShown("Barn", 400));
		Animal[] horses = HerdFactory.herd.Select(h => h.GetComponent<AnimalBehavior>().animal).ToArray();
		Animal mare = horses.First(a => a.GetPedigree().gender == Gender.Female);
		Animal stallion = horses.First(a => a.GetPedigree().gender == Gender.Male);
		AnimalFactory.MakeMarePregnant(stallion, mare);
		Assert.True(GUIRecorder.ClickNext("Barn"));
		Assert.True(Engine.RunUntilShown("GUI/ArrowRight", 200));
		// The horse of the stall in view stands just below the middle of the screen.
		Input.SimulateTouch(new Vector2(Screen.width / 2, Screen.height * 0.46f));
		Engine.ClickButton("Time machine", 20);

		// The clock stands in front of the camera, right of and above the middle; each touch held on it starts a pass
		// of a month.
		Vector2 clock = new Vector2(Screen.width * 0.64f, Screen.height * 0.62f);
		string birth = string.Format(TextManager.GetText("{0} is giving birth"), mare.Name);
		bool birthShown = false;
		for (int i = 0; i < 30 && !birthShown; i++)
		{
			Input.SimulateDrag(clock, clock, 50);
			for (int frame = 0; frame < 60; frame++)
			{
				PlayerLoop.RunFrame();
				birthShown |= Engine.Shows(birth);
			}
		}

		Assert.True(birthShown);
		// The foal's coat is made two seconds after its pixels, on the clock; then the foal stands in the barn beside its
		// mother, and its pedigree names both parents.
		Func<Pedigree> foal = () => HerdFactory.herd.Where(h => h != null).Select(h => h.GetComponent<AnimalBehavior>().animal.GetPedigree())
			.SingleOrDefault(p => p != null && p.motherPedigree != null && p.motherPedigree.name == mare.Name);
		Assert.True(Engine.RunUntilInRealTime(() => foal() != null, 5000));
		Assert.Equal(stallion.Name, foal().fatherPedigree.name);
		Assert.Null(SpritePackages.LoadAnimalPedigree(mare.Name).pregnancy);
	}

	[Fact]
	public void TheTimeOfDayChosenIsAppliedWhenTheSceneStarts()
	{
		BreedingTests.StartFarmIn("BreedingPaddock");
		Assert.True(Engine.RunUntilShown("GUI/Lights", 400));
		Assert.True(GUIRecorder.ClickNext("GUI/Lights"));
		Engine.Type(Engine.RunUntilShown("Slider", "13", 20), "18");
		Assert.Equal(18, Settings.SkyboxManagerSettings.hourOfDay);

		SceneManager.LoadScene("BreedingPaddock");
		Engine.Run(5);

		// At 6 PM the light is 1 - (5 / 12)² of the day's, and the sky's red tint that squared.
		Assert.Equal(0.826f, Sun.intensity, 3);
		Assert.Equal(0.5f * 0.826f * 0.826f, RenderSettings.skybox.GetColor("_Tint").r, 3);
	}

	[Fact]
	public void APlacePastTheTenthIsReachedByDraggingThePlacesList()
	{
		BreedingTests.StartFarmIn("BreedingPaddock");
		Assert.True(Engine.RunUntilShown("Places", 400));
		Assert.True(GUIRecorder.ClickNext("Places"));
		Assert.True(Engine.RunUntilShown("Label", "Forest Paddock", 20) >= 0);
		Assert.False(Engine.Shows("Hydrotherapy Paddock"));
		// Touch points count from the bottom: a finger moving up scrolls the list down, here twice.
		for (int i = 0; i < 2; i++)
		{
			Input.SimulateDrag(new Vector2(Screen.width / 2, Screen.height * 0.3f), new Vector2(Screen.width / 2, Screen.height * 0.9f), 5);
			Engine.Run(10);
		}
		Engine.ClickRow("Hydrotherapy Paddock", 20);

		Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "HydrotherapyPaddock", 100));
	}
}
