/*
 * Shows food item types as icons to choose from, one item per type, with ids counting up from 1.
 * If foodItemTypesToShow is unset when loading starts, it is filled with every FoodItemTypes
 * value. The search, sort, view, selection, edit and delete hooks do nothing, so the menu only
 * lists items and goes back through DefaultGoBack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// List food items
/// </summary>
public class ListFoodItemTypesMenuScript : ListItemsMenuScript
{
	/// <summary>
	/// Sets which types are listed and in what order; null means all of them, and LoadListItems
	/// replaces null with the full list, which later loads reuse.
	/// </summary>
	public List<FoodItemTypes> foodItemTypesToShow;
	
	// MARK: - ListItemsMenuScript overrides	

	protected override string Title {
		get {
			return "Food";
		}
	}
	
	public override TextAnchor TitleAlignment
	{
		get
		{
			return TextAnchor.MiddleCenter;
		}
	}
	
	protected override string EditButtonTitle
	{
		get {
			return "Choose";
		}
	}

	protected override bool ShowItemsDescription
	{
		get {
			return false;
		}
	}
	
	protected override bool ListViewTypeButtonEnabled
	{
		get {
			return false;
		}
	}

	protected override bool SortButtonEnabled
	{
		get {
			return false;
		}
	}

	protected override SortTypes DefaultSortType
	{
		get {
			return SortTypes.Id;
		}
	}
	
	protected override ListItemViewTypes DefaultViewType {
		get
		{
			return ListItemViewTypes.Icons;
		}
	}
	
	protected override ListItem DefaultSelectedListItem {
		get {
			return null;
		}
	}

	/// <summary>
	/// Adds one item per frame in list order, named after the enum value, e.g. a list of two types
	/// gives ids 1 and 2, then signals that loading has finished.
	/// </summary>
	protected override IEnumerator LoadListItems()
	{
		int id = 1;
		
		if (this.foodItemTypesToShow == null)
		{
			// Add all food item types
			this.foodItemTypesToShow = new List<FoodItemTypes>();
			foreach (var value in Enum.GetValues(typeof(FoodItemTypes)))
			{
				this.foodItemTypesToShow.Add((FoodItemTypes)value);
			}

		}
		
		foreach (FoodItemTypes type in foodItemTypesToShow)
		{
			ListItem item = new ListItem();
			item.id = id;
			item.name = type.ToString();
			
			ListItemDidLoad(item);
			id++;
			
			yield return null;
		}
		
		yield return null;
		
		AllListItemsLoadFinshed();
		
		yield return null;
	}
	
	protected override void OnSearchStringChanged()
	{
		// Do nothing
	}
	
	protected override void OnSortTypeChanged()
	{
		// Do nothing
	}
	
	protected override void OnViewTypeChanged()
	{
		// Do nothing
	}

	protected override void OnListItemSelected(ListItem listItem)
	{
		// Do nothing
	}	
	
	protected override void OnEditButtonPressed()
	{
		// Do nothing
	}

	protected override void OnBackButtonPressed()
	{
		DefaultGoBack();
	}

	protected override void DeleteSelectedItem()
	{
		// Do nothing
	}

}
