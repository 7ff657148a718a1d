/*
 * Holds the choices made before a game starts: game type, animal, rider and tack names, course
 * design, and competition and contest selections. It also carries the score and message count out
 * of the game. CourseDesignTypeForGame maps a game type to the course design category it uses.
 * LoadCourseDesignForSelectedGameType uses that mapping to make SelectedCourseDesign fit the game
 * type, falling back first to the name remembered in that mode's settings and then to the first
 * available design, which it then remembers. ToString formats a subset of the fields.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using EvviTor;

[Serializable]
public class GameParameters
{
	public GameTypes SelectedGameType;
	public AnimalTypes SelectedAnimalTypeForGame;
	public GameControlsType SelectedGameControlsType = GameControlsType.JumpControls;
	public String SelectedAnimalName;
	public String SelectedRiderName;
	public String SelectedMareNameForBreeding;
	public String SelectedStallionNameForBreeding;
	public String SelectedHelmetName;
	public String SelectedHatName;
	public String SelectedBridleName;
	public String SelectedSaddleName;
	public String SelectedBootsName;
	public String SelectedHalterName;
	public String SelectedAmmunitionItemForPaint;
	public Type SelectedGameControllerType;
	public CourseDesign SelectedCourseDesign;
	public string SelectedCourseDesignImageName;
	public bool SelectedCourseDesignCompletedWithoutErrors = false;
	public bool SaveCopyOfScreenshotsToCaches = false;
	public CompetitionInfoExtended SelectedCompetition;
	public CompetitionResult SelectedCompetitionResult;
	public ContestInfoExtended SelectedContest;
	public CompetitionResult SelectedContestResult;
	public ContestStates SelectedContestStateFilter;

	

	/// <summary>
	/// Score of the most recent game; GameController.SaveScoreAsync writes it here.
	/// </summary>
	public Score GameScore;
	public int MessagesCount = 0;

	/// <summary>
	/// Jumping maps to ShowJumping, CrossCountry and FreeJumping map to their own categories, and
	/// CourseDesign or any unlisted type maps to All.
	/// </summary>
	public static CourseDesignTypes CourseDesignTypeForGame (GameTypes gameType)
	{
		switch (gameType)
		{
		case GameTypes.CourseDesign:
			return CourseDesignTypes.All;
		case GameTypes.CrossCountry:
			return CourseDesignTypes.CrossCountry;
		case GameTypes.Jumping:
			return CourseDesignTypes.ShowJumping;
			case GameTypes.FreeJumping:
			return CourseDesignTypes.FreeJumping;
		default:
			return CourseDesignTypes.All;
		}
	}
	
	/// <summary>
	/// Leaves SelectedCourseDesign null when no design of the needed category exists.
	/// </summary>
	public void LoadCourseDesignForSelectedGameType()
	{
		CourseDesignTypes courseDesignTypeForGame = CourseDesignTypeForGame(SelectedGameType);
		
		switch (courseDesignTypeForGame)
		{
		// A selected design of another type is dropped, then the name saved in the show-jumping
		// settings is loaded. If that name is empty or loads nothing, the first show-jumping
		// design listed is taken and its name is saved back to the settings.
		case CourseDesignTypes.ShowJumping:
			if (SelectedCourseDesign != null)
			{
				if (SelectedCourseDesign.type != CourseDesignTypes.ShowJumping)
				{
					SelectedCourseDesign = null;
				}
			}
			if (SelectedCourseDesign == null && !String.IsNullOrEmpty(Settings.ShowJumpingSettings.SelectedCourseDesignName))
			{
				SelectedCourseDesign = SpritePackages.LoadCourseDesign(Settings.ShowJumpingSettings.SelectedCourseDesignName);
			}
			if (SelectedCourseDesign == null)
			{
				List<String> showJumpingCourseDesignNames = SpritePackages.CourseDesignNamesOfType (courseDesignTypeForGame);
				
				if (showJumpingCourseDesignNames.Count > 0)
				{
					String selectedCourseDesignName = showJumpingCourseDesignNames[0];
					SelectedCourseDesign = SpritePackages.LoadCourseDesign(selectedCourseDesignName);
					Settings.ShowJumpingSettings.SelectedCourseDesignName = selectedCourseDesignName;
					Settings.ShowJumpingSettings.Save();
				}
			}
			break;

			// Same three steps as show jumping, using the cross-country settings.
			case CourseDesignTypes.CrossCountry:
			if (SelectedCourseDesign != null)
			{
				if (SelectedCourseDesign.type != CourseDesignTypes.CrossCountry)
				{
					SelectedCourseDesign = null;
				}
			}
			if (SelectedCourseDesign == null && !String.IsNullOrEmpty(Settings.CrossCountryGameSettings.SelectedCourseDesignName))
			{
				SelectedCourseDesign = SpritePackages.LoadCourseDesign(Settings.CrossCountryGameSettings.SelectedCourseDesignName);
			}
			if (SelectedCourseDesign == null)
			{
				List<String> crossCountryCourseDesignNames = SpritePackages.CourseDesignNamesOfType (courseDesignTypeForGame);
				
				if (crossCountryCourseDesignNames.Count > 0)
				{
					String selectedCourseDesignName = crossCountryCourseDesignNames[0];
					SelectedCourseDesign = SpritePackages.LoadCourseDesign(selectedCourseDesignName);
					Settings.CrossCountryGameSettings.SelectedCourseDesignName = selectedCourseDesignName;
					Settings.CrossCountryGameSettings.Save ();
				}
			}
			break;
			// Same three steps, using the free-jumping settings.
			case CourseDesignTypes.FreeJumping:
			if (SelectedCourseDesign != null)
			{
				if (SelectedCourseDesign.type != CourseDesignTypes.FreeJumping)
				{
					SelectedCourseDesign = null;
				}
			}
			if (SelectedCourseDesign == null && !String.IsNullOrEmpty(Settings.FreeJumpingGameSettings.SelectedCourseDesignName))
			{
				SelectedCourseDesign = SpritePackages.LoadCourseDesign(Settings.FreeJumpingGameSettings.SelectedCourseDesignName);
			}
			if (SelectedCourseDesign == null)
			{
				List<String> freeJumpingCourseDesignNames = SpritePackages.CourseDesignNamesOfType (courseDesignTypeForGame);
				
				if (freeJumpingCourseDesignNames.Count > 0)
				{
					String selectedCourseDesignName = freeJumpingCourseDesignNames[0];
					SelectedCourseDesign = SpritePackages.LoadCourseDesign(selectedCourseDesignName);
					Settings.FreeJumpingGameSettings.SelectedCourseDesignName = selectedCourseDesignName;
					Settings.FreeJumpingGameSettings.Save ();
				}
			}
			break;
		// Any existing selection is kept whatever its type. Only when none is set is the first
		// design of any type loaded, and no setting is written.
		case CourseDesignTypes.All:
			if (SelectedCourseDesign == null)
			{
				List<String> allCourseDesignNames = SpritePackages.CourseDesignNames;
				
				if (allCourseDesignNames.Count > 0)
				{
					String selectedCourseDesignName = allCourseDesignNames[0];
					SelectedCourseDesign = SpritePackages.LoadCourseDesign(selectedCourseDesignName);
				}
			}
			break;
		}
	}

	/// <summary>
	/// Covers eight of the fields; tack, breeding, competition and contest selections are left out.
	/// </summary>
	public override String ToString()
	{
		return string.Format("[GameParameters SelectedGameType={0}, " + 
		                     "SelectedAnimalName={1}, " + 
		                     "SelectedRiderName={2}, " +
		                     "SelectedAnimalTypeForGame={3}, " +
		                     "SelectedGameControllerType={4}, " +
		                     "SelectedCourseDesign={5}, " +
		                     "SelectedCourseDesignImageName={6}, " +
		                     "SelectedGameControlsType={7}]",
		                     SelectedGameType,
		                     SelectedAnimalName,
		                     SelectedRiderName,
		                     SelectedAnimalTypeForGame,
		                     SelectedGameControllerType,
		                     SelectedCourseDesign,
		                     SelectedCourseDesignImageName,
		                     SelectedGameControlsType);
	}
}
