/*
 * Shows an animal's pedigree certificate as an immediate-mode GUI dialog and reports which click
 * the user made. Start loads the background, the animal photos and a grey fallback, then sets the
 * flag that lets Draw run. Draw must be called from an OnGUI pass each frame; it lays out every
 * label, button and photo inside one group and returns a BreedingMenuCommand for the caller to act
 * on. Draw also fills a list of screen rects that the dialog occupies, for touch handling.
 * OnDestroy releases the textures this component created or was told to own.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// This class is used to display the pedigree of a horse / animal
/// </summary>
public class PedigreeGUI : MonoBehaviour {
	public Pedigree pedigree;
	public bool solidBackground;
	public bool showsCloseButton = true;
	/// <summary>
	/// When false, OnDestroy leaves the portrait and preview textures alone, so a caller can pass
	/// in textures it still needs elsewhere.
	/// </summary>
	public bool destroyPortraitAndPreviewTexturesOnDestroy = true;
	public bool showsMakeSportHorseButton;
	private Texture2D background;
	public Texture2D currentAnimalPortraitPhoto;
	public Texture2D currentAnimalPreviewPhoto;
	private Texture2D notFoundPhoto;
	private Texture2D tapToAddPhotoTexture;
	/// <summary>
	/// Set at the end of Start and cleared in OnDestroy; until then Draw draws nothing and returns
	/// None.
	/// </summary>
	private bool initialized;
	
	/// <summary>
	/// initialize textures and assets
	/// </summary>
	private void Start() {
		// Resources.Load textures are not destroyed in OnDestroy, unlike the textures created or
		// loaded for the animal.
		background = solidBackground ? (Texture2D)Resources.Load("GUI/PedigreeNoAlpha") : (Texture2D)Resources.Load("GUI/Pedigree");
		// Photos already assigned before Start are kept; only missing ones are loaded by pedigree
		// name, and any exception (including a null pedigree) is logged so the fallback below
		// still runs.
		try {
			// try to load the animal photos
			if (currentAnimalPortraitPhoto == null)
				currentAnimalPortraitPhoto = AnimalFactory.LoadAnimalPortraitPicture(pedigree.name, true);
			if (currentAnimalPreviewPhoto == null)
				currentAnimalPreviewPhoto = AnimalFactory.LoadAnimalPreviewPicture(pedigree.name, true);
		} catch (Exception ex) {
			Debug.Log(ex);
		}
		// The 2x2 grey texture is only created when at least one photo is missing; Draw shows it
		// in place of that photo.
		if (currentAnimalPortraitPhoto == null || currentAnimalPreviewPhoto == null) {
			// fallback to not found grey image
			notFoundPhoto = new Texture2D(2, 2, TextureFormat.RGB24, false);
			PaintUtils.Paint(notFoundPhoto, new Color(0.7f, 0.7f, 0.7f, 1));
		}
		if (tapToAddPhotoTexture == null)
			tapToAddPhotoTexture = (Texture2D)Resources.Load("GUI/BreedingGUISkin/AddPhoto");
		initialized = true;
	}
	
	/// <summary>
	/// used to destroy the textures we created in Start()
	/// </summary>
	private void OnDestroy() {
		// Cleared first so a Draw call during teardown returns None instead of drawing destroyed
		// textures.
		initialized = false;
		if (destroyPortraitAndPreviewTexturesOnDestroy) {
			if (currentAnimalPortraitPhoto != null) {
				Destroy(currentAnimalPortraitPhoto);
				currentAnimalPortraitPhoto = null;
			}
			if (currentAnimalPreviewPhoto != null) {
				Destroy(currentAnimalPreviewPhoto);
				currentAnimalPreviewPhoto = null;
			}
		}
		// Always destroyed when present because Start created it here with new Texture2D.
		if (notFoundPhoto != null) {
			Destroy(notFoundPhoto);
			notFoundPhoto = null;
		}
	}

	/// <summary>
	/// display the animal pedigree GUI in the center of the screen (separate invisible and touchable rectangle)
	/// </summary>
	/// <param name="controlsBoxRects">controls box rects</param>
	/// <returns>a BreedingMenuCommand, equals BreedingMenu.None constant if nothing is to be done</returns>
	public BreedingMenuCommand Draw(out List<Rect> controlsBoxRects) {
		// Same as the other overload with no vertical offset for the dialog.
		return Draw(out controlsBoxRects, 0);
	}

	/// <summary>
	/// display the animal pedigree GUI in the center of the screen (separate invisible and touchable rectangle)
	/// </summary>
	/// <param name="controlsBoxRects">controls box rects</param>
	/// <returns>a BreedingMenuCommand, equals BreedingMenu.None constant if nothing is to be done</returns>
	public BreedingMenuCommand Draw(out List<Rect> controlsBoxRects, float topY) {
		// Created before the initialized check, so the caller always gets a non-null list, empty
		// when nothing was drawn.
		controlsBoxRects = new List<Rect>();
		if (!initialized)
			return BreedingMenuCommand.None;
		try {
			// Worked example with GUIScale 1 and dialogMargin 5: width 400, height 266.7, x0 40,
			// buttonWidth (400 - 80) / 3 = 106.7, so the three info columns fill the space between
			// the two x0 margins.
			float width = 400 * UIUtils.GUIScale;
			float height = width / 1.5f;
			float dialogMargin = UIUtils.dialogMargin;
			float x0 = dialogMargin * 8;
			float x1 = dialogMargin * 5;
			float y = x1;
			float buttonWidth = (width - 2 * x0) / 3f;
			float buttonHeight = UIUtils.dialogButtonHeight / 2;
			float smallIconDimension = UIUtils.IconButtonWidthHeight * 0.75f;
			// Keeps the "tap to add" icon's aspect ratio at the small icon width.
			float tapToAddHeight = 1f * tapToAddPhotoTexture.height / tapToAddPhotoTexture.width * smallIconDimension;
			// Centred horizontally; the top edge sits just above the bottom icon area but is
			// clamped to at most a third of the screen down. Example: screen height 900, icon 100,
			// dialog height 266.7 gives 900 - 180 - 266.7 = 453.3, clamped to 300, then topY is
			// added.
			Rect pedigreeRect = new Rect((Screen.width - width) / 2, Mathf.Clamp(Screen.height - 1.8f * UIUtils.IconButtonWidthHeight - height, 0, Screen.height / 3) + topY, width, height);
			GUI.BeginGroup(pedigreeRect);
			// Any return inside this try still runs the finally, so BeginGroup and EndGroup stay
			// balanced; an early return also skips adding rects to controlsBoxRects for that
			// frame.
			try {
				// draw background
				GUI.DrawTexture(new Rect(0, 0, pedigreeRect.width, pedigreeRect.height), background);
				// create styles
				GUIStyle SmallLabel = new GUIStyle(UIUtils.LabelStyleSmallHint);
				SmallLabel.fontSize = Mathf.RoundToInt(SmallLabel.fontSize * 1.3f);
				SmallLabel.normal.textColor = new Color(1, 0.5f, 0, 1);
				SmallLabel.alignment = TextAnchor.MiddleLeft;
				GUIStyle LargeLabel = new GUIStyle(UIUtils.LabelStyleCentered);
				LargeLabel.fontSize = Mathf.RoundToInt(LargeLabel.fontSize * 1.7f);
				LargeLabel.fontStyle = FontStyle.Bold;
				LargeLabel.normal.textColor = new Color(1, 0.5f, 0, 1);
				GUIStyle BlueLabel = new GUIStyle(UIUtils.LabelStyleCentered);
				BlueLabel.fontSize = Mathf.RoundToInt(BlueLabel.fontSize * 1.3f);
				BlueLabel.normal.textColor = new Color(0, 0, 0.6f, 1);
				GUIStyle CertificateOfPedigree = new GUIStyle(UIUtils.LabelStyleCentered);
				CertificateOfPedigree.fontSize = Mathf.RoundToInt(CertificateOfPedigree.fontSize * 1.1f);
				CertificateOfPedigree.normal.textColor = new Color(1, 0.5f, 0, 1);
				GUIStyle ButtonLabel = new GUIStyle(UIUtils.ButtonSquareStyle);
				ButtonLabel.alignment = TextAnchor.MiddleCenter;
				ButtonLabel.fontSize = Mathf.RoundToInt(ButtonLabel.fontSize * 0.8f);
				ButtonLabel.normal.textColor = new Color(1, 0.5f, 0, 1);
				GUIStyle BlueButtonLabel = new GUIStyle(UIUtils.ButtonSquareStyle);
				BlueButtonLabel.alignment = TextAnchor.MiddleCenter;
				BlueButtonLabel.fontSize = Mathf.RoundToInt(BlueButtonLabel.fontSize * 0.8f);
				BlueButtonLabel.normal.textColor = new Color(0, 0, 0.6f, 1);
				GUIStyle ButtonLabelCenteredComponents = new GUIStyle(UIUtils.LabelStyleCentered);
				ButtonLabelCenteredComponents.alignment = TextAnchor.MiddleCenter;
				ButtonLabelCenteredComponents.fontSize = ButtonLabel.fontSize;
				ButtonLabelCenteredComponents.normal.textColor = new Color(1, 0.5f, 0, 1);
				GUIStyle BlueButtonLabelCenteredComponents = new GUIStyle(UIUtils.LabelStyleCentered);
				BlueButtonLabelCenteredComponents.alignment = TextAnchor.MiddleCenter;
				BlueButtonLabelCenteredComponents.fontSize = ButtonLabel.fontSize;
				BlueButtonLabelCenteredComponents.normal.textColor = new Color(0, 0, 0.6f, 1);
				// Styles above are rebuilt from the UIUtils base styles on every call. The breed
				// title is a clickable label: the custom breed if set, otherwise the enum name
				// with spaces added, upper-cased.
				if (GUI.Button(new Rect(2 * x0, y, width - 4 * x0, buttonHeight * 2), (string.IsNullOrEmpty(pedigree.customAnimalBreed) 
				                                                                       ? UIUtils.AddSpacesToSentence(pedigree.animalBreed.ToString(), true)
				                                                                       : pedigree.customAnimalBreed).ToUpper(), LargeLabel)) {
					return BreedingMenuCommand.Customize;
				}
				y += buttonHeight * 1.4f;
				GUI.Label(new Rect(2 * x0, y, width - 4 * x0, buttonHeight * 2), "CERTIFICATE OF PEDIGREE", CertificateOfPedigree);
				// The sport-horse label and the make-sport-horse button share the same rect at the
				// right of the certificate line; at most one of them is drawn.
				float y0 = y + buttonHeight * 0.45f;
				Rect tmpRect = new Rect(x0 + buttonWidth * 2.35f, y0, buttonWidth * 0.6f, buttonHeight);
				if (pedigree.sportHorse)
					GUI.Label(tmpRect, "Sport Horse", BlueButtonLabel);
				if (showsMakeSportHorseButton && !pedigree.sportHorse) {
					GUIStyle SmallButtonLabel = new GUIStyle(UIUtils.BreedingButtonStyle);
					SmallButtonLabel.fontSize = Mathf.RoundToInt(SmallButtonLabel.fontSize * 0.7f);
					if (GUI.Button(tmpRect, "Make Sport Horse", SmallButtonLabel)) {
						return BreedingMenuCommand.MakeSportHorse;
					}
				}
				y += buttonHeight * 1.4f;
				if (GUI.Button(new Rect(2 * x0, y, width - 4 * x0, buttonHeight * 2), pedigree.name, BlueLabel)) {
					return BreedingMenuCommand.Customize;
				}
				y += buttonHeight * 2;
				// Square portrait; with width 400 and x0 40, photoHeight = 300 / 2.78 = 108.
				float photoHeight = (width - 2.5f * x0) / 2.7777777f;
				float photoWidth = photoHeight;
				Rect portraitPhotoRect = new Rect(x0, y, photoWidth, photoHeight);
				// The invisible button is placed before the texture so the whole photo area is
				// clickable; the texture drawn over it does not take input.
				if (GUI.Button(portraitPhotoRect, string.Empty, UIUtils.InvisibleButtonStyle)) {
					return BreedingMenuCommand.TakePortraitPhoto;
				}
				bool portraitPhotoFound = (currentAnimalPortraitPhoto != null);
				GUI.DrawTexture(portraitPhotoRect, portraitPhotoFound ? currentAnimalPortraitPhoto : notFoundPhoto);
				if (!portraitPhotoFound)
					GUI.DrawTexture(new Rect(portraitPhotoRect.center.x - smallIconDimension / 2, portraitPhotoRect.center.y - tapToAddHeight / 2, smallIconDimension, tapToAddHeight), tapToAddPhotoTexture, ScaleMode.ScaleToFit);
				// Preview starts 0.25 * x0 after the portrait and fills the rest up to a right
				// margin of x0: 1.25 * x0 + photoWidth + previewPhotoWidth = width - x0.
				float previewPhotoWidth = width - photoWidth - 2.25f * x0;
				Rect previewPhotoRect = new Rect(1.25f * x0 + photoWidth, y, previewPhotoWidth, photoHeight);
				if (GUI.Button(previewPhotoRect, string.Empty, UIUtils.InvisibleButtonStyle)) {
					return BreedingMenuCommand.TakePreviewPhoto;
				}
				bool previewPhotoFound = (currentAnimalPreviewPhoto != null);
				GUI.DrawTexture(previewPhotoRect, previewPhotoFound ? currentAnimalPreviewPhoto : notFoundPhoto);
				if (!previewPhotoFound)
					GUI.DrawTexture(new Rect(previewPhotoRect.center.x - smallIconDimension / 2, previewPhotoRect.center.y - tapToAddHeight / 2, smallIconDimension, tapToAddHeight), tapToAddPhotoTexture, ScaleMode.ScaleToFit);
				// The info grid below uses three columns of buttonWidth starting at x0; label and
				// value pairs split a column into halves.
				y += photoHeight + buttonHeight / 2;
				GUI.Label(new Rect(x0, y, buttonWidth / 2, buttonHeight), "DATE FOALED", ButtonLabel);
				GUI.Label(new Rect(x0 + buttonWidth / 2, y, buttonWidth / 2, buttonHeight), UIUtils.StringFromDateDayMonthOnly(pedigree.foaled), ButtonLabelCenteredComponents);
				GUI.Label(new Rect(x0 + buttonWidth, y, buttonWidth / 2, buttonHeight), "COLOR", ButtonLabel);
				GUI.Label(new Rect(x0 + 1.5f * buttonWidth, y, buttonWidth / 2, buttonHeight), pedigree.color, ButtonLabel);
				GUI.Label(new Rect(x0 + 2 * buttonWidth, y, buttonWidth, buttonHeight), "BREEDED BY", ButtonLabel);
				y += buttonHeight;
				GUI.Label(new Rect(x0, y, buttonWidth / 2, buttonHeight), "AGE", ButtonLabel);
				GUI.Label(new Rect(x0 + buttonWidth / 2, y, buttonWidth / 2, buttonHeight), string.Empty, ButtonLabel);
				// The age value rect is widened by 0.15 * buttonWidth on each side so a longer age
				// string fits over the empty label drawn before it.
				GUI.Label(new Rect(x0 + buttonWidth / 2 - 0.15f * buttonWidth, y, buttonWidth / 2 + 0.3f * buttonWidth, buttonHeight), DateUtils.YMDHStringFromYears(pedigree.age), BlueButtonLabelCenteredComponents);
				GUI.Label(new Rect(x0 + buttonWidth, y, buttonWidth / 2, buttonHeight), "GENDER", ButtonLabel);
				GUI.Label(new Rect(x0 + 1.5f * buttonWidth, y, buttonWidth / 2, buttonHeight), genderString(pedigree), BlueButtonLabel);
				GUI.Label(new Rect(x0 + 2 * buttonWidth, y, buttonWidth, buttonHeight), !string.IsNullOrEmpty(pedigree.breededBy) ? pedigree.breededBy : string.Empty, BlueButtonLabel);
				y += buttonHeight;
				GUI.Label(new Rect(x0, y, buttonWidth, buttonHeight), "SIRE", ButtonLabel);
				GUI.Label(new Rect(x0 + buttonWidth, y, buttonWidth, buttonHeight), "DAM", ButtonLabel);
				GUI.Label(new Rect(x0 + 2 * buttonWidth, y, buttonWidth, buttonHeight), "OWNER", ButtonLabel);
				y += buttonHeight;
				// A missing father or mother pedigree shows an empty cell.
				GUI.Label(new Rect(x0, y, buttonWidth, buttonHeight), pedigree.fatherPedigree == null ? string.Empty : pedigree.fatherPedigree.name, BlueButtonLabel);
				GUI.Label(new Rect(x0 + buttonWidth, y, buttonWidth, buttonHeight), pedigree.motherPedigree == null ? string.Empty : pedigree.motherPedigree.name, BlueButtonLabel);
				GUI.Label(new Rect(x0 + 2 * buttonWidth, y, buttonWidth, buttonHeight), pedigree.ownerName, BlueButtonLabel);
			}
			catch (Exception ex) {
				// Drawing errors are logged and swallowed so one bad field does not stop the
				// dialog from closing its group.
				Debug.Log(ex);
			}
			finally {
				GUI.EndGroup();
			}
			// rect for touch handling
			controlsBoxRects.Add(pedigreeRect);
			// check close button
			if (showsCloseButton) {
				Rect closeButtonRect;
				if (UIUtils.CloseButton(pedigreeRect.xMax, pedigreeRect.yMin, out closeButtonRect)) {
					return BreedingMenuCommand.HideDialog;
				}
				// The close button's touch rect is three times its size in each direction, centred
				// on the button, so it is easier to hit.
				controlsBoxRects.Add(new Rect(closeButtonRect.x - closeButtonRect.width, closeButtonRect.y - closeButtonRect.height, closeButtonRect.width * 3f, closeButtonRect.height * 3f));
			}
		}
		catch (Exception ex) {
			Debug.Log(ex);
		}
		// Also returned after a logged exception, so callers cannot tell a failure from no click.
		return BreedingMenuCommand.None;
	}
	
	/// <summary>
	/// Converts the pedigree gender into a string
	/// </summary>
	/// <param name="pedigree">the pedigree of animal</param>
	/// <returns>string that indicates the gender of animal</returns>
	private string genderString(Pedigree pedigree) {
		string result = string.Empty;
		// Age strictly above 3.5 gives the adult names; 3.5 itself gives Colt or Filly. Any gender
		// other than Male gets the female name.
		if (pedigree.age > 3.5f) {
			if (pedigree.gender == Gender.Male)
				result = "Stallion";
			else
				result = "Mare";
		} else {
			if (pedigree.gender == Gender.Male)
				result = "Colt";
			else
				result = "Filly";
		}
		return result;
	}
}
