/*
 * Runs the end-of-round menu for show jumping and related course types. It draws a centered row
 * with an optional Rate button, a Play Again button and an optional Next button for the current
 * playlist, with icon navigation buttons below. On game over, if no playlist exists, it builds a
 * local one from the current course after a short delay. Choosing Next advances the playlist and
 * loads the next course design through a PlaylistManagerScript on the "Game" object.
 * PlayCourseDesign then saves that course as the selected one for its type and loads its scene.
 * Opening the menu pauses the main game controller. Re-enabling controls resumes it.
 */
using UnityEngine;
using System;
using System.Collections;

public class ShowJumpingGameMenuScript : GameMenuScript
{
	public override bool BackButtonEnabled {
		get  {
			return false;
		}
	}

	private PlaylistManagerScript playlistManagerScript;

	void Start ()
	{
		base.Start ();

		hideDefaultBackButton = false;

		// Pauses the running game only when the menu buttons are visible and the game is not
		// already paused.
		if (GameController.mainGameController != null && GameMenuScript.showMenuButtons && !GameController.mainGameController.IsPaused)
			GameController.mainGameController.Pause ();
		
		playlistManagerScript = GameObject.Find ("Game").GetComponent<PlaylistManagerScript> ();
		if (playlistManagerScript == null) {
			playlistManagerScript = GameObject.Find ("Game").AddComponent<PlaylistManagerScript> ();
		}
	}
	
	protected override void DrawGameMenuButtons ()
	{
		const bool courseIsDownloaded = true;
		
		base.DrawGameMenuButtons ();

		if (NavigationController.GameParams.SelectedCourseDesign != null)
			GUI.Label (new Rect (Screen.width / 2, 0, Screen.width / 2 - 2 * UIUtils.dialogMargin, UIUtils.dialogButtonHeight), NavigationController.GameParams.SelectedCourseDesign.name, UIUtils.LabelStyleRightWhite);

		bool playlistHasNext = false;
		Playlist playlist = NavigationController.CurrentPlaylist;
		if (playlist != null && !playlist.IsEmpty) {
			// Wraps the playlist around, so any non-empty playlist always offers a Next item.
			if (!playlist.HasNext) {
				playlist.Reset ();
			}
			playlistHasNext = true;
		}
		
		// The Rate button appears only for course designs marked as downloaded.
		bool showRateButton = NavigationController.GameParams.SelectedCourseDesign == null ? false : (NavigationController.GameParams.SelectedCourseDesign.downloaded == courseIsDownloaded);
		
		float rateButtonWidthHeight = UIUtils.IconButtonWidthHeight;
		// Splits a Normal-width button between Play and Next. If Normal is 314 points, Play gets
		// 100 and Next gets 214.
		float buttonWidth = MenuScriptBase.PointsForWidth (MenuButtonWidthType.Normal) / 3.14f;
		float nextButtonWidth = MenuScriptBase.PointsForWidth (MenuButtonWidthType.Normal) - buttonWidth;
		
		// Sums only the buttons that are drawn, so the row stays centered whatever the
		// combination.
		float totalWidth = (showRateButton ? rateButtonWidthHeight : 0) + buttonWidth + (playlistHasNext ? nextButtonWidth : 0);
		
		float top = (Screen.height * 0.6f);

		float nextButtonWidthHeight = UIUtils.IconButtonWidthHeight * 0.7f;
		// Next-item names longer than 60 characters get the full icon height so the label has
		// room.
		if (playlistHasNext && playlist.NextItem != null && playlist.NextItem.Name != null && playlist.NextItem.Name.Length > 60)
			nextButtonWidthHeight = UIUtils.IconButtonWidthHeight;
		
		Rect rateButtonRect = new Rect ((Screen.width - totalWidth) / 2, top, showRateButton ? rateButtonWidthHeight : 0, nextButtonWidthHeight);
		Rect playButtonRect = new Rect (rateButtonRect.xMax, top, buttonWidth, nextButtonWidthHeight);
		Rect nextButtonRect = new Rect (playButtonRect.xMax, top, nextButtonWidth, nextButtonWidthHeight);
		
		GUIStyle rateButtonStyle;
		// This style is applied to the Play button. It is rounded on the side that ends the row:
		// right when Rate precedes it, left when Next follows it, square when it sits between
		// them, fully rounded when it stands alone.
		if (showRateButton && !playlistHasNext)
			rateButtonStyle = UIUtils.ButtonRoundedRightOnlyStyle;
		else if (showRateButton && playlistHasNext)
			rateButtonStyle = UIUtils.ButtonSquareStyle;
		else if (!showRateButton && playlistHasNext)
			rateButtonStyle = UIUtils.ButtonRoundedLeftOnlyStyle;
		else			
			rateButtonStyle = UIUtils.ButtonStyle;
	
		if (GUI.Button (playButtonRect, TextManager.GetText("Play Again"), rateButtonStyle)) {
			GameMenuScript.showMenuButtons = false;
			var activeScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
			NavigationController.ApplicationLoadLevel (activeScene);
		}
		
		if (playlistHasNext) {
			PlaylistItem next = playlist.NextItem;
			if (GUI.Button (nextButtonRect, playlistManagerScript.IsDownloadingCourseDesignInProgress ? TextManager.GetText("Downloading...") : TextManager.GetText("Next: ") + next.Name, UIUtils.ButtonRoundedRightOnlyStyle)) {
				// Presses are ignored while a course design download is in progress.
				if (!playlistManagerScript.IsDownloadingCourseDesignInProgress) {
					GameMenuScript.showMenuButtons = false;
					playlist.Next ();
					playlistManagerScript.LoadCurrentCourseDesignAsync (PlayCourseDesign);
				}
			}
		}
		
		float top2 = (0.75f * Screen.height);
		// Draws an icon button for every child node except the last. The last node is the Rate
		// button's target, so with 3 children, icons go to 0 and 1 and Rate goes to 2.
		for (int i = 0; i < MenuNavigationPath.NavigationPath.currentNode.ChildNodes.Count - 1; i++) {
			ShowIconButtonWithGoNextAction (top2, i, MenuNavigationPath.NavigationPath.currentNode.ChildNodes.Count - 1);
		}
	
		if (showRateButton) {
			if (GUI.Button (rateButtonRect, "Rate", UIUtils.ButtonRoundedLeftOnlyStyle)) {
				DisableOtherGameControls ();
				NavigationController.GoNext (MenuNavigationPath.NavigationPath.currentNode.ChildNodes.Count - 1);
				// Removes this menu right after navigating so it does not draw again.
				DestroyImmediate (this);
			}
		}
	}

	public override void DoGameOverActions ()
	{
		// Creates a playlist only when none exists, so an existing playlist is never replaced
		// here.
		if (NavigationController.CurrentPlaylist == null) {
			StartCoroutine (CreatePlaylist ());
		}
	}
	
	private IEnumerator CreatePlaylist ()
	{
		// Add some time before starting to create (or to edit) the playlist.
		// This is if the player is restarting the course (we don't want to create or change the playlist until the player settles)
		DateTime startCreatingPlaylistTime = DateTime.Now.AddSeconds (4);
		while (DateTime.Now < startCreatingPlaylistTime) {
			yield return null;
		}
		
		CourseDesign currentCourseDesign = NavigationController.GameParams.SelectedCourseDesign;
		// The new playlist is based on the type and name of the course just played.
		playlistManagerScript.CreateLocalPlaylistAsync (currentCourseDesign.type, currentCourseDesign.name);
		
		yield return null;
	}

	private void PlayCourseDesign (CourseDesign courseDesign)
	{
		// A null course design leaves the player on this menu.
		if (courseDesign != null) {
			NavigationController.GameParams.SelectedCourseDesign = courseDesign;
			// Only the three listed course types save their selection to settings. Any other type
			// still loads its scene.
			switch (courseDesign.type) {
			case CourseDesignTypes.ShowJumping:
				Settings.ShowJumpingSettings.SelectedCourseDesignName = courseDesign.name;
				Settings.ShowJumpingSettings.Save ();
				break;

			case CourseDesignTypes.CrossCountry:
				Settings.CrossCountryGameSettings.SelectedCourseDesignName = courseDesign.name;
				Settings.CrossCountryGameSettings.Save ();
				break;
		
			case CourseDesignTypes.FreeJumping:
				Settings.FreeJumpingGameSettings.SelectedCourseDesignName = courseDesign.name;
				Settings.FreeJumpingGameSettings.Save ();
				break;
			}

			string sceneName = NavigationController.GameParams.SelectedCourseDesign.sceneName;
			if (string.IsNullOrEmpty (sceneName))
				sceneName = "Jumping";
			NavigationController.ApplicationLoadLevel (sceneName);
		}
	}

	public override IEnumerator EnableOtherGameControls ()
	{
		yield return null;
		
		if (GameObject.Find ("Game").GetComponent<ShowJumpingGameController> () == null) {
			ShowJumpingGameController gameController = GameObject.Find ("Game").AddComponent<ShowJumpingGameController> ();
			// A controller added here runs in normal play mode, not course design test mode.
			gameController.courseDesignTestMode = false;
		}

		// Resumes the game that Start or DisableOtherGameControls paused.
		if (GameController.mainGameController.IsPaused)
			GameController.mainGameController.Resume ();

		yield return null;

		DefaultEnableOtherGameControls ();

		yield return null;
	}

	public override void DisableOtherGameControls ()
	{
		DefaultDisableOtherGameControls ();

		if (!GameController.mainGameController.IsPaused)
			GameController.mainGameController.Pause ();
	}
}
