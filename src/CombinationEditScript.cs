/*
 * Shows a row of editable distance fields for a combination of obstacles. When a typed distance
 * differs from the stored one, it moves the following obstacle so the gap matches, then raises
 * OnCombinationDistanceChanged once per OnGUI pass. Start copies the stored distances into
 * strings, and OnGUI edits those strings in place, so the fields keep what the user typed between
 * passes.
 */
using UnityEngine;
using System.Collections.Generic;

public class CombinationEditScript : MonoBehaviour {
	
	public Combination combination;
	public Rect dialogBoxRect = new Rect();
	/// <summary>
	/// Text kept per distance, index-aligned with combination.distances; it is filled only in
	/// Start, so its count decides how many fields appear.
	/// </summary>
	private List<string> distancesStrings = new List<string>();

	public event CombinationDistanceChangedDelegate OnCombinationDistanceChanged;

	void Start () {
		foreach (var distance in combination.distances) {
			distancesStrings.Add(distance.ToString("0.00"));
		}
	}

	void OnDestroy() {
		dialogBoxRect = new Rect(0,0,0,0);
	}
	
	#region GUI
	
	void OnGUI() {
		
		float m = 2 * UIUtils.GUIScale;
		
		float w = 40 * UIUtils.GUIScale;
		float h = UIUtils.dialogButtonHeight;


		float l = 177 * UIUtils.GUIScale;
		float t = m;
		// Each obstacle gets a column of w*1.6 + m; with GUIScale 1 (m=2, w=40) that is 66 units
		// per obstacle.
		float width = (w*1.6f + m) * combination.obstacles.Length;
		float height = (h) + m + 14* m;
		dialogBoxRect = new Rect(l, t, width, height);
		GUI.Box(dialogBoxRect, TextManager.GetText("Combination Distances"), UIUtils.BoxStyle);
		float textFieldX = (l) + w / 1.8f;
		float textFieldY = (t) + 12 * m;
		bool disanceEditedByUSer = false;
		for (int i = 0; i < combination.obstacles.Length; i++)
		{
			Obstacle obstacle = combination.obstacles[i];

			GUI.Label(new Rect(textFieldX, textFieldY + 2 * m, w / 2, h), obstacle.obstacleNumber, UIUtils.LabelStyle);
			if (i < distancesStrings.Count) // there are distances as many as this number-1
			{
				distancesStrings[i] = GUI.TextField(new Rect(textFieldX + w / 2 + m, textFieldY, w, h), distancesStrings[i], UIUtils.TextFieldStyle);
				
				float distance;
				// The 0.001 tolerance keeps a field showing rounded text, such as "12.35" for
				// 12.348, from counting as an edit.
				if (float.TryParse(distancesStrings[i], out distance) && Mathf.Abs(combination.distances[i] - (distance)) > 0.001f)
				{
					// Typed values are clamped to 7..Combination.maxCombinationDistance, so typing
					// "3" places the next obstacle 7 units away while the field still reads "3".
					if (distance < 7) distance = 7;
					if (distance > Combination.maxCombinationDistance) distance = Combination.maxCombinationDistance;
					
					// Obstacle i+1 is moved along the current line from obstacle i towards it;
					// only x and z are written, so its height stays.
					Vector3 direction = (combination.obstacles[i + 1].Position - combination.obstacles[i].Position).normalized;
					direction.y = 0;
					Vector3 newPosition = combination.obstacles[i].Position + (direction * distance);
					combination.obstacles[i + 1].x = newPosition.x;
					combination.obstacles[i + 1].z = newPosition.z;
					disanceEditedByUSer = true;
				}


			}
			textFieldX += w * 1.6f + 2 * m; 

			


		}

		if (disanceEditedByUSer && OnCombinationDistanceChanged != null) OnCombinationDistanceChanged(combination);


	}
	
	#endregion

}
