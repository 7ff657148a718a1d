/*
 * Lists the breeding scenes as items, one per frame, and marks each one unselectable (with its
 * reason) or locked using the public name collections filled in before loading. When the base list
 * asks for a preview, a coroutine waits a number of frames tied to the current horses' pedigrees,
 * plus half a second. It then renders the item's preview camera into a new 512 by 512 render
 * texture and loads the scene's built-in preview image from Resources as the item's preview
 * texture. Search, sort, view type, edit, delete and selection are switched off or ignored, and
 * Back uses the default navigation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ListBreedingScenesMenuScript : ListItemsMenuScript
{
	/// <summary>
	/// Scene names to list. When this is null at load time it is set to
	/// BreedingSceneNames.SceneNames, so a later reload reuses that list.
	/// </summary>
	public List<string> sceneNamesToShow;
	/// <summary>
	/// Maps a scene name to the message shown for it. Listed scenes become unselectable, and names
	/// not in sceneNamesToShow have no effect.
	/// </summary>
	public Dictionary<string, string> notSelectableSceneNamesAndReasons;
	/// <summary>
	/// Names listed here load with locked set. A null list leaves every item unlocked.
	/// </summary>
	public List<string> lockedSceneNames = new List<string>();
	// No filming area closes in front of the scene previews, so they may render at once.
	bool finishedCaptureFilmingAreaClosing = true;

	protected override float TotalWidth
	{
        get {
            // Portrait or square screens use the full wide button width and landscape uses 80% of
            // it, so a 1920 by 1080 screen gets 0.8 × the wide width.
            return PointsForWidth(MenuButtonWidthType.Wide) * ((Screen.width <= Screen.height) ? 1f : 0.8f);
        }
	}

	protected override float ScrollViewWidth
	{
		get {
			return TotalWidth;
		}
	}

	protected override bool HidesOtherScripts
	{
		get {
			return true;
		}
	}

	protected override string Title
	{
		get {
			return string.Empty;
		}
	}
	
	public override TextAnchor TitleAlignment {
		get { return TextAnchor.MiddleCenter; }
	}
	
	protected override string EditButtonTitle
	{
		get { return string.Empty; }
	}
	
	protected override bool ShowItemsDescription {
		get { return true; }
	}
	
	protected override bool ListViewTypeButtonEnabled
	{
		get { return false; }
	}	

	protected override bool SortButtonEnabled
	{
		get { return false; }
	}	

	protected override bool SearchButtonEnabled
	{
		get { return false; }
	}	
	
	protected override SortTypes DefaultSortType {
		get {
			return SortTypes.Id;
		}
	}
	
	protected override ListItemViewTypes DefaultViewType {
		get {
			return ListItemViewTypes.IconsWithDetailsOverlay;
		}
	} 
	
	protected override ListItem DefaultSelectedListItem {
		get {
			return null;	
		}
	}
	
	protected override IEnumerator LoadListItems() {
		// Ids start at 1 and follow the order of sceneNamesToShow. The id advances outside the
		// try, so a scene whose item fails still uses up its id and later ids keep their
		// positions.
		int id = 1;
		if (sceneNamesToShow == null) {
			sceneNamesToShow = BreedingSceneNames.SceneNames;
		}
		foreach (var sceneName in sceneNamesToShow) {
			try {
				// Create list item
				var item = new ListItem();
				item.id = id;
				item.name = sceneName;
				item.addSpacesToName = true;
				item.removeTextBeforeFirstDot = true;
				if (notSelectableSceneNamesAndReasons != null) {
					// The key list is rebuilt for each scene, and the reason shown is the
					// dictionary value for that exact name.
					var notSelectableSceneNames = new List<string>(notSelectableSceneNamesAndReasons.Keys);
					if (notSelectableSceneNames.Contains(sceneName)) {
						item.selectable = false;
						item.notSelectableItemMessage = notSelectableSceneNamesAndReasons[sceneName];
					}
				}
				item.locked = lockedSceneNames != null && lockedSceneNames.Contains(sceneName);
				// Add it to the list box
				ListItemDidLoad(item);
			}
			catch (Exception exc) {
				Debug.Log(exc);
			}
			id++;
			// Yielding after every scene spreads the load over frames, one item per frame.
			yield return null;
		}
		yield return null;
		AllListItemsLoadFinshed();
		yield return null;
	}
	
	protected override void OnPreviewTextureRequested(ListItem item) {
		try {
			base.OnPreviewTextureRequested(item);
			// Base handling runs first, and the rendering runs in a coroutine so this request
			// returns at once.
			StartCoroutine(GenerateTexturePreviewAndSummaryCoroutine(item));
		}
		catch (Exception exc) {
			Debug.Log(exc);		
		}
	}
	
	IEnumerator GenerateTexturePreviewAndSummaryCoroutine(ListItem item) {
		List<string> sortedAuthors = new List<string>();
		List<Pedigree> pedigrees = new List<Pedigree>();
		List<Pedigree> pedigreesSortedByAge = new List<Pedigree>();
		// Horse indices run from 1 to GameState.NumHorseInfo inclusive. Only horses older than
		// configPony.coltAge are gathered, and a horse whose pedigree lookup throws is logged and
		// skipped.
		for (int i = 1; i <= GameState.NumHorseInfo; i++) {
			if (HorseInfo.GetCurrentAge(i) > configPony.coltAge) {		
				try {
					Pedigree pedigree = HorseInfo.GetHorsePedigree(i);
					pedigrees.Add(pedigree);
				}
				catch (Exception exc) {
					Debug.Log(exc);		
				}
			}
		}
		// Sort pedigrees by age
		pedigreesSortedByAge = new List<Pedigree>(pedigrees);
		// CompareByAge sorts ascending, so the oldest pedigrees sit at the end and the youngest at
		// the start.
		pedigreesSortedByAge.Sort(CompareByAge);
		int maxOlderPedigrees = 3;
		int maxYoungerPedigrees = 3;
		int numOlderPedigrees = 0;
		int numYoungerPedigrees = 0;
		// With 5 pedigrees: older = min(3, 5 / 2) = 2 and younger = min(3, 5 − 2) = 3. With 0
		// pedigrees both are 0.
		numOlderPedigrees = Mathf.Min(maxOlderPedigrees, pedigreesSortedByAge.Count / 2);
		numYoungerPedigrees = Mathf.Min(maxYoungerPedigrees, pedigreesSortedByAge.Count - numOlderPedigrees);
		foreach (var pedigree in pedigreesSortedByAge) {	
			int age = (int)pedigree.age;
			// Yields one frame for each pedigree at least as old as the numOlderPedigrees-th
			// oldest. The count check comes first, so an empty or one-entry list is never indexed.
			if (numOlderPedigrees > 0 && age >= pedigreesSortedByAge[pedigreesSortedByAge.Count - numOlderPedigrees].age) {
				yield return null;
			}			
		}
		yield return null;
		foreach (var pedigree in pedigreesSortedByAge) {	
			int age = (int)pedigree.age;
			// Yields one frame for each pedigree no older than the numYoungerPedigrees-th
			// youngest. The index is in range because the list has entries whenever
			// numYoungerPedigrees is positive.
			if (numYoungerPedigrees > 0 && age <= pedigreesSortedByAge[numYoungerPedigrees - 1].age) {
				yield return null;
			}			
		}
		yield return null;
		yield return null;
		yield return new WaitForSeconds(0.5f);
		while (finishedCaptureFilmingAreaClosing == false) {
			yield return null;
		}
		var cam = item.previewRenderedGameObject.transform.Find("Camera").GetComponent<Camera>();
    	cam.targetTexture = TextureUtils.CreateRenderTextureWithUInt32R8G8B8A8Format(512, 512);
		cam.ResetReplacementShader();
		// The camera renders once normally, then again into the same target with RenderWithLight
		// replacing shaders by their RenderType tag.
		cam.Render();
		cam.RenderWithShader(Shader.Find("Mengine/RenderWithLight"), "RenderType");
		item.description = string.Empty;
		var authors = new List<string>(sortedAuthors);
		foreach (var author in authors) {
			if (sortedAuthors.IndexOf(author) < sortedAuthors.Count - 1 && sortedAuthors.Count > 1) {
				item.description += ", ";
			}
			item.description += author;
		}
		OnPreviewTextureRequestedHandleFinished(item);
	}
	
	void OnPreviewTextureRequestedHandleFinished(ListItem item) {
		// The path is built from the item's name, and the as cast leaves the texture null when no
		// Texture2D is found there.
		item.previewTexture = Resources.Load(Paths.PathToBuiltInScenePreview(item.name)) as Texture2D;
	}
	
	static int CompareByAge(Pedigree x, Pedigree y)
    {
       // Ordering is by age only. Equal ages compare as 0, and List.Sort is not stable, so
       // pedigrees of the same age may come out in any order.
       if (x.age < y.age) return -1;
       if (x.age > y.age) return 1;
       return 0;
    }
	
	protected override void OnPreviewTextureNotNeeded(ListItem item) {
		base.OnPreviewTextureNotNeeded(item);
		try {
			// Base handling runs before the textures are destroyed, and a failure while destroying
			// is only logged.
			item.DestroyPreviewAndAvatarTextures();
		}
		catch (Exception exc) {
			Debug.Log(exc);		
		}
	}
	
	protected override void OnSearchStringChanged() {
		// DO NOTHING
	}	
	
	protected override void OnSortTypeChanged() {
		// DO NOTHING
	}
	
	protected override void OnViewTypeChanged() {
		// DO NOTHING
	}	
		
	protected override void OnListItemSelected(ListItem listItem) {
		// DO NOTHING
	}
	
	protected override void OnEditButtonPressed() {
		// DO NOTHING
	}
	
	protected override void OnBackButtonPressed() {
		DefaultGoBack();
	}
	
	protected override void DeleteSelectedItem() {
		// DO NOTHING
	}
	
}
