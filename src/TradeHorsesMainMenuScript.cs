/*
 * Menu screen showing the current navigation node's label as a centred title, plus a back button
 * when navigation can go back.
 */
using System;
using UnityEngine;

public class TradeHorsesMainMenuScript : MenuScriptBase
{
	public override TextAnchor TitleAlignment {
		get {
			return TextAnchor.MiddleCenter;
		}
	}
	
	// Use this for initialization
	void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	
	void OnGUI() {
		try {
			// Draws nothing while destroying is set.
			if (destroying) {
				return;
			}
			
			ShowTitleLabel(MenuNavigationPath.NavigationPath.currentNode.Value.label);
			
			if (NavigationController.CanGoBack && MenuScriptBase.ShowBackIconButton()) {
				this.DefaultGoBack();
			}
			
		} catch (Exception exc) {
			Debug.Log(exc);
		}
	}

}
