using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("Engine")]
public class BreedingTests : IDisposable
{
	public void Dispose()
	{
		Engine.StopApp();
	}

	// Starts the farm where the player left it last time, in the given scene.
	internal static void StartFarmIn(string sceneName)
	{
		NavigationController.GameParams.SelectedAnimalName = null;
		Engine.StartApp("breeding");
		Settings.BreedingGameSettings.SelectedSceneName = sceneName;
		PlayerLoop.RunFrame();
		Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == sceneName, 20));
	}

	// Taps the horse of the stall in view where it stands (a greeting may have taken it a few steps) and returns the
	// name of the picked horse, once its commands show.
	static string TapHorse()
	{
		Vector3 camera = Camera.main.transform.position;
		Vector3 stall = Enumerable.Range(1, 9).Select(n => GameObject.Find("Barn/Stall" + n + "Center")).Where(g => g != null)
			.Select(g => g.transform.position).OrderBy(p => Mathf.Abs(p.x - camera.x)).First();
		Transform horse = UnityEngine.Object.FindObjectsOfType(typeof(AnimalBehavior)).Select(a => ((AnimalBehavior)a).transform)
			.OrderBy(t => Vector3.Distance(t.position, stall)).First();
		Input.SimulateTouch(Engine.ScreenPoint(horse.position + Vector3.up));
		Assert.True(Engine.RunUntilShown("Customize", 20));
		return GUIRecorder.Controls.First(c => c.Text != null && c.Text.EndsWith("\npedigree")).Text.Split('\n')[0];
	}

	[Fact]
	public void AMareAndAStallionChosenForBreedingMateAndTheMareIsPregnant()
	{
		StartFarmIn("MaresAndStallionsBarnPaddock");
		// The first growth pass, 10 s after the load, makes the grown horses breeding mature.
		Assert.True(Engine.RunUntil(() => SpritePackages.LoadAnimalPedigree("Unicorn")?.growth >= 1, 2000));
		Assert.True(Engine.RunUntilShown("Barn", 400));
		Assert.True(GUIRecorder.ClickNext("Barn"));
		Assert.True(Engine.RunUntilShown("GUI/ArrowRight", 200));
		string mare = null, stallion = null;
		for (int stall = 1; stall <= 6 && (mare == null || stallion == null); stall++)
		{
			string horse = TapHorse();
			Gender gender = SpritePackages.LoadAnimalPedigree(horse).gender;
			// A horse that a greeting took out of its stall is not offered for breeding.
			if ((gender == Gender.Female ? mare == null : stallion == null) && Engine.Shows("Choose for Breeding"))
			{
				Assert.True(GUIRecorder.ClickNext("Choose for Breeding"));
				if (gender == Gender.Female)
					mare = horse;
				else
					stallion = horse;
				if (mare == null || stallion == null)
				{
					Assert.True(Engine.RunUntilShown("Barn", 100));
					Assert.True(GUIRecorder.ClickNext("Barn"));
				}
			}
			else
				Assert.True(GUIRecorder.ClickNext("X"));
			if (mare == null || stallion == null)
			{
				Assert.True(Engine.RunUntilShown("GUI/ArrowRight", 200));
				Assert.True(GUIRecorder.ClickNext("GUI/ArrowRight"));
				Engine.Run(2);
				// The camera moves to the next stall for 1.2 s on the clock.
				Assert.True(Engine.RunUntilInRealTime(() => Engine.Shows("GUI/ArrowRight"), 10000));
			}
		}
		Assert.True(Engine.RunUntil(() => GameObject.Find("Game").GetComponent<BreedingGameStallionAndMarePlayTogether>() != null, 20));
		Assert.True(Engine.RunUntilShown("Time machine", 400));
		Assert.True(GUIRecorder.ClickNext("Time machine"));
		// The pair mate once their current goals end, which the horses time on the clock.
		Assert.True(Engine.RunUntilInRealTime(() => SpritePackages.LoadAnimalPedigree(mare).pregnancy != null, 60000));
		Assert.Equal(stallion, SpritePackages.LoadAnimalBreedingFatherPedigree(mare).name);
	}
}
