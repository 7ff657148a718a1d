/*
 * Course-designer version of the game menu, with no back button. While the menu is closed it
 * enables camera zoom/pan and snapshots and adds a CourseDesignerScript to the Game object.
 * Opening the menu disables zoom/pan and snapshots and removes that script again.
 */
using System;
using System.Collections;
using EvviTor;
using UnityEngine;

public class CourseDesignerGameMenuScript : GameMenuScript {

    public override bool BackButtonEnabled
    {
        get
        {
            return false;
        }
    }

	public CourseDesignerGameMenuScript () {
	}
	
	public override TextAnchor TitleAlignment
	{
		get
		{
			return TextAnchor.MiddleCenter;
		}
	}
	
	void OnGUI()
    {
    }

    public override void DoGameOverActions()
    {
    }

    public override IEnumerator EnableOtherGameControls()  {
        // The steps run one frame apart, so the designer script is added only after the third
        // yield from the coroutine's start.
        yield return null;
        Camera.main.transform.GetComponent<ZoomAndPanScene>().enabled = true;
        yield return null;
        Camera.main.transform.GetComponent<TakeSnapshotScript>().enabled = true;
        yield return null;
        GameObject.Find("Game").AddComponent<CourseDesignerScript>();
        yield return null;
    }
    
    public override void DisableOtherGameControls () {
        Camera.main.transform.GetComponent<ZoomAndPanScene>().enabled = false;
        Camera.main.transform.GetComponent<TakeSnapshotScript>().enabled = false;
        // DestroyImmediate removes the designer script within this frame instead of at the end of
        // the frame, which is when Destroy would do it.
        UnityEngine.Object.DestroyImmediate(GameObject.Find("Game").GetComponent<CourseDesignerScript>());
    }
}
