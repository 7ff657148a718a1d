/*
 * Shows the player's horses for breeding as a paged, searchable list of three rows, combining
 * horses already in the local game with horses the server holds that can be fetched. Start
 * subscribes to the API client's events and starts DelayedStartActionsCoroutine, which fills
 * allItems from local pedigrees one frame at a time and then asks the server for the account's
 * horses, logging in first when no token is set. Answers arrive through the event handlers, which
 * add downloadable items or finish a transfer, and LoadListItems rebuilds the visible page from
 * allItems. OnGUI draws that page, loads previews lazily and offers Get, Go and a sync of sold
 * horses; Update restarts the whole build when that sync ends.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using EvviTor;

public class BreedingListAllHorsesMenuScript : ListItemsScriptBase
{
	/// <summary>
	/// Every known horse, local and downloadable, unfiltered and unsorted; items holds only the
	/// current page taken from it.
	/// </summary>
	List<ListItemWithPreview> allItems;
	ListItemWithPreview selectedItem;
	SyncHorsesScript syncHorsesScript;

	/// <summary>
	/// The visible page, at most WEB_NUM_ITEMS_PER_PAGE items; LoadListItems replaces it wholesale
	/// rather than editing it.
	/// </summary>
	List<ListItemWithPreview> items = new List<ListItemWithPreview>();
	/// <summary>
	/// Set while the sync script reports a sync, so Update can detect the first frame after the
	/// sync ends and rebuild the list once.
	/// </summary>
	public bool removingSoldHorsesInProgress;

	// Counts the list builds, so that a build started again after a sync ends the one before.
	int listBuildNumber;

	/// <summary>
	/// Requires a GameObject named SyncHorses carrying a SyncHorsesScript in the scene, because
	/// Update and OnGUI read it every frame.
	/// </summary>
	void Start()
	{
		base.Start();
		apiClient.LoginEvent += HandleLoginEvent;
		apiClient.GetMyHorsesInfoEvent += ApiClient_GetMyHorsesInfoEvent;
		apiClient.GetHorsePreviewPictureEvent += HandleGetHorsePreviewPictureEvent;
		apiClient.GetHorseDataEvent += ApiClient_GetHorseDataEvent;

		sortType = SortTypes.Name;
		allItems = new List<ListItemWithPreview>();

		syncHorsesScript = GameObject.Find("SyncHorses").GetComponent<SyncHorsesScript>();

		// The build runs as a coroutine so that adding items can be spread over several frames.
		StartCoroutine(DelayedStartActionsCoroutine());
	}

	void OnDestroy()
	{
		// Coroutines stop first so no list build or horse save keeps running on a destroyed
		// object; the handlers are then removed so the API client's events no longer call into it.
		StopAllCoroutines();

		if (apiClient != null)
		{
			apiClient.LoginEvent -= HandleLoginEvent;
			apiClient.GetMyHorsesInfoEvent -= ApiClient_GetMyHorsesInfoEvent;
			apiClient.GetHorsePreviewPictureEvent -= HandleGetHorsePreviewPictureEvent;
			apiClient.GetHorseDataEvent -= ApiClient_GetHorseDataEvent;
		}

		ClearListItemPreviews();
		base.OnDestroy();
	}

	/// <summary>
	/// Page size: three rows per page, which is also the row split used in OnGUI and the threshold
	/// for the first early page load.
	/// </summary>
	protected override int WEB_NUM_ITEMS_PER_PAGE
	{
		get { return 3; }
	}

	/// <summary>
	/// The first yield defers the work by one frame. Each pedigree becomes one item per frame, and
	/// the build-number check at the top of the loop makes an older run stop as soon as Update has
	/// begun a new one.
	/// </summary>
	IEnumerator DelayedStartActionsCoroutine()
	{
		int buildNumber = ++listBuildNumber;
		yield return null;

		List<Pedigree> pedigrees = null;
		try
		{
			pedigrees = SpritePackages.GetAnimalPedigrees(SpritePackages.AnimalNames);
		}
		catch (Exception ex)
		{
			Debug.Log (ex);
			ErrorReporter.ReportErrorAsync("Breeding", "BreedingListAllHorsesMenuScript", "DelayedStartActionsCoroutine", ex.ToString(), string.Empty);
		}

		// When reading local pedigrees failed, the local part is skipped and only server horses
		// are loaded below.
		if (pedigrees != null)
		{
			bool listItemsLoaded = false;
			foreach (Pedigree pedigree in pedigrees)
			{
				if (buildNumber != listBuildNumber)
				{
					yield break;
				}
				try
				{
					ListItemWithPreview item = new ListItemWithPreview();
					item.horseId = pedigree.guid;
					item.horseName = pedigree.name;
					item.sceneName = SpritePackages.FindSceneWhereAnimalIs(pedigree.name);
					allItems.Add(item);

					// Shows a page as soon as one can be filled: with a page size of 3, the fourth
					// added item triggers LoadListItems before the remaining pedigrees are read,
					// and later items join when the page is next rebuilt.
					if (!listItemsLoaded && allItems.Count > WEB_NUM_ITEMS_PER_PAGE)
					{
						LoadListItems();
						listItemsLoaded = true;
					}
				}
				catch (Exception ex)
				{
					Debug.Log(ex);
					ErrorReporter.ReportErrorAsync("Breeding", "BreedingListAllHorsesMenuScript", "DelayedStartActionsCoroutine", ex.ToString(), string.Empty);
				}
				yield return null;
			}

			// With three local horses or fewer, the page is built once after the loop from
			// whatever was added.
			if (!listItemsLoaded)
			{
				LoadListItems();
			}
		}

		try
		{
			// Runs even when local pedigrees failed, so server horses can still be listed.
			LoadListItemsOnce();
		}
		catch (Exception ex)
		{
			Debug.Log(ex);
		}

		yield return null;
	}

	/// <summary>
	/// Clears the selection, then either loads server horses at once or logs in first; in that case
	/// HandleLoginEvent continues with LoadWebListItems when the login answers.
	/// </summary>
	protected void LoadListItemsOnce()
	{
		selectedItem = null;

		if (string.IsNullOrEmpty(ApiClient.Token))
		{
			apiClient.AuthenticateLocalUser(GetType().ToString());
		}
		else
		{
			LoadWebListItems();
		}
	}

	void HandleLoginEvent(object resp, string error, object userObject)
	{
		try
		{
			// The type name is the user object passed to AuthenticateLocalUser, so logins started
			// by other objects are ignored here.
			if (!Equals(GetType().ToString(), userObject))
			{
				return;
			}

			if (resp != null)
			{
				LoadWebListItems();
			}
			else
			{
				statusMessage = error;
			}
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}

	void LoadWebListItems()
	{
		ResultSetFilter filter = new ResultSetFilter();
		// All rows go on one page, so a single response holds every horse of the account.
		filter.NumRowsPerPage = int.MaxValue;
		filter.PageIndex = 0;
		filter.SortType = 2;

		apiClient.GetMyHorsesInfoAsync(filter);
	}

	void ApiClient_GetMyHorsesInfoEvent(object resp, string error, object userObject)
	{
		try
		{
			GetMyHorsesInfoResponse response = resp as GetMyHorsesInfoResponse;
			Debug.Log("response = " + response + ", error = " + error);
			if (response != null)
			{
				foreach (HorseData hd in response.MyHorsesInfo)
				{
					ListItemWithPreview item = ItemWithHorseId(new Guid(hd.HorseId));
					// A server horse is added only when no item has its Guid yet, which keeps
					// local horses from being listed twice, and only when its pedigree, portrait
					// and preview picture all have modified times later than DateTime.MinValue.
					if (item == null && hd.PedigreeLastModifiedTime > DateTime.MinValue && hd.PortraitPictureLastModifiedTime > DateTime.MinValue && hd.PreviewPictureLastModifiedTime > DateTime.MinValue)
					{
						item = new ListItemWithPreview();
						item.horseId = new Guid(hd.HorseId);
						item.horseName = hd.HorseName;
						item.forDownload = true;
						allItems.Add(item);
					}
				}

				// The page is rebuilt only when it is not full; otherwise new items appear on
				// later pages or after the next rebuild.
				if (items.Count < WEB_NUM_ITEMS_PER_PAGE)
				{
					LoadListItems();
				}
			}
			else
			{
				statusMessage = error;
			}
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}

	/// <summary>
	/// Linear search by Guid; Equals boxes both values and compares them by value, returning the
	/// first match or null.
	/// </summary>
	ListItemWithPreview ItemWithHorseId(Guid horseId)
	{
		foreach (var item in allItems)
		{
			if (Equals(item.horseId, horseId))
			{
				return item;
			}
		}

		return null;
	}

	/// <summary>
	/// Side of the square arrow buttons, taken as a vStep fraction of the dialog height.
	/// </summary>
	protected float ArrowWH
	{
		get
		{
			return vStep * DialogRect.height;
		}
	}

	/// <summary>
	/// The dialog area less one arrow width on each side and less a button height and a margin at
	/// the bottom; OnGUI splits it into three rows.
	/// </summary>
	protected Rect ItemsRect
	{
		get
		{
			Rect dialogRect = DialogRect;
			float itemsHeight = dialogRect.height - UIUtils.dialogButtonHeight - UIUtils.dialogMargin;
			Rect rect = new Rect(dialogRect.x + ArrowWH, dialogRect.y, dialogRect.width - 2 * ArrowWH, itemsHeight);

			return rect;
		}
	}

	/// <summary>
	/// Placed left of the items area with a gap of four margins, its top at 40% of the dialog
	/// height.
	/// </summary>
	protected override Rect LeftArrowRect
	{
		get
		{
			Rect itemsRect = ItemsRect;
			Rect rect = new Rect(itemsRect.x - ArrowWH - 4 * UIUtils.dialogMargin,
			                     DialogRect.y + 0.4f * DialogRect.height,
			                     ArrowWH, ArrowWH);
			return rect;
		}
	}

	protected override Rect RightArrowRect
	{
		get
		{
			// A page with fewer than three rows must be the last one, so the next arrow gets a
			// zero-sized Rect.
			if (items.Count < WEB_NUM_ITEMS_PER_PAGE)
			{
				return new Rect();
			}
			
			Rect itemsRect = ItemsRect;
			Rect rect = new Rect(itemsRect.xMax + 4 * UIUtils.dialogMargin,
			                     DialogRect.y + 0.4f * DialogRect.height,
			                     ArrowWH, ArrowWH);
			return rect;
		}
	}

	/// <summary>
	/// Previews are released first, so the rows load them again when they are next drawn.
	/// </summary>
	protected override void LoadListItems()
	{
		statusMessage = string.Empty;
		
		ClearListItemPreviews();

		List<ListItemWithPreview> filteredItems = new List<ListItemWithPreview>();

		foreach (var item in allItems)
		{
			// Case-insensitive substring match; an empty search string keeps every item.
			if (string.IsNullOrEmpty(searchString) || item.horseName.ToLowerInvariant().Contains(searchString.ToLowerInvariant()))
			{
				filteredItems.Add(item);
			}
		}

		// Sorts by horse name through ListItemWithPreview.CompareTo.
		filteredItems.Sort();

		items = new List<ListItemWithPreview>();
		// Example: webPageIndex 2 takes indexes 6 to 8; with 7 matches only index 6 is shown, and
		// a page past the end comes out empty.
		int start = webPageIndex * WEB_NUM_ITEMS_PER_PAGE;
		int end = (webPageIndex + 1) * WEB_NUM_ITEMS_PER_PAGE;
		for (int i = start; i < end; ++i)
		{
			if (filteredItems.Count <= i)
			{
				break;
			}
			items.Add(filteredItems[i]);
		}
	}

	/// <summary>
	/// Finishes a Get started in OnGUI, which passes the row's item as the user object.
	/// </summary>
	void ApiClient_GetHorseDataEvent(object resp, string error, object userObject)
	{
		try
		{
			ListItemWithPreview item = userObject as ListItemWithPreview;
			// The transfer label goes away whatever the outcome; the failure paths below turn the
			// Get button back on.
			item.downloadInProgress = false;
			
			GetHorseDataResponse response = resp as GetHorseDataResponse;
			if (response != null)
			{
				Pedigree pedigree = (Pedigree)SerializationUtils.Deserialize(typeof(Pedigree), response.Data.Pedigree);
				// Free places depend on the horse's gender and on whether its growth has reached
				// the adult level.
				Dictionary<string, List<string>> availableScenesAndPlaces = BreedingSceneNames.ScenesAndPlacesAvailableToMoveHorse(pedigree.gender, GrowthManager.GrowthLevel(pedigree.growth) == GrowthManager.GROWTH_LEVEL_ADULT);
				// The first entry of BreedingSceneNames.SceneNames is dropped whenever another
				// scene is also available, so it is chosen only as the last option.
				if (availableScenesAndPlaces.Keys.Count > 1 && availableScenesAndPlaces.ContainsKey(BreedingSceneNames.SceneNames[0]))
				{
					availableScenesAndPlaces.Remove(BreedingSceneNames.SceneNames[0]);
				}
				
				if (availableScenesAndPlaces.Keys.Count == 0)
				{
					statusMessage = "Free some space in the paddocks to get the horse.";
					if (item != null)
					{
						item.forDownload = true;
					}
					return;
				}
				
				List<string> animalNames = SpritePackages.AnimalNames;
				string horseName = response.Data.HorseName;
				int counter = 1;
				// A name clash with a local animal gets a number suffix, rebuilt from the server
				// name each time: if "Star" and "Star 1" exist, the horse becomes "Star 2".
				while (animalNames.Contains(horseName))
				{
					horseName = response.Data.HorseName + " " + counter;
					counter++;
				}
				
				// Takes whichever scene the dictionary enumerates first and the first place listed
				// for it, joined as "scene.place".
				IEnumerator e = availableScenesAndPlaces.Keys.GetEnumerator();
				e.MoveNext();
				string sceneName = (string)e.Current;
				string placeName = availableScenesAndPlaces[sceneName][0];
				string fullSceneName = sceneName + "." + placeName;
				SpritePackages.MoveAnimal(horseName, null, fullSceneName);
				
				// The save runs as a coroutine on this object, so StopAllCoroutines in OnDestroy
				// also ends it.
				StartCoroutine(AnimalFactory.SaveAnimal(response.Data, horseName));

				// forDownload stays false here, so once sceneName is set OnGUI shows Go for this
				// row.
				if (item != null)
				{
					item.sceneName = fullSceneName;
					item.scenePreviewTexture = Resources.Load(Paths.PathToBuiltInScenePreview(item.sceneName)) as Texture2D;
					try
					{
						if (item.scenePreviewTexture == null)
						{
							// Falls back to the scene part before the first dot when no preview
							// exists for the full "scene.place" name.
							item.scenePreviewTexture = Resources.Load(Paths.PathToBuiltInScenePreview(item.sceneName.Substring(0, item.sceneName.IndexOf(".")))) as Texture2D;
						}
					}
					catch (Exception ex)
					{
						Debug.Log(ex);
					}
				}
			}
			else
			{
				statusMessage = error;
				if (item != null)
				{
					item.forDownload = true;
				}
			}
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}

	/// <summary>
	/// One list row: the horse's identity, name and location, its preview textures, and the flags
	/// that steer how OnGUI draws it.
	/// </summary>
	private class ListItemWithPreview : IComparable
	{
		public Guid horseId;
		public string horseName;
		public string sceneName;
		public Texture2D previewTexture;
		public Texture2D scenePreviewTexture;
		/// <summary>
		/// Set the first time the row is drawn so previews load only once; ClearListItemPreviews
		/// resets it.
		/// </summary>
		public bool previewTextureRequested;
		/// <summary>
		/// True for a horse known only to the server; the row then shows Get instead of Go.
		/// </summary>
		public bool forDownload;
		public bool downloadInProgress;

		public ListItemWithPreview()
		{
		}

		public ListItemWithPreview(Guid horseId)
		{
			this.horseId = horseId;
		}

		/// <summary>
		/// Orders by horse name with string.CompareTo, which is culture-sensitive; a null argument
		/// returns -1, so this item sorts before it.
		/// </summary>
		public int CompareTo(System.Object obj)
		{
			ListItemWithPreview listItem = obj as ListItemWithPreview;
			if (obj == null)
			{
				return -1;
			}
			
			return horseName.CompareTo(listItem.horseName);
		}
	}

	/// <summary>
	/// An empty Guid is skipped. The local image cache is tried first under the Guid string, and
	/// only on a miss is the server asked, with the item passed along so the answer reaches the
	/// right row.
	/// </summary>
	void GetHorsePreview(ListItemWithPreview item)
	{
		Guid horseId = item.horseId;
		if (horseId != Guid.Empty)
		{
			Texture2D image = null;
			try
			{
				image = LoadCachedImage(ListItemImageTypes.HorsePreviewPicture, horseId.ToString());
			}
			catch (Exception e)
			{
				Debug.Log(e);
			}

			if (image == null)
			{
				apiClient.GetHorsePreviewPictureAsync(horseId, item);
			}
			else
			{
				item.previewTexture = image;
			}
		}
	}

	void HandleGetHorsePreviewPictureEvent(object resp, string error, object userObject)
	{
		try
		{
			GetHorsePreviewPictureResponse response = resp as GetHorsePreviewPictureResponse;
			ListItemWithPreview item = userObject as ListItemWithPreview;
			if (item != null)
			{
				if (response != null)
				{
					// The old texture is destroyed before it is replaced, since Unity textures are
					// not released by garbage collection alone.
					if (item.previewTexture != null)
					{
						Destroy(item.previewTexture);
						item.previewTexture = null;
					}
					
					if (response.PreviewPicture != null)
					{
						item.previewTexture = ListItemsMenuUtils.CreatePreviewTexture(response.PreviewPicture);

						try
						{
							// Cached under the Guid string, the key that GetHorsePreview reads
							// first.
							SaveCachedImageAsync(ListItemImageTypes.HorsePreviewPicture, item.horseId.ToString(), response.PreviewPicture);
						}
						catch (Exception e)
						{
							Debug.Log(e);
						}
					}
				}
				else
				{
					Debug.Log(error);
				}
			}
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}

	/// <summary>
	/// Polls the sync each frame; on the first frame after it ends, all items are cleared and a
	/// fresh build starts, and that build also ends any older build still running.
	/// </summary>
	void Update()
	{
		if (syncHorsesScript.SyncInProgress)
		{
			removingSoldHorsesInProgress = true;
		}
		else if (removingSoldHorsesInProgress)
		{
			ClearListItemPreviews();
			allItems.Clear();
			items.Clear();
			StartCoroutine(DelayedStartActionsCoroutine());
			removingSoldHorsesInProgress = false;
		}
	}
	
	/// <summary>
	/// http://unity3d.com/support/documentation/ScriptReference/MonoBehaviour.OnGUI.html
	/// Events are sent to MonoBehaviours that have enabled==true.
	/// E.g. to receive clicked mouse event MonoBehaviour should have enabled flag set.
	/// </summary>
	void OnGUI() 
	{
		try
		{
			downloadInProgress = false;
			
			ShowSearchTextField();

			// Each row takes a third of the items area, matching the page size of three.
			float h = ItemsRect.height / 3;

			if (syncHorsesScript.SyncInProgress)
			{
				GUI.Label(
					new Rect(0.3f * Screen.width, 0.88f * Screen.height, 
				         	UIUtils.dialogButtonWidth * 2, UIUtils.dialogButtonHeight),
				         "Removing sold horses...",
				         UIUtils.LabelStyleCenteredWhite);
			}
			else
			{
				DrawArrowsAndStatusMessage(items != null && items.Count > 0);

				if (items != null)
				{
					for (int i = 0; i < items.Count; ++i)
					{
						ListItemWithPreview item = items[i];					
					
						Rect itemRect = new Rect(ItemsRect.x, ItemsRect.y + h * i, ItemsRect.width, h - 1);
						if (backgroundTexture == null)
						{
							UIUtils.LoadGUISkins("GUI/BreedingGUISkin/BreedingSkin");
							backgroundTexture = UIUtils.TextureWithColor(new Color(0.9f, 0.9f, 0.9f));
						}
						if (selectedBackgroundTexture == null)
						{
							selectedBackgroundTexture = UIUtils.WhiteTexture;
						}
						GUI.DrawTexture(itemRect, (item == selectedItem) ? selectedBackgroundTexture : backgroundTexture);

						Rect previewRect, sceneRect;
						// Landscape places the preview and scene image side by side, portrait
						// stacks them. Example: a 600 by 150 row in landscape gives a preview
						// min(240, 228) = 228 wide, and the scene image takes the next 228.
						if (Screen.width > Screen.height)
						{
							previewRect = new Rect(itemRect.x, itemRect.y, Mathf.Min(itemRect.height * 1.6f, itemRect.width * 0.38f), itemRect.height);
							sceneRect = new Rect(previewRect.x + previewRect.width, previewRect.y, previewRect.width, previewRect.height);
						}
						else
						{
							float wh = Mathf.Min(itemRect.width * 0.38f, itemRect.height * 0.5f);
							previewRect = new Rect(itemRect.x, itemRect.y, wh * 1.62f, wh);
							sceneRect = new Rect(previewRect.x, previewRect.yMax, previewRect.width, previewRect.height);
						}
						if (item.previewTexture != null)
						{
							GUI.DrawTexture(previewRect, item.previewTexture, ScaleMode.ScaleToFit);
						}
						// The name sits near the top over a preview picture, or is centred
						// vertically when there is none.
						GUI.Label(new Rect(previewRect.x + 2 * UIUtils.dialogMargin,
						                   previewRect.y + ((item.previewTexture != null) ? UIUtils.dialogMargin : previewRect.height / 2 - UIUtils.dialogButtonHeight),
						                   previewRect.width - 4 * UIUtils.dialogMargin, UIUtils.dialogButtonHeight  * 2),
						          item.horseName, (item.previewTexture != null) ? UIUtils.LabelStyleWhite : UIUtils.LabelStyleCenteredWhite);
						
						if (item.scenePreviewTexture != null)
						{
							GUI.DrawTexture(sceneRect, item.scenePreviewTexture, ScaleMode.ScaleToFit);
						}
						if (!string.IsNullOrEmpty(item.sceneName))
						{
							// "scene.place" is shown on two lines.
							GUI.Label(new Rect(sceneRect.x + 2 * UIUtils.dialogMargin, sceneRect.y + UIUtils.dialogMargin, sceneRect.width - 4 * UIUtils.dialogMargin, UIUtils.dialogButtonHeight  * 2),
						          item.sceneName.Replace(".", "\n"),
				         	 UIUtils.LabelStyleWhite);
						}

						if (item.downloadInProgress)
						{
							GUI.Label(sceneRect, "Transferring...", UIUtils.LabelStyleCenteredWhite);
						}
						
						if (item.forDownload)
						{
							// The button fills the row to the right of the scene image; Get
							// requests the full horse data and marks the row as transferring until
							// ApiClient_GetHorseDataEvent answers.
							if (GUI.Button(new Rect(sceneRect.xMax, itemRect.y, itemRect.xMax - sceneRect.xMax, itemRect.height), "Get", UIUtils.BreedingButtonStyle))
							{
								apiClient.GetHorseDataAsync(item.horseId, true, item);
								item.forDownload = false;
								item.downloadInProgress = true;
							}
						}
						else
						{
							if (!string.IsNullOrEmpty(item.sceneName) && GUI.Button(new Rect(sceneRect.xMax, itemRect.y, itemRect.xMax - sceneRect.xMax, itemRect.height), "Go", UIUtils.BreedingButtonStyle))
							{
								string sceneName = item.sceneName;
								// Keeps only the text before the first dot, which is the scene to
								// load; the selected animal and scene are stored and the settings
								// saved before the level loads.
								while (sceneName.IndexOf(".") > -1)
								{
									sceneName = sceneName.Substring(0, sceneName.IndexOf("."));
								}
								NavigationController.GameParams.SelectedAnimalName = item.horseName;
								
								Settings.BreedingGameSettings.SelectedSceneName = sceneName;
								Settings.BreedingGameSettings.Save();
								
								NavigationController.ApplicationLoadLevel(sceneName);
							}
						}
						
						// Runs once per row until previews are cleared: downloadable horses get a
						// picture from the cache or the server, while local ones load their own
						// picture plus a scene preview, using the same fallback as after a
						// transfer.
						if (!item.previewTextureRequested)
						{
							item.previewTextureRequested = true;
							if (item.forDownload)
							{
								GetHorsePreview(item);
							}
							else
							{
								item.previewTexture = AnimalFactory.LoadAnimalPreviewPicture(item.horseName, true);
								if (!string.IsNullOrEmpty(item.sceneName))
								{
									item.scenePreviewTexture = Resources.Load(Paths.PathToBuiltInScenePreview(item.sceneName)) as Texture2D;
									try
									{
										if (item.scenePreviewTexture == null)
										{
											item.scenePreviewTexture = Resources.Load(Paths.PathToBuiltInScenePreview(item.sceneName.Substring(0, item.sceneName.IndexOf(".")))) as Texture2D;
										}
									}
									catch (Exception e)
									{
										Debug.Log(e);
									}
								}
							}
						}
					}
				}

				if (GUI.Button(new Rect(0.3f * Screen.width, 0.88f * Screen.height, 
				         	UIUtils.dialogButtonWidth * 2, UIUtils.dialogButtonHeight),
				         "Remove sold horses now!",
				         UIUtils.BreedingButtonStyle))
				{
					// The sync script is enabled before the sync starts; while it runs, the label
					// above replaces the list and Update waits for it to end.
					syncHorsesScript.enabled = true;
					syncHorsesScript.DoSyncNow();
				}
			}
				
			if (ShowBackIconButton())
			{
				DefaultGoBack();
			}
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}


	/// <summary>
	/// Covers all of allItems, not just the visible page. Preview textures are destroyed, while
	/// scene previews are only dropped because they come from Resources.Load; resetting
	/// previewTextureRequested makes OnGUI load both again.
	/// </summary>
	void ClearListItemPreviews()
	{
		try
		{
			selectedItem = null;
			if (allItems != null)
			{
				foreach (var item in allItems)
				{
					item.previewTextureRequested = false;
					try
					{
						if (item.previewTexture != null)
						{
							Destroy(item.previewTexture);
							item.previewTexture = null;
						}
						item.scenePreviewTexture = null;
					}
					catch (Exception e)
					{
						Debug.Log(e);
					}
				}
			}
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}
}
