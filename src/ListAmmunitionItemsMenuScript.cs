/*
 * Lists the ammunition items of one type, shows a 3D preview of the highlighted item, and stores
 * the choice for the session in GameParams and persistently in ShowJumpingSettings. The item type
 * comes from parsing the current navigation node's label. While editing, each selection is queued.
 * The ShowAmmunition coroutine dequeues it, destroys the previous preview and has
 * PreviewGameObjectSceneConfigurator load the new one, whose GameObjectLoadedForPreview event
 * hands the created object back so the next switch or OnDestroy can remove it. The selected game
 * type decides which buttons appear and whether a tap saves at once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ListAmmunitionItemsMenuScript : ListItemsMenuScript {
	
	/// <summary>
	/// Current preview object, set by HandleGameObjectLoadedForPreview rather than by the loading
	/// call.
	/// </summary>
	protected GameObject ammunitionGameObject;
	public Vector3 center;
	/// <summary>
	/// Names waiting to be previewed; a null entry stands for the None item and only clears the
	/// preview.
	/// </summary>
	protected Queue<string> ammunitionToShowQueue = new Queue<string>();
    protected bool running = true;
	/// <summary>
	/// Starts at 1 so the memory clean-up runs after every 14 loads, not 15.
	/// </summary>
	private int numAmmunitionsLoaded = 1;
	/// <summary>
	/// Cache for CurrentAmmunitionItemType; the enum's default value means not yet parsed.
	/// </summary>
	private AmmunitionItemTypes currentAmmunitionItemType = default(AmmunitionItemTypes);
	
	void Start () {
		base.Start();

		GameObject terrainGameObject = GameObject.Find("Terrain/PaintCenter");
		center = terrainGameObject.transform.position;

		PreviewGameObjectSceneConfigurator.GameObjectLoadedForPreview += HandleGameObjectLoadedForPreview;
		// Camera and lights are prepared only when the menu sits on the left and a main camera
		// exists, but the preview coroutine starts in every case.
		if(MenuOnLeft && Camera.main != null) {
			PreviewGameObjectSceneConfigurator.SetupCameraForAmmunitionlPreview(center);
			PreviewGameObjectSceneConfigurator.SetupLightsForAmmunitionPreview(center);
		}

		StartCoroutineSafe(ShowAmmunition());
	}

	void OnDestroy() {
		PreviewGameObjectSceneConfigurator.GameObjectLoadedForPreview -= HandleGameObjectLoadedForPreview;

		// Clearing running ends the ShowAmmunition loop on its next pass.
		running = false; 
		if(ammunitionGameObject != null) {
			DestroyImmediate(ammunitionGameObject);
		}
		// Frees assets that the destroyed preview left unused.
		CleanMemory();
		base.OnDestroy(); 

	}

    protected override ListItem DefaultSelectedListItem
    {
        get
        {
            string ammunitionSelectedListItemName = null;
            // Types without a saved-name field, such as Reins, fall through with a null name and
            // get no default selection.
            switch(CurrentAmmunitionItemType ) {
                case AmmunitionItemTypes.Bridle:
                    ammunitionSelectedListItemName = Settings.ShowJumpingSettings.SelectedBridleName;
                    break;
                case AmmunitionItemTypes.Halter:
                    ammunitionSelectedListItemName = Settings.ShowJumpingSettings.SelectedHalterName;
                    break;
                case AmmunitionItemTypes.Helmet:
                    ammunitionSelectedListItemName = Settings.ShowJumpingSettings.SelectedHelmetName;
                    break;
                case AmmunitionItemTypes.Hat:
                    ammunitionSelectedListItemName = Settings.ShowJumpingSettings.SelectedHatName;
                    break;
                case AmmunitionItemTypes.Saddle:
                    ammunitionSelectedListItemName = Settings.ShowJumpingSettings.SelectedSaddleName;
                    break;
                case AmmunitionItemTypes.Boots:
                    ammunitionSelectedListItemName = Settings.ShowJumpingSettings.SelectedBootsName;
                    break;
            }
            // An empty or missing saved name means nothing is preselected.
            if(!string.IsNullOrEmpty(ammunitionSelectedListItemName)) {
                ListItem listItem = new ListItem();
                listItem.name = ammunitionSelectedListItemName;
                return listItem;
            } else {
                return null;
            }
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

    protected override string EditButtonTitle
    {
        get
        {
            // Only the Paint game offers an edit action; elsewhere EditButtonTitle is null.
            if(NavigationController.GameParams.SelectedGameType == GameTypes.Paint) {
                return TextManager.GetText("Paint");
            } else {
                return null;
            }
        }
    }

    protected override string MiddleButtonTitle
    {
        get
        {
            // Game types not listed get no middle button, which also makes OnListItemSelected save
            // on every tap.
            switch(NavigationController.GameParams.SelectedGameType) {
                case GameTypes.Paint:
                    return TextManager.GetText("Manage");
                case GameTypes.Jumping:
                case GameTypes.CrossCountry:
                case GameTypes.FreeJumping:
                case GameTypes.Dressage:
                    return TextManager.GetText("Select");
                default:
                    return null;
            }
        }
    }

    protected override string NullItemTitle
    {
        get
        {
            return "None";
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

    protected override string Title
    {
        get
        {
            return CurrentAmmunitionItemType.ToString();
        }
    }


    public override TextAnchor TitleAlignment {
        get { 
            return TextAnchor.MiddleCenter; 
        }
    }

	
	private AmmunitionItemTypes CurrentAmmunitionItemType {
		get {
			// If the label parses to the enum's default value it is parsed again on each read;
			// Enum.Parse throws when the label is not a member name.
			if(currentAmmunitionItemType == default(AmmunitionItemTypes)) {
				currentAmmunitionItemType = (AmmunitionItemTypes)Enum.Parse(typeof(AmmunitionItemTypes), MenuNavigationPath.NavigationPath.currentNode.Value.label);
			}
			return currentAmmunitionItemType;
		}
	}


    protected override void OnEditGUI() {
        // The invisible button exists only while editing with the menu on the left.
        if(!editing || !MenuOnLeft) {
            return;
        }

        float width = (Screen.width - PointsForWidth(MenuButtonWidthType.Wide)) / 2;
        float miniButtonWidth = PointsForWidth(MenuButtonWidthType.Mini) * 1.2f;
        // Covers the preview area right of the menu, from 5% to 85% of screen height, so tapping
        // the model acts like the edit button when an item is selected.
        if(GUI.Button(new Rect(width + miniButtonWidth * 1.3f, Screen.height * 0.05f, Screen.width - miniButtonWidth * 1.5f - width, Screen.height * 0.8f), string.Empty, UIUtils.InvisibleButtonStyle)) {
            if(selectedListItem == null) {
                return;
            }
            OnEditButtonPressed();
        }
    }
	
    protected override IEnumerator LoadListItems() {
		// Names for every ammunition type of the current item type, all added in one frame before
		// the finish is reported.
		List<string> itemNames = SpritePackages.GetAmmunitionNamesOfType(AmmunitionTypes.Any, CurrentAmmunitionItemType);
		foreach(string itemName in itemNames) {
			ListItem listItem = new ListItem();
			listItem.name = itemName.ToString();
            ListItemDidLoad(listItem);
		}
		
		yield return null;
		
		AllListItemsLoadFinshed();
		
		yield return null;
    }
    
    protected override void OnSortTypeChanged() {
	
	}
	
	protected override void OnViewTypeChanged() {
		
	}

    protected override void DeleteSelectedItem()
    {
        OnSelectedItemDeleted();
    }
    
    protected override void OnBackButtonPressed() {
		DefaultGoBack();
	}

    protected override void OnEditButtonPressed()
    {
        // The choice is saved first, then navigation goes to the first child or, at the end of the
        // path, back.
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
        // Hides GameMenuScript's buttons before moving to the second child screen.
        GameMenuScript.showMenuButtons = false;
        if(NavigationController.CanGoNext) {
            NavigationController.GoNext(1);
            DestroyImmediate(this);
        } else {
            NavigationController.GoBack(true);
        }
    }
	
	protected override void OnListItemSelected (ListItem listItem)
	{
        // The None item is passed on as null.
        string itemName = IsNullItemSelected ? null : listItem.name;
		if(editing) {
			// Only editing mode previews items.
			ammunitionToShowQueue.Enqueue(itemName);
		}

		// With neither button shown there is no confirm step, so the tap itself saves.
		if(string.IsNullOrEmpty(MiddleButtonTitle) && string.IsNullOrEmpty(EditButtonTitle)) {
			SaveSelection();
        }
    }

    private void SaveSelection()
    {
        // Selecting None stores null, clearing the saved item.
        string ammunitionName = IsNullItemSelected ? null : selectedListItem.name;
        // Set for every item type, so it holds the last saved item of any type.
        NavigationController.GameParams.SelectedAmmunitionItemForPaint = ammunitionName;
        
        switch(CurrentAmmunitionItemType)
        {
            case AmmunitionItemTypes.Bridle:
                NavigationController.GameParams.SelectedBridleName = ammunitionName;
                Settings.ShowJumpingSettings.SelectedBridleName = ammunitionName;
                break;
            case AmmunitionItemTypes.Halter:
                NavigationController.GameParams.SelectedHalterName = ammunitionName;
                Settings.ShowJumpingSettings.SelectedHalterName = ammunitionName;
                break;
            case AmmunitionItemTypes.Helmet:
                NavigationController.GameParams.SelectedHelmetName = ammunitionName;
                Settings.ShowJumpingSettings.SelectedHelmetName = ammunitionName;
                break;
            case AmmunitionItemTypes.Hat:
                NavigationController.GameParams.SelectedHatName = ammunitionName;
                Settings.ShowJumpingSettings.SelectedHatName = ammunitionName;
                break;
            case AmmunitionItemTypes.Saddle:
                NavigationController.GameParams.SelectedSaddleName = ammunitionName;
                Settings.ShowJumpingSettings.SelectedSaddleName = ammunitionName;
                break;
            case AmmunitionItemTypes.Boots:
                NavigationController.GameParams.SelectedBootsName = ammunitionName;
                Settings.ShowJumpingSettings.SelectedBootsName = ammunitionName;
                break;
        }
        // One Save call persists the type-specific field written below.
        Settings.ShowJumpingSettings.Save();
    }
	
    protected override void OnSearchStringChanged()
    {
        
    }
	
    private IEnumerator ShowAmmunition() {
        while(running) {
            // Waits a frame on each pass so the loop never spins within one frame.
            yield return null;
            if(ammunitionToShowQueue.Count > 0) {

                // The old preview is destroyed before the dequeue, so a None entry leaves nothing
                // shown.
                if(ammunitionGameObject != null) {
                    DestroyImmediate(ammunitionGameObject);
                }

                string ammunitionName = ammunitionToShowQueue.Dequeue();				
                if(!string.IsNullOrEmpty(ammunitionName)) {
					// Waits until the load coroutine finishes before counting it.
					yield return StartCoroutineSafe(PreviewGameObjectSceneConfigurator.LoadAndSetupAmmunitionGameObjectForPreview(ammunitionName, CurrentAmmunitionItemType, center));
					numAmmunitionsLoaded++;
                }
            }
            yield return null;
            // Checked on every pass, but the count changes only on loads; at 15 it resets to 1 and
            // frees memory.
            if(numAmmunitionsLoaded % 15 == 0) {
                numAmmunitionsLoaded = 1;
                CleanMemory();
            }
		}
    }

	private void HandleGameObjectLoadedForPreview (GameObject gameObject)
	{
		ammunitionGameObject = gameObject;
	}
	
	private void CleanMemory() {
		// Unloads assets no longer referenced, then forces a garbage collection.
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}
    
}
