/*
 * Base for the course designer dialogs, holding the designer they draw for and their current
 * screen rect.
 */
using UnityEngine;

public class CourseDesignerDialog : MonoBehaviour {

	public CourseDesignerInterface courseDesigner;

	public Rect dialogRect = new Rect();
	
	protected CourseDesign CourseDesign { get { return courseDesigner.CourseDesign; } }

	void OnDestroy() {
		dialogRect = new Rect(0,0,0,0);
	}

}
