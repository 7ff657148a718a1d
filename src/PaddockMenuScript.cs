/*
 * Shows the paddock menu for the current herd animal and turns each button press into a mode
 * change: pedigree dialog, feed and groom, show jumping, mounting or dismounting, or simply
 * staying. The animal name comes from the navigation parameters in Update and is then replaced
 * whenever the PickAnimal event reports a tapped animal; each draw looks the animal up again by
 * that name. Most buttons hide the menu and start EnableOtherGameControls, which ensures a
 * PaddockGameController on "Game" and re-enables grooming while groomingMode is set. Opening the
 * pedigree dialog minimizes the animal's controls and remembers their earlier state, so closing
 * the dialog, or coming back from a photo through OnEnable, can restore it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


	public class PaddockMenuScript : GameMenuScript
	{
		PickAnimal pickAnimal;
		/// <summary>
		/// Set when the show jumping button is pressed so that repeated presses cannot start
		/// navigation twice; nothing clears it.
		/// </summary>
		bool selected = false;
		protected string selectedAnimalName;
		/// <summary>
		/// True while feed and groom is active; it picks the label of the second button and makes
		/// EnableOtherGameControls add the grooming script again. Every other button clears it.
		/// </summary>
		bool groomingMode = false;
		/// <summary>
		/// Non-null while the pedigree dialog is open; OnGUI then draws through it and keeps the
		/// menu buttons hidden.
		/// </summary>
		private PedigreeGUI pedigreeGUI;
		/// <summary>
		/// Minimized state of the animal's controls captured when the pedigree dialog opens;
		/// RestoreControlsMinimized un-minimizes only when this was false, so controls that were
		/// already minimized stay minimized.
		/// </summary>
		private bool controlsWereMinimized;
		/// <summary>
		/// The animal whose controls are restored when the photo script enables this menu again.
		/// </summary>
		private Animal animalToRestoreAfterPhoto;

		// Use this for initialization
		void Start ()
		{
			base.Start();
		}

		public override bool BackButtonEnabled {get {return true;}}

	void OnDestroy()
	{
		try {
			// Removes the handler so that tapping an animal no longer calls into this destroyed
			// menu.
			if(pickAnimal != null)
			{
				pickAnimal.AnimalSelectedEventHandler -= HandlePickAnimalAnimalSelectedEventHandler;
			}
		}
		catch(Exception e)
		{
			Debug.Log(e);
		}
		base.OnDestroy ();
	}

	protected void OnGUI()
	{
		try {
			base.OnGUI();
			
			// otherDialogsRects is filled by the dialog's Draw and set to null when no dialog is
			// open.
			if(pedigreeGUI != null)
			{
				showMenuButtons = false;
				
				Animal selectedAnimal = HerdFactory.GetHerdAnimal(selectedAnimalName);
				// If the animal can no longer be found, the dialog is not drawn this frame but
				// stays open.
				if(selectedAnimal != null)
				{
					BreedingMenuCommand command = pedigreeGUI.Draw(out otherDialogsRects);
					switch (command)
					{
					// Photo commands close the dialog and hand the animal's object to a
					// TakeAnimalPhotoScript on this object. The controls are not restored here;
					// the animal is kept for OnEnable instead.
					case BreedingMenuCommand.TakePortraitPhoto:
						if(pedigreeGUI != null)
						{
							GameObject.Destroy(pedigreeGUI);
							pedigreeGUI = null;
						}
						animalToRestoreAfterPhoto = selectedAnimal;
						TakeAnimalPhotoScript takePortraitPhotoScript = gameObject.AddComponent<TakeAnimalPhotoScript>();
						takePortraitPhotoScript.animalGameObject = selectedAnimal.gameObject;
						takePortraitPhotoScript.takeAnimalPhotoMode = TakeAnimalPhotoScript.TakeAnimalPhotoMode.Portrait;
						takePortraitPhotoScript.parentScript = this;
						break;
					case BreedingMenuCommand.TakePreviewPhoto:
						if(pedigreeGUI != null)
						{
							GameObject.Destroy(pedigreeGUI);
							pedigreeGUI = null;
						}
						animalToRestoreAfterPhoto = selectedAnimal;
						TakeAnimalPhotoScript takePreviewPhotoScript = gameObject.AddComponent<TakeAnimalPhotoScript>();
						takePreviewPhotoScript.animalGameObject = selectedAnimal.gameObject;
						takePreviewPhotoScript.takeAnimalPhotoMode = TakeAnimalPhotoScript.TakeAnimalPhotoMode.Preview;
						takePreviewPhotoScript.parentScript = this;
						break;
					// Closing the dialog restores the controls straight away, because no other
					// script takes over.
					case BreedingMenuCommand.HideDialog:
						GameObject.Destroy(pedigreeGUI);
						pedigreeGUI = null;
						RestoreControlsMinimized(selectedAnimal);
						command = BreedingMenuCommand.None;
						break;
					}
				}
			}
			else
			{
				otherDialogsRects = null;
			}
		}
		catch(Exception e)
		{
			Debug.Log(e);
		}
	}
	
	override protected void DrawGameMenuButtons()
	{
		try {
			bool selectedAnimalIsMounted = false;

			Animal selectedAnimal = HerdFactory.GetHerdAnimal(selectedAnimalName);
			if(selectedAnimal != null)
			{
				selectedAnimalIsMounted = selectedAnimal.IsMounted;

				// Pedigree Button
				if(ShowMenuButton (0.482f, MenuButtonWidthType.Short, TextManager.GetText ("Pedigree")))
				{
					// Pressing Pedigree while a dialog is open replaces it. The old dialog's
					// restore runs first, so the state captured below is the restored one and not
					// the minimized state the old dialog set.
					if(pedigreeGUI != null)
					{
						GameObject.Destroy(pedigreeGUI);
						pedigreeGUI = null;

						RestoreControlsMinimized(selectedAnimal);
					}

					pedigreeGUI = gameObject.AddComponent<PedigreeGUI>();
					pedigreeGUI.pedigree = selectedAnimal.GetPedigree();

					if(selectedAnimal.gameObject != null)
					{
						ControlsScript controlsScript = selectedAnimal.gameObject.GetComponent<ControlsScript>();
						if(controlsScript != null)
						{
							controlsWereMinimized = controlsScript.minimized;
							controlsScript.minimized = true;
						}
					}

					groomingMode = false;
					GameMenuScript.showMenuButtons = false;
					// Re-selects the animal, then rebuilds the game controls over the next frames.
					HerdFactory.SelectAnimalAsync(selectedAnimalName, this, true);
					StartCoroutine(EnableOtherGameControls());
				}
				
				// Feed and Groom
				if(groomingMode)
				{
					if(ShowMenuButton (0.564f, MenuButtonWidthType.Short, TextManager.GetText ("End feed and groom")))
					{
						groomingMode = false;
						DisableFeedAndGrooming();
						GameMenuScript.showMenuButtons = false;
						HerdFactory.SelectAnimalAsync(selectedAnimalName, this, true);
						StartCoroutine(EnableOtherGameControls());
					}
				}
				else
				{
					// The animal name is appended directly, so the translated text has to carry
					// its own trailing space.
					if(ShowMenuButton (0.564f, MenuButtonWidthType.Short, TextManager.GetText ("Feed and groom ") + selectedAnimalName))
					{
						groomingMode = true;
						EnableFeedAndGrooming ();
						GameMenuScript.showMenuButtons = false;
						StartCoroutine(EnableOtherGameControls());
					}
				}
				
				// Play Showjumping
				if(ShowMenuButton (0.646f, MenuButtonWidthType.Short, TextManager.GetText ("Play Show Jumping with ") + selectedAnimalName))
				{
					groomingMode = false;
					if(!selected)
					{
						selected = true;
						NavigationController.GameParams.SelectedGameType = GameTypes.Jumping;
						NavigationController.GameParams.LoadCourseDesignForSelectedGameType();
						NavigationController.GameParams.SelectedAnimalName = selectedAnimalName;
						
						GameMenuScript.showMenuButtons = false;
						DisableOtherGameControls();
						NavigationController.GoNext(0);
						// Navigation has already begun, so the menu removes itself at once and
						// draws nothing more.
						DestroyImmediate(this);
					}
				}
				
				if(selectedAnimalIsMounted)
				{
					if(ShowMenuButton (0.72800004f, MenuButtonWidthType.Short, TextManager.GetText ("Dismount ") + selectedAnimalName))
					{
						groomingMode = false;
						StartCoroutine(DismountAllHerdAnimals());
						GameMenuScript.showMenuButtons = false;
						StartCoroutine(EnableOtherGameControls());
					}
				}
				else
				{
					if(ShowMenuButton (0.72800004f, MenuButtonWidthType.Short, TextManager.GetText ("Ride in Paddock")))
					{
						groomingMode = false;
						// Mounting runs as a coroutine over several frames, while the herd leader
						// and the selection change immediately.
						StartCoroutine(MountSelectedAnimal());
						HerdFactory.MakeHerdLeader(AnimalTypes.Horse, selectedAnimalName);
						HerdFactory.SelectAnimalAsync(selectedAnimalName, this, true);
						
						GameMenuScript.showMenuButtons = false;
						StartCoroutine(EnableOtherGameControls());
					}
				}
				
				if(ShowMenuButton (0.81000006f, MenuButtonWidthType.Short, TextManager.GetText ("Stay in Paddock")))
				{
					groomingMode = false;
					GameMenuScript.showMenuButtons = false;
					HerdFactory.SelectAnimalAsync(selectedAnimalName, this, true);
					StartCoroutine(EnableOtherGameControls());
				}
			}
		}
		catch(Exception e)
		{
			Debug.Log(e);
		}
	}
	
	IEnumerator MountSelectedAnimal()
	{		
		// Dismounts every herd animal first, then removes any rider object left in the scene under
		// the selected rider's name. It then dismounts the chosen animal before equipping and
		// mounting it.
		yield return StartCoroutine(HerdFactory.DismountAllHerdAnimals(this));

		// Make sure that any dismouted rider is destroyed
		GameObject fallenRider = GameObject.Find(NavigationController.GameParams.SelectedRiderName);
		if(fallenRider != null)
			UnityEngine.Object.DestroyImmediate(fallenRider);

		yield return StartCoroutine(HerdFactory.DismountHerdAnimal(selectedAnimalName));

		GameParameters gameParameters = NavigationController.GameParams;	
		// A helmet is used unless the rider's breed is Cowboy and a hat is chosen, or a hat is
		// chosen with no helmet; with no rider name it stays true. Example: helmet empty and hat
		// set gives the hat; bridle empty passes the halter instead.
		bool useHelmet = true;
		if(!string.IsNullOrEmpty(gameParameters.SelectedRiderName))
		{
			Pedigree riderPedigree = SpritePackages.LoadAnimalPedigree(gameParameters.SelectedRiderName);
			if(riderPedigree.animalBreed == AnimalBreeds.Cowboy && !string.IsNullOrEmpty(gameParameters.SelectedHatName))
				useHelmet = false;
			if(string.IsNullOrEmpty(gameParameters.SelectedHelmetName) && !string.IsNullOrEmpty(gameParameters.SelectedHatName))
				useHelmet = false;
		}
		yield return StartCoroutine(HerdFactory.AmmunitionAndMountHerdAnimal(selectedAnimalName, gameParameters.SelectedRiderName, useHelmet?gameParameters.SelectedHelmetName:gameParameters.SelectedHatName, string.IsNullOrEmpty(gameParameters.SelectedBridleName)?gameParameters.SelectedHalterName:gameParameters.SelectedBridleName, gameParameters.SelectedSaddleName, gameParameters.SelectedBootsName));
	}

	IEnumerator DismountAllHerdAnimals()
	{		
		yield return StartCoroutine(HerdFactory.DismountAllHerdAnimals(this));
		// Waits a frame after dismounting before re-selecting the animal.
		yield return null;
		HerdFactory.SelectAnimalAsync(selectedAnimalName, this, true);
		yield return null;
	}

		protected void Update()
		{
			// Falls back to the animal in the navigation parameters until a name is known; later
			// taps overwrite it through the event.
			if(string.IsNullOrEmpty(selectedAnimalName))
			{
				selectedAnimalName = NavigationController.GameParams.SelectedAnimalName;
			}

			
			// Searches every frame until a PickAnimal exists, then subscribes once; OnDestroy
			// removes the handler again.
			if(pickAnimal == null)
			{
				pickAnimal = (PickAnimal) FindObjectOfType(typeof(PickAnimal));
				if(pickAnimal != null)
				{
					pickAnimal.AnimalSelectedEventHandler += HandlePickAnimalAnimalSelectedEventHandler;
				}
			}
		}

		void HandlePickAnimalAnimalSelectedEventHandler(string name)
		{
			// Empty names are ignored, so the current selection stays.
			if(!string.IsNullOrEmpty(name))
			{
				selectedAnimalName = name;
			}
		}

		public override void DoGameOverActions()
		{
		}

		void OnEnable()
		{
			// The reference is cleared after restoring, so later enables do nothing.
			if(animalToRestoreAfterPhoto != null)
			{
				RestoreControlsMinimized(animalToRestoreAfterPhoto);
				animalToRestoreAfterPhoto = null;
			}
		}

		private void RestoreControlsMinimized(Animal animal)
		{
			// Only ever un-minimizes, and only when the controls were not minimized before the
			// dialog opened.
			if(!controlsWereMinimized && animal.gameObject != null)
			{
				ControlsScript controlsScript = animal.gameObject.GetComponent<ControlsScript>();
				if(controlsScript != null)
					controlsScript.minimized = false;
			}
		}

		public override IEnumerator EnableOtherGameControls()
		{
			yield return null;
			// Frames are yielded between steps. The controller is added only when missing, so
			// repeated calls add no duplicates; grooming is restored only while its mode is still
			// set.
			if(GameObject.Find ("Game").GetComponent<PaddockGameController>() == null)
				GameObject.Find ("Game").AddComponent<PaddockGameController>();
			yield return null;
			if(groomingMode) {
				EnableFeedAndGrooming();
			}
			yield return null;
			DefaultEnableOtherGameControls();
			yield return null;
		}
		
		public override void DisableOtherGameControls()
		{
			DisableFeedAndGrooming();
			DefaultDisableOtherGameControls();
		}
		
		void EnableFeedAndGrooming ()
		{
			// Minimizes the selected animal's controls and adds a grooming script to the main
			// camera only if none exists. DisableFeedAndGrooming undoes both, and it un-minimizes
			// whatever the earlier state was.
			GameObject selectedAnimal = HerdFactory.GetSelectedAnimal();
			if(selectedAnimal != null)
			{
				ControlsScript controlsScript = selectedAnimal.GetComponent<ControlsScript>();
				if(controlsScript != null)
				{
					controlsScript.minimized = true;
				}
			}

			if(Camera.main.gameObject.GetComponent<FeedAndGroomScript> () == null) 
			{
				FeedAndGroomScript feedAndGroomScript = Camera.main.gameObject.AddComponent<FeedAndGroomScript> ();
				feedAndGroomScript.highFoodPosition = true;
			}
		}
		
		void DisableFeedAndGrooming ()
		{			
			FeedAndGroomScript feedAndGroomScript = Camera.main.gameObject.GetComponent<FeedAndGroomScript> ();
			if(feedAndGroomScript != null)
				DestroyImmediate(feedAndGroomScript);

			GameObject selectedAnimal = HerdFactory.GetSelectedAnimal();
			if(selectedAnimal != null)
			{
				ControlsScript controlsScript = selectedAnimal.GetComponent<ControlsScript>();
				if(controlsScript != null)
				{
					controlsScript.minimized = false;
				}
			}
		}
	}	
