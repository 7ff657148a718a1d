/*
 * Lists course design images to pick from: a fixed first entry that opens a photo picker, then
 * custom images followed by built-in ones, loaded a few per frame. Pressing Design on an entry
 * stores its name (or null for the new-design entry) in the game parameters, moves to the next
 * navigation step and destroys this component. When the component is enabled, OnEnable saves any
 * texture left in the temporary parameters as a custom image, selects it and reloads the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using EvviTor;

public class ListCourseDesignImagesMenuScript : ListItemsMenuScript {

	/// <summary>
	/// Serves both as the display text and as the marker OnEditButtonPressed matches to clear the
	/// selected image.
	/// </summary>
	private const string None = "<New Design>";
	private const string LOAD_FROM_LIBRARY = "<Load course design image from photos>";

	public override TextAnchor TitleAlignment
	{
		get
		{
			return TextAnchor.MiddleCenter;
		}
	}

	protected override string Title
	{
		get
		{	
			return TextManager.GetText("Course Plans");
		}
	}
	
	protected override ListItem NewItem
	{
		get
		{
			ListItem item = new ListItem();
			item.name = None;
			return item;
		}
	}
	
	
	/// <summary>
	/// Builds a new item on each call, so it is recognised by name, not by reference.
	/// </summary>
	protected ListItem LoadFromPhotosItem
	{
		get
		{
			ListItem item = new ListItem();
			item.name = LOAD_FROM_LIBRARY;
			return item;
		}
	}
	
	protected override string EditButtonTitle
	{
		get
		{
			return TextManager.GetText("Design");
		}
	}
	
	protected override bool ShowItemsDescription
	{
		get
		{
			return true;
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
			if(!string.IsNullOrEmpty(NavigationController.GameParams.SelectedCourseDesignImageName))
			{
				ListItem item = new ListItem();
				item.name = NavigationController.GameParams.SelectedCourseDesignImageName;
				return item;
			}
			return null;
		}
	}
	
	protected override IEnumerator LoadListItems()
	{		
		// The photo entry is added before all image names.
		ListItemDidLoad(LoadFromPhotosItem);
		
		int numItemsLoaded = 0;
		List<string> allCourseDesignImageNames = new List<string>();
		allCourseDesignImageNames.AddRange(SpritePackages.CourseDesignCustomImageNames);
		allCourseDesignImageNames.AddRange(BuiltInSpritePackages.CourseDesignImagesList);
		
		foreach(string courseDesignName in allCourseDesignImageNames)
		{
			ListItem item = new ListItem();
			item.name = courseDesignName;
			item.description = string.Empty;
			
			ListItemDidLoad(item);
			
			numItemsLoaded++;
			// Yields after every sixth item. For example, 14 names yield after the 6th and the
			// 12th, then finish.
			if(numItemsLoaded % 6== 0)
			{
				yield return null;
			}
		}
		
		AllListItemsLoadFinshed();
		
		yield return null;
	}
	
	protected override void OnSortTypeChanged()
	{
	}
	
	protected override void OnViewTypeChanged()
	{
	}
	
	protected override void DeleteSelectedItem()
	{	
		OnSelectedItemDeleted();
	}
	
	protected override void OnSearchStringChanged()
	{
	}
	
	protected override void OnListItemSelected(ListItem listItem)
	{
	}
	
	protected override void OnEditButtonPressed()
	{
		// The photo entry opens the picker and returns without navigating, leaving this component
		// in place.
		if(string.Equals(selectedListItem.name, LoadFromPhotosItem.name))
		{
			CustomImagePicker.Show(this, true);
			return;
		}
		if(string.Equals(selectedListItem.name, None))
		{
			NavigationController.GameParams.SelectedCourseDesignImageName = null;
		}
		else
		{
			NavigationController.GameParams.SelectedCourseDesignImageName = selectedListItem.name;
		}
		
		NavigationController.GoNext(0);
		
		// Removes this menu component at once after navigating.
		DestroyImmediate(this);
	}
	
	protected override void OnBackButtonPressed()
	{
		DefaultGoBack();
	}
	
	private void OnEnable()
	{
		try
		{
			// Both a name and a texture must be present; otherwise only the temporary values are
			// cleared below.
			if(!string.IsNullOrEmpty(NavigationController.TempParams.LoadedTextureName) && NavigationController.TempParams.LoadedTexture != null)
			{
				try
				{
					string filename = NavigationController.TempParams.LoadedTextureName;
					Texture2D tex = NavigationController.TempParams.LoadedTexture;
					SpritePackages.SaveCustomCourseDesignImage(filename, tex);
					// Clears any selected course design and selects the newly saved image by its
					// file name.
					NavigationController.GameParams.SelectedCourseDesign = null;
					NavigationController.GameParams.SelectedCourseDesignImageName = filename;
					Destroy(tex);
				}
				catch(Exception exc)
				{
					Debug.Log(exc);
				}
				finally
				{
					// Runs even if saving fails, so the list is refreshed either way.
					ReloadListItemsAsync();
				}
			}
		}
		catch(Exception exc)
		{
			Debug.Log(exc);
		}
		// Cleared in every case, so the same texture is not saved again the next time the
		// component is enabled.
		NavigationController.TempParams.LoadedTextureName = null;
		NavigationController.TempParams.LoadedTexture = null;
	}
}
