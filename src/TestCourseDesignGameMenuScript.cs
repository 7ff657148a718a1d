/*
 * Runs the menu shown after test-riding a course design. It offers Test Again, which reloads the
 * current scene directly, and, only after a run without penalty points, Publish Course Design,
 * which goes to child node 1. Going back stops screenshot copies to caches and deletes cached
 * screenshots before navigating. Controls are re-enabled with a ShowJumpingGameController in
 * course design test mode.
 */
using UnityEngine;
using System;
using System.Collections;

public class TestCourseDesignGameMenuScript : GameMenuScript
{
	public override bool BackButtonEnabled {
		get {
			return true;
		}
	}

	protected override void DrawGameMenuButtons ()
	{
		base.DrawGameMenuButtons ();

		if (NavigationController.GameParams.SelectedCourseDesign != null)
			GUI.Label (new Rect (Screen.width / 2, 0, Screen.width / 2 - 2 * UIUtils.dialogMargin, UIUtils.dialogButtonHeight), NavigationController.GameParams.SelectedCourseDesign.name, UIUtils.LabelStyleRightWhite);

		float top3 = (0.68f * Screen.height);
		float buttonWidth = UIUtils.dialogButtonWidth;
		// Centers Test Again alone, or together with Publish. With a screen 1000 wide, buttons 200
		// wide and a margin of 20, Test Again starts at 290 and Publish at 510.
		if (GUI.Button (new Rect ((Screen.width - buttonWidth - (NavigationController.GameParams.SelectedCourseDesignCompletedWithoutErrors ? buttonWidth + UIUtils.dialogMargin : 0))/ 2, Screen.height * top, buttonWidth, UIUtils.IconButtonWidthHeight), TextManager.GetText("Test Again"), UIUtils.ButtonStyle)) {
			GameMenuScript.showMenuButtons = false;
			var activeScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
			UnityEngine.SceneManagement.SceneManager.LoadScene(activeScene);
		}
		// Child node 0 gets the icon button. Node 1 is reached only through Publish.
		ShowIconButtonWithGoNextAction (top3, 0, 1);
	
		if (NavigationController.GameParams.SelectedCourseDesignCompletedWithoutErrors) {
			if (GUI.Button (new Rect ((Screen.width + UIUtils.dialogMargin)/ 2, Screen.height * top, buttonWidth, UIUtils.IconButtonWidthHeight), TextManager.GetText("Publish Course Design"), UIUtils.ButtonStyle)) {
				DisableOtherGameControls ();
				NavigationController.GoNext (1);
				DestroyImmediate (this);
				return;
			}
		} else {
			float buttonLabelWidth = 300f * UIUtils.GUIScale;
			GUI.Label (new Rect ((Screen.width - buttonLabelWidth)/ 2, Screen.height * 0.47f, buttonLabelWidth, UIUtils.dialogButtonHeight * 3), TextManager.GetText("Publish button will be available \nafter the course design is completed \nwithout penalty points."), UIUtils.LabelStyleCenteredWhite);
		}
		
		if (ShowBackIconButton ()) {
			GameMenuScript.showMenuButtons = false;
			NavigationController.GameParams.SaveCopyOfScreenshotsToCaches = false;
			try {
				SpritePackages.DeleteAllCachedScreenshots ();
			} catch (Exception ex) {
				Debug.Log (ex);
			}
			NavigationController.GoBack (true);
			DisableOtherGameControls ();
			DestroyImmediate (this);
		}
	}

	/// <summary>
	/// Nothing runs at game over. This menu's buttons drive every follow-up action.
	/// </summary>
	public override void DoGameOverActions ()
	{
	}

	public override IEnumerator EnableOtherGameControls ()
	{
		yield return null;
		
		if (GameObject.Find ("Game").GetComponent<ShowJumpingGameController> () == null) {
			ShowJumpingGameController gameController = GameObject.Find ("Game").AddComponent<ShowJumpingGameController> ();
			gameController.courseDesignTestMode = true;
		}

		yield return null;

		DefaultEnableOtherGameControls ();

		yield return null;
	}

	public override void DisableOtherGameControls ()
	{
		DefaultDisableOtherGameControls ();
	}
}
