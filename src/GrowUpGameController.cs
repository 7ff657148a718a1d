/*
 * Runs a growth sandbox for one foal, "Hanoverian 1". A slider across the top of the screen sets a
 * growth value between 0.55 and 1.0, and during play any change is applied to the selected
 * animal's game object. The game moves from BeforePlay straight to StartGame, which reads the
 * foal's pedigree growth as the starting slider value and lowers its activity coefficient. The
 * food field is enabled, the play clock is shown and no score is drawn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GrowUpGameController : GameController
{
	private float growth = 1;
	/// <summary>
	/// Growth last applied to the animal; PlayGameUpdate compares the slider value against it to
	/// detect changes.
	/// </summary>
	private float lastGrowth = 1;
	
	public GrowUpGameController ()
	{
	}
	
	#region Properties
	
	protected override string GameTitle 
	{
		get
		{
			return TextManager.GetText("Grow Up!");
		}
	}
	
	protected override string GameDescription
	{
		get
		{
			return TextManager.GetText("Your foals can grow up.\nTap the haystacks to feed the foals.\nWait to see your foals grow up!");
		}
	}
	
	protected override string GameLoadingMessage
	{
		get
		{
			return TextManager.GetText("Loading...");
		}
	}
	
	protected override string CreateHerdMessage
	{
		get
		{
			return TextManager.GetText("Creating herd...");
		}
	}
	
	protected override string BeforePlayMessage
	{
		get
		{
			return TextManager.GetText("Get ready to feed the foals! Tap the haystack to start!");
		}
	}
	
	protected override string PlayStatusMessage
	{
		get
		{
			return TextManager.GetText(string.Empty);
		}
	}
	
	protected override string GameOverSummary
	{
		get
		{
			return TextManager.GetText("The foal grew up!");
		}
	}
	
	protected override string GameOverMessage
	{
		get
		{
			return TextManager.GetText("Game Over!");
		}
	}
	
	protected override string ScoreText
	{
		get
		{
			return null;
		}
	}
	
	protected override float DelayBeforePrepareGameSeconds
	{
		get
		{
			return 0;
		}
	}

	public override bool FoodFieldEnabled
	{
		get
		{
			return true;
		}
	}

	public override List<String> GameAnimals
	{
		get
		{
			return new List<String>{"Hanoverian 1"};
		}
	}

	public override List<String> AnimalsWithAmmunition
	{
		get
		{
			return new List<String>();
		}
	}

	public override Dictionary<String, String> AnimalRiderDictionary
	{
		get
		{
			return new Dictionary<String, String>();
		}
	}

	#endregion
	
	#region Game lifecycle
	
	protected override void LoadingGame()
	{
		// Switches the shared game parameters to all controls as soon as loading begins.
		NavigationController.GameParams.SelectedGameControlsType = GameControlsType.AllControls;
	}
	
	protected override void PrepareGame()
	{
	}


	/// <summary>
	/// Requests StartGame the first time it runs, so BeforePlay lasts a single frame; the animal
	/// selection request is made in that same frame.
	/// </summary>
	protected override void BeforePlayUpdate()
	{
		if (GameState == GameStates.BeforePlay)
		{
			SetGameState(GameStates.StartGame);
		}
		HerdFactory.SelectAnimalAsync("Hanoverian 1", this, false);
	}
	
	protected override void StartGame()
	{
		// Starting the slider at the pedigree's growth, with lastGrowth equal to it, keeps the
		// first PlayGameUpdate from regrowing the animal.
		growth = HerdFactory.GetSelectedAnimal().GetComponent<AnimalInfoComponent>().pedigree.growth;
		HerdFactory.GetSelectedAnimal().GetComponent<AnimalBehavior>().animal.activityCoefficient = 0.1f;
		lastGrowth = growth;
	}

	/// <summary>
	/// The slider writes growth on every GUI pass, and its two-decimal label shares the top-left
	/// corner of the same strip.
	/// </summary>
	public override void OnGUI()
	{
		base.OnGUI();

		growth = GUI.HorizontalSlider(new Rect(0, 0, Screen.width, UIUtils.dialogButtonHeight / 2), growth, 0.55f, 1.0f, UIUtils.ButtonStyle, UIUtils.ListButtonStyleSelected);
		GUI.Label(new Rect(0, 0, UIUtils.dialogButtonWidth / 2, UIUtils.dialogButtonHeight / 2), growth.ToString("0.00"), UIUtils.LabelStyleCenteredWhite);
	}

	protected override void PlayGameUpdate()
	{
		// Changes of 0.001 or less are ignored. Moving the slider from 0.80 to 0.85 regrows the
		// object from 0.80 to 0.85 and stores 0.85 as the new baseline.
		if(Mathf.Abs(lastGrowth - growth) > 0.001f)
		{
			GameObject animalGameObject = HerdFactory.GetSelectedAnimal();

			GrowthManager.GrowAnimalGameObject(animalGameObject, lastGrowth, growth, false, true);

			SelectAnimal(animalGameObject.name);

			lastGrowth = growth;
		}
	}
	
	protected override void EndGame()
	{
	}

	protected override void GameOverUpdate()
	{
	}
	
	
	#endregion
	
	public override bool ShowPlayTime
	{
		get
		{
			return true;
		}
	}
	
	#region Commands
	
	public override void AnimalDidAction(AnimalActionEventArgs args)
	{
	}
	
	public override void SelectAnimal(String name)
	{
		HerdFactory.SelectAnimalAsync(name, this, false);
	}
	
	public override void ProcessRouteEvent(RouteEventArgs args)
	{
	}
	
	#endregion
	
	protected override bool RemembersPlayerCameraPreset
	{
		get
		{
			return false;
		}
	}
}
