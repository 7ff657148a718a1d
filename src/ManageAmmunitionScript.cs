/*
 * Shows a 3D preview of the ammunition item chosen for painting and lets the player restore its
 * original coat color. Start places the camera and lights at the terrain's paint center, then
 * queues the item's name. The ShowAmmunition coroutine takes names from the queue one at a time,
 * destroys the previous preview and loads the new one. The loaded object comes back through the
 * static GameObjectLoadedForPreview event rather than as a return value. OnDestroy unsubscribes
 * from that event, stops the loop and frees the preview.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ManageAmmunitionScript : MenuScriptBase
{
	/// <summary>
	/// Set only by HandleGameObjectLoadedForPreview, so it stays null until the first asynchronous
	/// load finishes.
	/// </summary>
	protected GameObject ammunitionGameObject;
	public Vector3 center;
	/// <summary>
	/// Starts at 1 so that the cleanup check in ShowAmmunition fires after 14 loads: the count
	/// reaches 15, and 15 % 15 is 0.
	/// </summary>
	private int numAmmunitionsLoaded = 1;
	private string ammunitionItemName;
	private AmmunitionInfo ammunitionInfo;
	private AmmunitionItemTypes currentAmmunitionItemType;
	
	/// <summary>
	/// Each name queued here makes ShowAmmunition replace the current preview with a freshly loaded
	/// one.
	/// </summary>
	protected Queue<string> ammunitionToShowQueue = new Queue<string> ();
	protected bool running = true;
	
	public override TextAnchor TitleAlignment {
		get {
			return TextAnchor.MiddleCenter;
		}
	}
	
	private AmmunitionItemTypes CurrentAmmunitionItemType {
		get {
			return currentAmmunitionItemType;
		}
	}
	
	void Start ()
	{
		base.Start ();
		
		GameObject terrain = GameObject.Find ("Terrain/PaintCenter");
		center = terrain.transform.position;
		
		PreviewGameObjectSceneConfigurator.GameObjectLoadedForPreview += HandleGameObjectLoadedForPreview;
		if (Camera.main != null) {
			PreviewGameObjectSceneConfigurator.SetupCameraForAmmunitionlPreview (center);
			PreviewGameObjectSceneConfigurator.SetupLightsForAmmunitionPreview (center);
		}
		
		ammunitionItemName = NavigationController.GameParams.SelectedAmmunitionItemForPaint;
		ammunitionInfo = SpritePackages.LoadAmmunitionInfo (ammunitionItemName);
		currentAmmunitionItemType = ammunitionInfo.AmmunitionItemType;
		
		// The coroutine yields before it first reads the queue, so the name enqueued on the next
		// line is still picked up one frame later.
		StartCoroutine (ShowAmmunition ());
		
		ammunitionToShowQueue.Enqueue (ammunitionItemName);
	}
	
	void OnDestroy ()
	{
		try {
			// The event is static, so without this the configurator would keep calling a handler
			// on a destroyed component.
			PreviewGameObjectSceneConfigurator.GameObjectLoadedForPreview -= HandleGameObjectLoadedForPreview;
			// Ends the while loop in ShowAmmunition at its next check.
			running = false;
			if (ammunitionGameObject != null) {
				DestroyImmediate (ammunitionGameObject);
			}
			CleanMemory ();
			base.OnDestroy ();
		} catch (Exception ex) {
			Debug.Log (ex);
		}
	}
	
	void OnGUI ()
	{
		try {
			if (ShowMenuButton (0.025f, 0.6f, MenuButtonWidthType.Mini, TextManager.GetText("Restore original\ncoat color"), 2)) {
				AmmunitionFactory.RestoreOriginalTexture (ammunitionItemName);
				// Clearing the saved materials and saving makes the reload below use the restored
				// default texture.
				ammunitionInfo.Materials = null;
				SpritePackages.SaveAmmunitionInfo (ammunitionInfo, ammunitionItemName);
				ammunitionToShowQueue.Enqueue (ammunitionItemName);
			}
		
			if (NavigationController.CanGoBack && ShowBackIconButton ()) {
				DefaultGoBack ();
			}
		} catch (Exception ex) {
			Debug.Log (ex);
		}
	}
	
	private IEnumerator ShowAmmunition ()
	{
		while (running) {
			yield return null;
			if (ammunitionToShowQueue.Count > 0) {
				if (ammunitionGameObject != null) {
					DestroyImmediate (ammunitionGameObject);
				} 
				
				string ammunitionName = ammunitionToShowQueue.Dequeue ();
				if (!string.IsNullOrEmpty (ammunitionName)) {
					// Waits for the load to finish before counting it. The new object itself
					// arrives through HandleGameObjectLoadedForPreview.
					yield return StartCoroutine (PreviewGameObjectSceneConfigurator.LoadAndSetupAmmunitionGameObjectForPreview (ammunitionName, CurrentAmmunitionItemType, center));
					numAmmunitionsLoaded++;
				}
			}
			yield return null;
		
			// Clean some memory after showing quite a few items
			if (numAmmunitionsLoaded % 15 == 0) {
				numAmmunitionsLoaded = 1;
				CleanMemory ();
			}
		}
	}
	
	private void HandleGameObjectLoadedForPreview (GameObject gameObject)
	{
		ammunitionGameObject = gameObject;
	}

	private void CleanMemory ()
	{
		// Frees assets left behind by destroyed previews, then forces a managed garbage
		// collection.
		Resources.UnloadUnusedAssets ();
		GC.Collect ();
	}
}
