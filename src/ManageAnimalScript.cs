/*
 * Previews the selected animal, or the selected rider when the game's animal type is Human, and
 * lets the player rename it, restore its original coat color, or restore its original shape when
 * its mesh is custom. LoadAnimal destroys any current preview and starts an asynchronous load. The
 * loaded object arrives later through the static preview event and is stored in animalGameObject.
 * OnGUI reads that stored object's name for every rename and restore action. When a rename
 * succeeds, the new name is written back to the navigation game params so other screens see it.
 */
using UnityEngine;
using System;

public class ManageAnimalScript : MenuScriptBase
{
	private GameObject animalGameObject;
	public Vector3 center;
	/// <summary>
	/// Status text for the last rename attempt. It is shown only for
	/// Constants.STATUS_MSG_TIME_SECONDS after renameDateTime.
	/// </summary>
	private string renameResult;
	private DateTime renameDateTime = DateTime.Now;
	private string newName = string.Empty;
	/// <summary>
	/// Decides whether the "Restore original shape" button is drawn.
	/// </summary>
	private bool animalHasCustomMesh;
	
	public override TextAnchor TitleAlignment {
		get {
			return TextAnchor.MiddleCenter;
		}
	}
	
	private void LoadAnimal ()
	{
		if (animalGameObject != null) {
			AnimalFactory.DestroyAnimal (animalGameObject);
		} 
		
		// A Human selection uses the rider name. Every other type uses the animal name.
		string animalName = (NavigationController.GameParams.SelectedAnimalTypeForGame == AnimalTypes.Human) ? NavigationController.GameParams.SelectedRiderName : NavigationController.GameParams.SelectedAnimalName;
		// Not awaited, so animalGameObject still refers to the old, destroyed object until the
		// load event fires.
		StartCoroutine (PreviewGameObjectSceneConfigurator.LoadAndSetupAnimalGameObjectForPreview (animalName, center));
		
		// Resets the text field to the loaded name, discarding any unsaved edit.
		newName = animalName;
		animalHasCustomMesh = AnimalFactory.IsMeshCustom (animalName);
	}
	
	private void HandleGameObjectLoadedForPreview (GameObject gameObject)
	{
		animalGameObject = gameObject;
	}
	
	void Start ()
	{
		base.Start ();
		
		HideZoomAndSnapshotScripts ();
		
		GameObject terrain = GameObject.Find ("Terrain/PaintCenter");
		center = terrain.transform.position;
		
		PreviewGameObjectSceneConfigurator.GameObjectLoadedForPreview += HandleGameObjectLoadedForPreview;
		if (Camera.main != null) {
			PreviewGameObjectSceneConfigurator.SetupCameraForAnimalPreview (center);
			PreviewGameObjectSceneConfigurator.SetupLightsForAnimalPreview (center);
		}
		
		LoadAnimal ();
	}
	
	void OnGUI ()
	{
		try {
			float hPosition = Screen.width * 0.025f;
			float vPosition = Screen.height * hBase;
			float buttonWidth = PointsForWidth (MenuButtonWidthType.Mini);
			// Sanitized on every frame, so characters that are invalid in XML never stay in the
			// field.
			newName = XmlUtils.SanitizeXmlString (GUI.TextField (new Rect (hPosition, vPosition, buttonWidth, UIUtils.dialogButtonHeight), newName, UIUtils.TextFieldStyleCentered));
			if (GUI.Button (new Rect (0.025f * Screen.width, 0.2f * Screen.height, buttonWidth, UIUtils.dialogButtonHeight), TextManager.GetText("Rename"), UIUtils.BreedingButtonStyle)) {
				newName = newName.Trim ();
				// Set as the default result. It is replaced only when SpritePackages.RenameAnimal
				// reports success, so an unchanged name also reports "Name already exists".
				renameResult = TextManager.GetText("Name already exists");
				if (!string.Equals (newName, animalGameObject.name)) {
					bool raceNameChanged = SpritePackages.RenameAnimal (animalGameObject, newName);
					if (raceNameChanged) {
						if (NavigationController.GameParams.SelectedAnimalTypeForGame == AnimalTypes.Human) {
							NavigationController.GameParams.SelectedRiderName = newName;
						} else {
							NavigationController.GameParams.SelectedAnimalName = newName;
						}
						animalGameObject.name = newName;
						renameResult = TextManager.GetText("Name changed");
					}
				}
				// Restarting the timer shows the result label again after each press.
				renameDateTime = DateTime.Now;
			}
			
			if (!string.IsNullOrEmpty (renameResult) && renameDateTime.AddSeconds (Constants.STATUS_MSG_TIME_SECONDS) > DateTime.Now) {
				// Placed three button heights plus a margin below the name field.
				GUI.Label (new Rect (hPosition, vPosition + UIUtils.dialogButtonHeight * 3 + UIUtils.dialogMargin, buttonWidth, UIUtils.dialogButtonHeight / 2), renameResult, UIUtils.LabelStyleStatusMessage);
			}
			if (GUI.Button (new Rect (0.025f * Screen.width, 0.55f * Screen.height, buttonWidth, UIUtils.dialogButtonHeight * 2), TextManager.GetText("Restore original\ncoat color"), UIUtils.BreedingButtonStyle)) {
				AnimalFactory.RestoreOriginalTexture (animalGameObject.name);
				// Reloads the preview so the restored texture shows. The same reload follows the
				// shape restore below.
				LoadAnimal ();
			}
			
			if (animalHasCustomMesh && GUI.Button (new Rect (0.025f * Screen.width, 0.7f * Screen.height, buttonWidth, UIUtils.dialogButtonHeight * 2), TextManager.GetText("Restore original\nshape"), UIUtils.BreedingButtonStyle)) {
				AnimalFactory.RestoreOriginalMesh (animalGameObject.name);
				LoadAnimal ();
			}
			
			if (NavigationController.CanGoBack && ShowBackIconButton ()) {
				DefaultGoBack ();
			}
		} catch (Exception ex) {
			Debug.Log (ex);
		}
	}

	void OnDestroy ()
	{
		try {
			PreviewGameObjectSceneConfigurator.GameObjectLoadedForPreview -= HandleGameObjectLoadedForPreview;
			if (animalGameObject != null)
				AnimalFactory.DestroyAnimal (animalGameObject);
			base.OnDestroy ();
		} catch (Exception ex) {
			Debug.Log (ex);
		}
	}
}
