/*
 * Shows one menu button per game control scheme and marks the current one. A tap stores the choice
 * for this session and in saved settings, then moves to the next screen.
 */
using UnityEngine;
using System;

public class GameControlsMenuScript : MenuScriptBase {

	protected const float dy = 0.082f;
	
	public override TextAnchor TitleAlignment {
		get { 
			return TextAnchor.MiddleCenter;
		}
	}


	void Start () {
		base.Start();
	}
	
	
	void OnGUI() {
		try {    
			ShowTitleLabel(TextManager.GetText("Game Controls"));
			
			float x = 0.2f;
			float y = 0.774f;
			
			foreach(GameControlsType gameControlsType in Enum.GetValues(typeof(GameControlsType))) {
				// Values at or above SpeedControls in numeric order get no button.
				if(gameControlsType >= GameControlsType.SpeedControls) {
					continue;
				}
				if(ShowMenuButton(x, y, MenuButtonWidthType.Short, TextManager.GetText(GameControlsUtils.GetTitleString(gameControlsType)), NavigationController.GameParams.SelectedGameControlsType == gameControlsType)) {
					NavigationController.GameParams.SelectedGameControlsType = gameControlsType;
					Settings.ShowJumpingSettings.SelectedGameControlsType = NavigationController.GameParams.SelectedGameControlsType;
					Settings.ShowJumpingSettings.Save();

					NavigationController.GoNext(0);
				}
				
				// Each button sits 0.05 right of and 0.082 below the previous one, so the second
				// starts at (0.25, 0.692).
				x += 0.05f;
				y -= dy;
			}
			
			if(NavigationController.CanGoBack && ShowBackIconButton()) {
				DefaultGoBack();
				return;
			}
		} catch(Exception ex) {
			Debug.Log(ex); 
		}
	}
	
	
}
