/*
 * Lists animals of the selected kind, previews the highlighted one in 3D when the menu is on the
 * left, and stores every selection for the session and in saved settings. Start fixes the animal
 * type from the navigation label and picks a default name, and LoadListItems fills the list in
 * batches. While editing, selections are queued and the ShowAnimal coroutine swaps the preview. It
 * learns the new object through the GameObjectLoadedForPreview event so it can destroy it on the
 * next switch or in OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ListAnimalsMenuScript : ListItemsMenuScript {
	
	protected GameObject animalGameObject;
	public Vector3 center;
	protected Queue<string> animalsToShowQueue = new Queue<string>();
    protected bool running = true;
	/// <summary>
	/// Starts at 1 so memory is cleaned after every 14 loads.
	/// </summary>
	private int numAnimalsLoaded = 1;
	/// <summary>
	/// Chosen once in Start and offered as the preselected item.
	/// </summary>
	protected string defaultSelectedListItemName;
	
	void Start () {
		base.Start();

		PreviewGameObjectSceneConfigurator.GameObjectLoadedForPreview += HandleGameObjectLoadedForPreview;

		// Only the labels Riders and Horses set the animal type; any other label keeps the type
		// already in GameParams.
		if(string.Equals(MenuNavigationPath.NavigationPath.currentNode.Value.label, "Riders")) {
			NavigationController.GameParams.SelectedAnimalTypeForGame = AnimalTypes.Human;
		} else if(string.Equals(MenuNavigationPath.NavigationPath.currentNode.Value.label, "Horses")) {
			NavigationController.GameParams.SelectedAnimalTypeForGame = AnimalTypes.Horse;
		} 

		// Fallback order: this session's choice, then the saved setting, then the first name
		// SpritePackages lists for the type.
		defaultSelectedListItemName = null;
		if(NavigationController.GameParams.SelectedAnimalTypeForGame == AnimalTypes.Human) {
			defaultSelectedListItemName = NavigationController.GameParams.SelectedRiderName;
			if(string.IsNullOrEmpty(defaultSelectedListItemName)) {
				defaultSelectedListItemName = Settings.ShowJumpingSettings.SelectedRiderName;
			}
		} else {
			defaultSelectedListItemName = NavigationController.GameParams.SelectedAnimalName;
			if(string.IsNullOrEmpty(defaultSelectedListItemName)) {
				defaultSelectedListItemName = Settings.ShowJumpingSettings.SelectedHorseName;
			}
		}
		
		if(string.IsNullOrEmpty(defaultSelectedListItemName)) {
			defaultSelectedListItemName = SpritePackages.GetAnimalNamesOfType(NavigationController.GameParams.SelectedAnimalTypeForGame)[0];
        }


		GameObject terrainGameObject = GameObject.Find("Terrain/PaintCenter");
		center = terrainGameObject.transform.position;

		// Camera, lights and the preview coroutine are set up only when the menu is on the left,
		// so elsewhere queued names are never shown.
		if(MenuOnLeft) {
			if(Camera.main != null) {
				PreviewGameObjectSceneConfigurator.SetupCameraForAnimalPreview(center);
				PreviewGameObjectSceneConfigurator.SetupLightsForAnimalPreview(center);
			}

			StartCoroutineSafe(ShowAnimal());
		} 
	}

    public void Update() {

	}
	
	public override TextAnchor TitleAlignment {
		get { 
            // Titles longer than 20 characters are left-aligned; shorter ones are centred.
            if(Title != null && Title.Length > 20) {
                return TextAnchor.MiddleLeft;
            } else {
                return TextAnchor.MiddleCenter;
            }
		}
    }


	protected override string Title {
		get {
            // A non-empty navigation label wins; the type-based text is only a fallback, and
            // unlisted types yield null.
            if (!string.IsNullOrEmpty(MenuNavigationPath.NavigationPath.currentNode.Value.label)) {
                return MenuNavigationPath.NavigationPath.currentNode.Value.label;
            } else {
                switch (NavigationController.GameParams.SelectedAnimalTypeForGame) {
                    case AnimalTypes.Any:
                        return TextManager.GetText("Game Characters");
                    case AnimalTypes.Horse:
                        return TextManager.GetText("Horses");
                    case AnimalTypes.Human:
                        return TextManager.GetText("Riders");
                    case AnimalTypes.Wolf:
                        return TextManager.GetText("Wolves");
                }
            }
            return null;
		}
	}

    protected override string EditButtonTitle {
		get {
			// ChooseRider has no edit button; Paint shows Paint and every other game type shows
			// Select.
			if(NavigationController.GameParams.SelectedGameType == GameTypes.ChooseRider) {
				return null;
			} else {
            return NavigationController.GameParams.SelectedGameType == GameTypes.Paint ? TextManager.GetText("Paint") : TextManager.GetText("Select");
			}
		}
    }

    protected override string MiddleButtonTitle
    {
        get
        {
            if(NavigationController.GameParams.SelectedGameType== GameTypes.Paint) {
                return TextManager.GetText("Manage");
            } else {
                return null;
            }
        }
    }

    protected override bool ShowItemsDescription
    {
        get
        {
            return false;
        }
    }

    protected override bool ListViewTypeButtonEnabled
    {
        get
        {
            return false;
        }
    }
	
    protected override bool SortButtonEnabled
    {
        get
        {
            return false;
        }
    }

    protected override SortTypes DefaultSortType
    {
        get
        {
            return SortTypes.Name;
        }
    }

    protected override ListItemViewTypes DefaultViewType
    {
        get
        {
            return ListItemViewTypes.List;
        }
    }

    protected override ListItem DefaultSelectedListItem
    {
        get
        {
            // Never null: the list always gets an item carrying the default name.
            ListItem listItem = new ListItem();
			listItem.name = defaultSelectedListItemName;


            return listItem;
        }
    }
	
    protected override bool HidesOtherScripts
    {
        get
        {
            return true;
        }
    }
	
    protected override IEnumerator LoadListItems() {
		IList<AnimalInfoListItem> items = null;
		items = SpritePackages.FindAnimalInfo(SpritePackages.AnimalNames);
		if(NavigationController.GameParams.SelectedAnimalTypeForGame != AnimalTypes.Any) {
			// The list is copied into an array so items can be removed from it while looping over
			// the copy.
			AnimalInfoListItem[] tempItems = new AnimalInfoListItem[items.Count];  
			items.CopyTo(tempItems, 0);  
			foreach(AnimalInfoListItem animalInfoListItem in tempItems) {
				if(animalInfoListItem.type != NavigationController.GameParams.SelectedAnimalTypeForGame) {
					items.Remove(animalInfoListItem);
				}
			}

		}
		
		yield return null;
		
		int i = 0;
        // Yields after every sixth item: with 14 items it pauses after items 6 and 12, spreading
        // the work over frames.
        foreach(ListItem indexItem in items) {
            ListItemDidLoad(indexItem);
            i++;
            if(i % 6 == 0) {
                yield return null;
            }

        }
		
		AllListItemsLoadFinshed();
		
		yield return null;
    }
	
    protected override void OnSortTypeChanged() {
	
	}
	
	protected override void OnViewTypeChanged() {
		
	}

    private string animalItemType {
        get {
            switch (NavigationController.GameParams.SelectedAnimalTypeForGame) {
                case AnimalTypes.Any:
                    return "animal";
                case AnimalTypes.Horse:
                    return "horse";
                case AnimalTypes.Human:
                    return "rider";
                case AnimalTypes.Wolf:
                    return "wolf";
            }
            return null;
        }
    }

    protected override void DeleteSelectedItem()
    {
        OnSelectedItemDeleted();
    }

    protected override void OnEditGUI() {
        if(!editing || !MenuOnLeft) {
            return;
        }
        
        float width = (Screen.width - PointsForWidth(MenuButtonWidthType.Wide)) / 2;
        float miniButtonWidth = PointsForWidth(MenuButtonWidthType.Mini) * 1.2f;
        // Covers the preview area right of the menu, from 5% to 85% of screen height; tapping it
        // acts like the edit button when an item is selected.
        if (GUI.Button(new Rect(width + miniButtonWidth * 1.3f, Screen.height * 0.05f, Screen.width - miniButtonWidth * 1.5f - width, Screen.height * 0.8f), string.Empty, UIUtils.InvisibleButtonStyle)) {
            if(selectedListItem == null) {
                return;
            }
            OnEditButtonPressed();
        }
    }
    
    protected override void OnSearchStringChanged()
    {
        
    }
    
	protected override void OnListItemSelected (ListItem listItem)
	{
		if(editing) {
			animalsToShowQueue.Enqueue(listItem.name);
		}

		// Every tap saves, even outside editing.
		SaveSelection();
    }

    protected override void OnEditButtonPressed()
    {
        // Saves before moving to the first child, or back when there is none.
        SaveSelection();
        if(selectedListItem == null) {
            return;
        }
        if(NavigationController.CanGoNext) {
            NavigationController.GoNext(0);
        } else {
            NavigationController.GoBack(true);
        }

        DestroyImmediate(this);
    }

    protected override void OnMiddleButtonPressed()
    {
        SaveSelection();
        
		// Unlike the ammunition list, this always moves to the second child without checking
		// CanGoNext.
		NavigationController.GoNext(1);
        GameMenuScript.showMenuButtons = false;
		
        DestroyImmediate(this);
    }


    protected override void OnBackButtonPressed() {
		DefaultGoBack();
	}

    private void SaveSelection()
    {
        // Riders go to the rider fields; every other type, wolves included, goes to the horse name
        // setting.
        if(NavigationController.GameParams.SelectedAnimalTypeForGame == AnimalTypes.Human) {
            NavigationController.GameParams.SelectedRiderName = selectedListItem.name;
            Settings.ShowJumpingSettings.SelectedRiderName = selectedListItem.name;
            Settings.ShowJumpingSettings.Save();
        } else {
            NavigationController.GameParams.SelectedAnimalName = selectedListItem.name;
            Settings.ShowJumpingSettings.SelectedHorseName = selectedListItem.name;
            Settings.ShowJumpingSettings.Save();
        }
    }
	
    private IEnumerator ShowAnimal() {
        while(running) {
            yield return null;
            if(animalsToShowQueue.Count > 0) {
				// Waits one more frame before swapping the preview.
				yield return null;
						
                if(animalGameObject != null) {
                    // Animals are destroyed through AnimalFactory rather than DestroyImmediate.
                    AnimalFactory.DestroyAnimal(animalGameObject);
                }

                string animalName = animalsToShowQueue.Dequeue();
					
				// Each dequeued name is loaded, with no check for an empty name.
				yield return StartCoroutineSafe(PreviewGameObjectSceneConfigurator.LoadAndSetupAnimalGameObjectForPreview(animalName, center));
				numAnimalsLoaded++;
				
				yield return null;

                // The count is checked only after a load; at 15 it resets to 1 and memory is
                // freed.
                if(numAnimalsLoaded % 15 == 0) {
                    numAnimalsLoaded = 1;
                    CleanMemory();
                }
            }
            
        }
        yield return null;
    }

	private void HandleGameObjectLoadedForPreview (GameObject gameObject)
	{
		animalGameObject = gameObject;
	}

	void OnDestroy() {
		PreviewGameObjectSceneConfigurator.GameObjectLoadedForPreview -= HandleGameObjectLoadedForPreview;

		// Clearing running ends the ShowAnimal loop on its next pass.
		running = false; 
		if(animalGameObject != null) {
			AnimalFactory.DestroyAnimal(animalGameObject);
		}
		CleanMemory();
		base.OnDestroy(); 
	}
	
	private void CleanMemory() {
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

}
