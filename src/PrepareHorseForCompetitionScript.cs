/*
 * Guides the player through taking the portrait and preview photos an animal needs before a
 * competition, then hands over to the contest entry menu. The parent script is disabled while this
 * runs and re-enabled on destroy. OnGUI shows a pedigree panel whose commands attach photo-taking
 * scripts. Once both picture files exist, OnGUI adds BreedingEnterContestMenuScript and removes
 * itself on the next GUI call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PrepareHorseForCompetitionScript : MonoBehaviour
{
	public MonoBehaviour parentScript;
	public Animal animal;
	protected BreedingGameGUI gui;
	protected PedigreeGUI pedigreeGUI;
	private bool portraitPhotoRequired;
	private bool previewPhotoRequired;
	private bool redirected;
	private long currentFrameIndex;
	
	/// <summary>
	/// Each read checks the file system for the animal's saved picture; the cached fields hold the
	/// last result.
	/// </summary>
	private bool PortraitPhotoRequired {
		get {
			return !SpritePackages.FileExists(Paths.PathToCustomAnimalPortraitPicture(animal.Name));
		}
	}
	private bool PreviewPhotoRequired {
		get {
			return !SpritePackages.FileExists(Paths.PathToCustomAnimalPreviewPicture(animal.Name));
		}
	}
	
	// Use this for initialization
	void Start () {
		useGUILayout = false;
		gui = new BreedingGameGUI();
		this.portraitPhotoRequired = PortraitPhotoRequired;
		this.previewPhotoRequired = PreviewPhotoRequired;
		// Fills a missing pedigree owner name with the logged-in user name and saves the pedigree.
		if (string.IsNullOrEmpty(animal.GetPedigree().ownerName) && !string.IsNullOrEmpty(ApiClient.UserName)) {
			animal.GetPedigree().ownerName = ApiClient.UserName;
			SpritePackages.SaveAnimalPedigree(animal.GetPedigree(), animal.Name);
		}
		
		if(parentScript != null){
			parentScript.enabled = false;
		}
	}
	
	/// <summary>
	/// AddComponent calls OnEnable before the caller can assign animal, hence the null check; on
	/// re-enable the pedigree panel is rebuilt and the photo flags refreshed.
	/// </summary>
	void OnEnable() {
		if (pedigreeGUI != null) {
			GameObject.Destroy(pedigreeGUI);
			this.pedigreeGUI = null;
		}
		if (this.animal != null) {
			this.portraitPhotoRequired = PortraitPhotoRequired;
			this.previewPhotoRequired = PreviewPhotoRequired;
		}
	}
	
	void OnDestroy() {
		if (pedigreeGUI != null) {
			GameObject.Destroy(pedigreeGUI);
			this.pedigreeGUI = null;
		}
		if (parentScript != null) {
			parentScript.enabled = true;
		}
	}
	
	void OnGUI() {
		try {
			this.currentFrameIndex++;
			// OnGUI runs several times per frame, so this re-checks the files every 50 GUI calls,
			// not every 50 frames.
			if (this.currentFrameIndex % 50 == 0 && this.animal != null) {
				this.portraitPhotoRequired = PortraitPhotoRequired;
				this.previewPhotoRequired = PreviewPhotoRequired;
			}			
			// Clearing parentScript before destroying stops OnDestroy from re-enabling it, since
			// the contest menu script now holds it.
			if (this.redirected) {
				parentScript = null;
				GameObject.Destroy(this);
				return;
			}			
			 
			if (!this.portraitPhotoRequired && !this.previewPhotoRequired) {
				NavigationController.GameParams.SelectedAnimalName = animal.Name;
				BreedingEnterContestMenuScript script = gameObject.AddComponent<BreedingEnterContestMenuScript>();
				script.parentScript = this.parentScript;
				this.redirected = true;
				return;
			}
			gui.ShowHint(animal.Name + TextManager.GetText(": Take pictures of me for the horse show.\nNext: Enter competition!"));
			var command = BreedingMenuCommand.None;
			
			// Uses the live file checks rather than the cached flags.
			if (this.PortraitPhotoRequired || this.PreviewPhotoRequired) {
				if (pedigreeGUI == null) {
					pedigreeGUI = gameObject.AddComponent<PedigreeGUI>();
					pedigreeGUI.pedigree = animal.GetPedigree();
				}
			}
			
			if (pedigreeGUI != null) {
				List<Rect> buttons;
				command = pedigreeGUI.Draw(out buttons, 0.12f * Screen.height);
			}
			
			switch (command) {
				case BreedingMenuCommand.TakePortraitPhoto:
					var takePortraitPhotoScript = gameObject.AddComponent<TakeAnimalPhotoScript>();
					takePortraitPhotoScript.animalGameObject = animal.gameObject;
					takePortraitPhotoScript.takeAnimalPhotoMode = TakeAnimalPhotoScript.TakeAnimalPhotoMode.Portrait;
					takePortraitPhotoScript.parentScript = this;
					break;
				case BreedingMenuCommand.TakePreviewPhoto:
					var takePreviewPhotoScript = gameObject.AddComponent<TakeAnimalPhotoScript>();
					takePreviewPhotoScript.animalGameObject = animal.gameObject;
					takePreviewPhotoScript.takeAnimalPhotoMode = TakeAnimalPhotoScript.TakeAnimalPhotoMode.Preview;
					takePreviewPhotoScript.parentScript = this;
					break;
				case BreedingMenuCommand.HideDialog:
					// Destroying this runs OnDestroy, which re-enables the parent script.
					GameObject.Destroy(this);
					break;
			}
			
		} catch (Exception exc) {
			Debug.Log(exc);
		}
	}
}
