/*
 * Supplies a game menu whose every action is a no-op: it draws no buttons, disables the back
 * button and centers the title.
 */
using UnityEngine;
using System.Collections;

public class TestGameMenuScript : GameMenuScript
{
	public override bool BackButtonEnabled {
		get  {
			return false;
		}
	}

	public override void DoGameOverActions ()
	{
	}
	
	public override void DisableOtherGameControls ()
	{
	}
	
	protected override void DrawGameMenuButtons ()
	{
	}

	public override IEnumerator EnableOtherGameControls ()
	{
		yield return null;
	}

	public override TextAnchor TitleAlignment {
		get {
			return TextAnchor.MiddleCenter;
		}
	}
}
