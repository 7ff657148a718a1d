/*
 * Edits one decoration through a component that draws its own dialog and removes itself when Done
 * is pressed. The dialog has a scrollable model list, a rotation slider and a scale slider. Every
 * change is written directly into the decoration. The designer is then told to refresh the
 * selection, or to update the route when the model changes. Done hands control back through the
 * designer's EndEditDecoration before the component destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class DecorationEditScript : MonoBehaviour
{
	public CourseDesignerScript courseDesigner;
	public Decoration decoration;
	List<string> decorationsList;
	ScrollView scrollView = new ScrollView ();

	/// <summary>
	/// Screen area of the dialog, rebuilt on every OnGUI pass.
	/// </summary>
	public Rect dialogRect = new Rect (0, 0, 0, 0);

	void OnDestroy ()
	{
		// Zeroed so the rect left behind after removal covers no screen area.
		dialogRect = new Rect (0, 0, 0, 0);
	}
    
	public void OnGUI ()
	{
		try {
			float margin = UIUtils.dialogMargin;
			float buttonWidth = UIUtils.dialogButtonWidth;
			float buttonHeight = UIUtils.dialogButtonHeight;
			float left = margin;
			float top = margin;
			float dialogWidth = buttonWidth * 2 + margin * 4;
			float dialogHeight = 11 * (buttonHeight + margin) + 11 * margin;    
			dialogRect = new Rect (left, top, dialogWidth, dialogHeight);
			GUI.Box (dialogRect, TextManager.GetText ("Decoration ") + decoration.number + ": " + decoration.modelName,  UIUtils.BoxStyle);
        
			left += 2 * margin;
			float y = top + 12 * margin;
            
			float areasListWidth = dialogWidth - 4 * margin;
			float areasListHeight = 5 * (buttonHeight + margin);

			if (decorationsList == null) {
				decorationsList = BuiltInSpritePackages.DecorationsList;
			}				
			
			// Unlike the other pickers, neither scrollbar is forced to show.
			scrollView.Begin (new Rect (left, y, areasListWidth, areasListHeight), scrollView.scrollPosition, new Rect (0, 0, areasListWidth * 0.94f, decorationsList.Count * (buttonHeight + margin)), false, false);
			y = 0;
			foreach (string decorationModelName in decorationsList) {				
				if (GUI.Button (new Rect (margin, y, buttonWidth * 1.92f, buttonHeight), decorationModelName, 
					(!string.Equals (decoration.modelName, decorationModelName)) ? UIUtils.ListButtonStyle : UIUtils.ListButtonStyleSelected)) {
					if (!scrollView.BlockButtonsForScroll) {
						decoration.modelName = decorationModelName;
						// Choosing a model resets the scale to 1 before the route is updated.
						decoration.scale = 1f;
						UpdateRoute ();
					}
				}
				y += buttonHeight + margin;
			}
            
			GUI.EndScrollView (true);
			if (!scrollView.scrolledToSelection) {
				scrollView.ScrollToSelectedString (decorationsList, decoration.modelName, (int)buttonHeight);
				scrollView.scrolledToSelection = true;
			}

			GUI.Label (new Rect (left, top + areasListHeight + buttonHeight * 1.5f, areasListWidth, buttonHeight), TextManager.GetText ("Rotation"), 
				UIUtils.LabelStyle);

			float lastAngle = decoration.angle;
        
			float guiScale = UIUtils.GUIScale;
			// Sliders are drawn under a scaled GUI matrix, so their rects are divided by guiScale
			// to land in the same screen place. The matrix is reset to identity right afterwards.
			GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, Vector3.one * guiScale);
			// Snaps to 0.1 degree within −180 to 180. A slider value of 37.46 gives
			// RoundToInt(374.6) = 375, which becomes 37.5.
			decoration.angle = 0.1f * Mathf.RoundToInt (10 * GUI.HorizontalSlider (new Rect (left / guiScale, 
				(top + areasListHeight + 2.2f * buttonHeight) / guiScale, areasListWidth / guiScale, buttonHeight / guiScale), 
				decoration.angle, -180f, 180f));
			GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, Vector3.one);
        
			// The threshold is half a snap step, so the designer is notified only when the angle
			// actually moves by a step.
			if (Mathf.Abs (decoration.angle - lastAngle) > 0.05f) {
				courseDesigner.UpdateSelectedWaypointOrObstacle ();
			}
        
			GUI.Label (new Rect (left, top + areasListHeight + buttonHeight * 3.5f, areasListWidth, buttonHeight), TextManager.GetText ("Scale"), 
				UIUtils.LabelStyle);

			float lastScale = decoration.scale;
			guiScale = UIUtils.GUIScale;
			GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, Vector3.one * guiScale);
			// Snaps to 0.05 within 0.3 to 3. A slider value of 1.23 gives RoundToInt(24.6) = 25,
			// which becomes 1.25.
			decoration.scale = 0.05f * Mathf.RoundToInt (20 * GUI.HorizontalSlider (new Rect (left / guiScale, 
				(top + areasListHeight + 4.2f * buttonHeight) / guiScale, areasListWidth / guiScale, buttonHeight / guiScale), 
				decoration.scale, 0.3f, 3f));
			GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, Vector3.one);
			// Again half a snap step, so unchanged frames do not trigger a refresh.
			if (Mathf.Abs (decoration.scale - lastScale) > 0.005f) {
				courseDesigner.UpdateSelectedWaypointOrObstacle ();
			}

			if (GUI.Button (new Rect (left + dialogWidth - buttonWidth - 4 * margin, top + dialogHeight - buttonHeight - margin, buttonWidth, buttonHeight), 
				TextManager.GetText ("Done"), UIUtils.ButtonStyle)) {
                UIUtils.ClearKeyboardFocus();
				EndEditDecoration ();
			}            
		}
		catch (System.Exception ex) {
			Debug.Log (ex);
		}        
	}

	void UpdateRoute ()
	{
		courseDesigner.UpdateRoute ();
	}

	void EndEditDecoration ()
	{
		courseDesigner.EndEditDecoration ();
		// Only this component is destroyed, not its GameObject, and OnDestroy then clears
		// dialogRect.
		DestroyImmediate (this);
	}
}
