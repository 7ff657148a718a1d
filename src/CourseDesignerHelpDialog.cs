/*
 * Shows the built-in help text in a scrolling, screen-centred panel while in ShowHelp mode, with a
 * Close button under it that returns to mode None. The background texture and the text asset are
 * created or loaded on first display and kept for later passes.
 */
using UnityEngine;

public class CourseDesignerHelpDialog : CourseDesignerDialog {

	TextAsset helpTextAsset;
	Texture2D scrollBackgroundTexture;

	ScrollView scrollView = new ScrollView();
	
	public void OnGUI () {
		try {
			if (courseDesigner.CourseDesignMode == CourseDesignModes.ShowHelp) {

				if (scrollBackgroundTexture == null) {
					scrollBackgroundTexture = new Texture2D(64, 64);
					PaintUtils.Paint(scrollBackgroundTexture, new Color(0.99f, 1, 0.97f, 1));
				}

				float m = UIUtils.dialogMargin;
				float h = UIUtils.dialogButtonHeight;
				float w = UIUtils.dialogButtonWidth;
				
				// The panel takes 82% of screen width and 75% of screen height, less two margins,
				// and is centred by splitting the leftover space.
				float width = (float)Screen.width * 0.82f - 2 * m;
				float height = (float)Screen.height * 0.75f - 2 * m;
				
				float l = (float)(Screen.width - width) / 2;
				float t = (float)(Screen.height - height) / 2;
				
				dialogRect = new Rect(l, t, width, height);
				
				courseDesigner.ControlsBoxRects.Add(dialogRect);
				
				var boxStyle = new GUIStyle(UIUtils.BoxStyle);
				boxStyle.normal.background = scrollBackgroundTexture;
				GUI.Box(dialogRect, "", boxStyle);

				GUILayout.BeginArea(dialogRect);
				scrollView.BeginLayout(dialogRect, height, scrollView.scrollPosition);

				if (helpTextAsset == null) {
					helpTextAsset = (TextAsset)Resources.Load(Paths.BuiltInCourseDesignerHelpPath);
				}

				var style = new GUIStyle(UIUtils.LabelStyle);
				// Text margins scale with dialogMargin: with a margin of 10, s is 170 and the top
				// and bottom margins are roughly 100.
				int s = (int)(m * 17);
				int t1 = (int)(s / 1.7f);
				style.margin = new RectOffset(s, s, t1, t1);

				style.normal.textColor = new Color(0f, 0f, 0.2f, 1);

				GUILayout.Label(helpTextAsset.text,
				                style,
				                GUILayout.ExpandHeight(true));
				GUILayout.EndScrollView();
				GUILayout.EndArea();
				
				// Close is placed just below the panel, outside dialogRect, and aligned with its
				// right edge.
				if (GUI.Button(new Rect(l + width - w - (2 * m), t + height + m, w, h), TextManager.GetText("Close"), UIUtils.ButtonStyle)) {
					courseDesigner.CourseDesignMode = CourseDesignModes.None;
				}

			}
		}
		catch (System.Exception ex) {
			Debug.Log(ex);
		}
	}

}
