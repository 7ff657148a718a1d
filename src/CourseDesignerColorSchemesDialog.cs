/*
 * Lists fence colour schemes as rows of colour swatches plus a "None" row. It raises
 * ColorSchemePickedEvent with the chosen scheme's colour strings, or null for "None", along with
 * the dialog itself. Start turns every colour string into a one-colour preview texture, OnGUI
 * draws from those previews by index, and OnDestroy destroys them; the Done button destroys this
 * component, which runs that cleanup. Unlike the mode-driven dialogs, it draws on every pass while
 * it exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class CourseDesignerColorSchemesDialog : CourseDesignerDialog {
	
	/// <summary>
	/// Each entry is one scheme's colour strings; it must be filled before Start, because previews
	/// are built only there and are looked up by the same index.
	/// </summary>
	public List<string[]> fenceColorSchemes = new List<string[]>();
	/// <summary>
	/// Textures created in Start and owned by this component; OnDestroy destroys them.
	/// </summary>
	public List<Texture2D[]> fenceColorSchemesPreviews = new List<Texture2D[]>();

	ScrollView scrollView = new ScrollView();

	public delegate void ColorSchemePickedEventHandler(string[] colors, CourseDesignerColorSchemesDialog colorSchemesDialog);
	public event ColorSchemePickedEventHandler ColorSchemePickedEvent;

	public void Start() {
		foreach (string[] colorScheme in fenceColorSchemes) {
			List<Texture2D> previews = new List<Texture2D>();
			foreach (string stringColor in colorScheme) {
				previews.Add(UIUtils.TextureWithColor(ColorUtils.ColorFromString(stringColor)));
			}
			fenceColorSchemesPreviews.Add(previews.ToArray());
		}
	}

	public void OnDestroy() {
		try {
			if (fenceColorSchemesPreviews != null) {
				foreach (Texture2D[] previews in fenceColorSchemesPreviews) {
					if (previews != null)
						foreach (Texture2D texture in previews)
							Destroy(texture);
				}
			}
		}
		catch (System.Exception ex) {
			Debug.Log(ex);
		}
	}
	
	public void OnGUI () {
		
		try {
				
			float m = UIUtils.GUIScale;
			float b = UIUtils.dialogMargin;
			float w = UIUtils.dialogButtonWidth;
			float h = UIUtils.dialogButtonHeight;
			
			
			float l = 300 * m;
			float t = 59 * m;
			float width = w * 2 + b * 5;
			float height = 6 * (h+b) + 9 * b;
			dialogRect = new Rect(l, t, width, height);
			
			courseDesigner.ControlsBoxRects.Add(dialogRect);
			
			GUI.Box(dialogRect, TextManager.GetText("Color Scheme:"), UIUtils.BoxStyle);
			
			l += b;
			t += 12 * b;
			width -= 2 * b;
			height = 4 * (h+b);
			
			// One extra row of h+b is added to the content height for the "None" entry above the
			// schemes.
			scrollView.Begin(new Rect(l, t, width, height), 
			                 scrollView.scrollPosition, 
			                 new Rect(0, 0, width * 0.94f, (fenceColorSchemes.Count + 1) * (h+b)), false, false);

			
			t = 0;

			Rect buttonRect;

			
			buttonRect = new Rect(b, t, w * 1.92f, h);
			if (GUI.Button(buttonRect, "None", 
			               UIUtils.ListButtonStyle)
			    && scrollView.BlockButtonsForScroll == false
			    && ColorSchemePickedEvent != null) {

					ColorSchemePickedEvent(null, this);
			}
			t += (h+b);
			
			
			for (int i = 0; i < fenceColorSchemes.Count; i++) {

				var colors = fenceColorSchemes[i];
				var textures = fenceColorSchemesPreviews[i];

				buttonRect = new Rect(b, t, w * 1.92f, h);
				// The button itself has no text; the swatches drawn over it show the scheme.
				if (GUI.Button(buttonRect, string.Empty, 
				               UIUtils.ListButtonStyle)
				    && scrollView.BlockButtonsForScroll == false
				    && ColorSchemePickedEvent != null) {

						ColorSchemePickedEvent(colors, this);
				}


				for (int j = 0; j < textures.Length; j++)
				{
						Texture2D texture =textures[j];

						GUIStyle style = new GUIStyle(UIUtils.InvisibleButtonStyle);
						style.normal.background = texture;
						style.hover.background = texture;
						style.active.background = texture;
						style.focused.background = texture;
						// Each swatch is a square of the row height laid left to right, so a
						// scheme with 3 colours and h=30 covers buttonRect.x to buttonRect.x+90.
						GUI.Box(new Rect(buttonRect.x + j * buttonRect.height, buttonRect.y, buttonRect.height, buttonRect.height), "", style);

				}

				t += (h+b);

			}
			
			GUI.EndScrollView();

			if (GUI.Button(new Rect(dialogRect.x + dialogRect.width - w - b, dialogRect.y + dialogRect.height - h - b, w, h), TextManager.GetText("Done"), 
			               UIUtils.ButtonStyle)) {
				UIUtils.ClearKeyboardFocus();
				Destroy(this);
			}


		}
		catch (System.Exception ex) {
			Debug.Log(ex);
		}
	}
}
