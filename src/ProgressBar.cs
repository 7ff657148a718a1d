using UnityEngine;

/// <summary>
/// A bar drawn with GUI: the full texture covers the share of the bar that progress has reached
/// out of fullProgress, from the left. Without textures the bar is drawn with the skin's box and
/// button styles.
/// </summary>
public class ProgressBar {
	public int fullProgress = 100;
	public Texture2D progressBarEmpty;
	public Texture2D progressBarFull;

	public void Draw(Rect position, int progress) {
		float filled = fullProgress > 0 ? Mathf.Clamp01((float)progress / fullProgress) : 0;

		if (progressBarEmpty != null) {
			GUI.DrawTexture(position, progressBarEmpty);
		} else {
			GUI.Box(position, string.Empty, GUI.skin.box);
		}

		// The full texture keeps its size and is cut off at the filled width.
		GUI.BeginGroup(new Rect(position.x, position.y, position.width * filled, position.height));
		Rect fullRect = new Rect(0, 0, position.width, position.height);
		if (progressBarFull != null) {
			GUI.DrawTexture(fullRect, progressBarFull);
		} else {
			GUI.Box(fullRect, string.Empty, GUI.skin.button);
		}
		GUI.EndGroup();
	}
}
