/*
 * Draws the course-design preview menu: the design's name at the top right, a start button centred
 * at the top, and a back icon. The start button appears only while the main game controller is a
 * CourseDesignPreviewGameController, which EnableOtherGameControls adds to "Game" when it is
 * missing. Its label depends on whether the design has been presented before, and pressing it
 * hides the menu and presents the design.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

	public class PresentCourseDesignMenuScript : GameMenuScript
	{
		public override bool BackButtonEnabled {get {return true;}}
		
		override protected void DrawGameMenuButtons()
		{	
			base.DrawGameMenuButtons();
			
			// Course Design Name
			if(NavigationController.GameParams.SelectedCourseDesign != null)
			{
				GUI.Label(new Rect(Screen.width / 2, 0, Screen.width / 2 - 2 * UIUtils.dialogMargin, UIUtils.dialogButtonHeight), NavigationController.GameParams.SelectedCourseDesign.name, UIUtils.LabelStyleRightWhite);
			}

			// Start button
			float wButton = UIUtils.dialogButtonWidth;
			
			CourseDesignPreviewGameController cdpgc = GameController.mainGameController as CourseDesignPreviewGameController;
			if(cdpgc != null)
			{
				menuItemsControlsBoxRect = new Rect((Screen.width - wButton) / 2, Screen.height * top, wButton, UIUtils.IconButtonWidthHeight);
				if(GUI.Button(menuItemsControlsBoxRect, cdpgc.FirstTimePresented?TextManager.GetText ("Start"):TextManager.GetText("Start Again"), UIUtils.ButtonStyle))
				{
					showMenuButtons = false;
					cdpgc.PresentCourseDesign();
				}
				else
				{
					// On every frame the button is not pressed, camera interaction is enabled, and
					// the camera is moved at once while the user is handling it.
					ZoomAndPanScene zoomAndPanScene = Camera.main.GetComponent<ZoomAndPanScene>();
					if(zoomAndPanScene != null)
					{
						zoomAndPanScene.UserInteractionEnabled = true;
						if(zoomAndPanScene.UserInteractsWithCamera)
						{
							zoomAndPanScene.MoveCameraImmediately();
						}
					}
				}
			}

			// Back button
			if(ShowBackIconButton())
			{
				// Back stops screenshot caching and deletes the cached screenshots; a failure is
				// logged but navigation still goes back. The menu then disables its controls and
				// destroys itself, and the return skips any further drawing.
				showMenuButtons = false;

				NavigationController.GameParams.SaveCopyOfScreenshotsToCaches = false;
				try
				{
					SpritePackages.DeleteAllCachedScreenshots();
				}
				catch(Exception e)
				{
					Debug.Log(e);
				}

				NavigationController.GoBack(true);
				DisableOtherGameControls();
				DestroyImmediate(this);
				return;
			}	
		}
		
		public override void DoGameOverActions()
		{
		}
		
		public override IEnumerator EnableOtherGameControls()
		{
			yield return null;
			if(GameObject.Find ("Game").GetComponent<CourseDesignPreviewGameController>() == null)
				GameObject.Find ("Game").AddComponent<CourseDesignPreviewGameController>();
			yield return null;
			DefaultEnableOtherGameControls();
			yield return null;
		}
		
		public override void DisableOtherGameControls()
		{
			DefaultDisableOtherGameControls();	
		}
	}
