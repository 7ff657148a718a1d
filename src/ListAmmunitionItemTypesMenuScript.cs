/*
 * Lists the ammunition item type names for the player to choose from, leaving out Any, None and
 * Reins. Choosing one writes its name into the label of the first child navigation node and moves
 * there. The ammunition items list parses the current node's label back into an
 * AmmunitionItemTypes value, so this name must stay an exact enum member name. Sorting, searching,
 * view switching, editing and item descriptions are all turned off.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ListAmmunitionItemTypesMenuScript : ListItemsMenuScript {

    protected override ListItem DefaultSelectedListItem
    {
        get
        {
            // No type is preselected when the list opens.
            return null;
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
            return null;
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

    protected override bool SearchButtonEnabled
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
            return "Ammunition";
        }
    }

    public override TextAnchor TitleAlignment
    {
        get
        {
            return TextAnchor.MiddleCenter;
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
		foreach(object o in Enum.GetValues(typeof (AmmunitionItemTypes))) {
            string itemName = o.ToString();
			// The types are compared by name, so these three are left out wherever they sit in the
			// enum.
			if(string.Equals(itemName, AmmunitionItemTypes.Any.ToString()) ||
				string.Equals(itemName, AmmunitionItemTypes.None.ToString()) ||
				string.Equals(itemName, AmmunitionItemTypes.Reins.ToString())) {
				continue;
			}

            ListItem listItem = new ListItem();
			listItem.name = o.ToString();
            
            ListItemDidLoad(listItem);
        }
        
        // All items are added within one frame; the coroutine then waits a frame before and after
        // reporting the load finished.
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
        // Nothing is removed here; only the base deletion callback runs.
        OnSelectedItemDeleted();
    }

    protected override void OnBackButtonPressed() {
		DefaultGoBack();
	}

    protected override void OnEditButtonPressed()
    {
        
    }

    protected override void OnListItemSelected(ListItem listItem)
    {
        // The label set here becomes the next screen's title and its item type.
        MenuNavigationPath.NavigationPath.currentNode.ChildNodes[0].Value.label = listItem.name;
        NavigationController.GoNext(0);
        
        // The component is removed immediately after navigating, not at the end of the frame.
        DestroyImmediate(this);
    }

    protected override void OnSearchStringChanged()
    {
        
    }
}
