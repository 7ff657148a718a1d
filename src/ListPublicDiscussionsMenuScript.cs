/*
 * Lists public discussion chats fetched page by page from the web API. Choosing a row opens that
 * chat in the scene's ChatScript, while a row with a non-positive id, such as the one NewItem
 * builds, starts a new discussion. LoadListItems either requests a page at once or starts a login
 * tagged with the type name, and that login's LoginEvent reply triggers the same request. Each
 * page reply is turned into list items within the event handler itself, all in one call. The style
 * getters give the list blue-text copies of the shared white styles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvviTor;
using System;

public class ListPublicDiscussionsMenuScript : ListItemsMenuScript
{	
	private void Start()
	{
		base.Start();

		webSelected = true;
		apiClient.LoginEvent += HandleLoginEvent;
		apiClient.GetPublicDiscussionsChatsEvent += HandleGetPublicDiscussionsChatsEvent;
	}
	
	/// <summary>
	/// Unsubscribes before base.OnDestroy; an exception from either step is logged, not thrown.
	/// </summary>
	protected void OnDestroy()
	{
		try
		{
			if (apiClient != null)
			{
				apiClient.LoginEvent -= HandleLoginEvent;
				apiClient.GetPublicDiscussionsChatsEvent -= HandleGetPublicDiscussionsChatsEvent;
			}

			base.OnDestroy();
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}

	/// <summary>
	/// Public, so callers outside this class can refresh the list.
	/// </summary>
	public void Reload()
	{
		ReloadListItemsAsync();
	}
	
	protected override IEnumerator LoadListItems()
	{
		// An exception while starting the login or the page request is logged, and the coroutine
		// still yields once.
		try
		{
			if (string.IsNullOrEmpty(ApiClient.Token))
			{
				apiClient.AuthenticateLocalUser(GetType().ToString());
			}
			else
			{
				LoadWebListItems();			
			}
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
		
		yield return null;
	}
	
	private void LoadWebListItems()
	{		
		ResultSetFilter filter = new ResultSetFilter();
		filter.SearchString = searchString;
		filter.SortType = (int) sortType;
		filter.NumRowsPerPage = WEB_NUM_ROWS_PER_PAGE;
		filter.PageIndex = webPageIndex;
		
		apiClient.GetPublicDiscussionsChatsAsync(filter);
	}
	
	private void HandleLoginEvent(object resp, string error, object userObject)
	{
		try
		{
			// Logins tagged by other scripts are ignored, so only this menu's own login leads to a
			// page request.
			if (!object.Equals(GetType().ToString(), userObject))
			{
				return;
			}
	
			if (resp != null)
			{
				LoadWebListItems();
			}	
			else
			{
				WebListItemsPageLoadError(error);
			}
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}
	
	private void HandleGetPublicDiscussionsChatsEvent(object resp, string error, object userObject)
	{
		try
		{
			GetPublicDiscussionChatsResponse discussionsResp = resp as GetPublicDiscussionChatsResponse;
			
			if (discussionsResp != null)
			{	
				// Every chat of the page becomes a list item in this one call; a chat whose
				// conversion throws is logged and skipped.
				foreach (ChatInfo chat in discussionsResp.Chats)
				{
					try
					{
						ListItem item = new ListItem();
						
						ListItemsMenuUtils.AddListItemPropertiesFromChatInfo(item, chat);
						
						ListItemDidLoad(item);
					}
	                catch (Exception e)
	                {	
						Debug.Log(e);
					}
				}
				
				// Say the page size is 20: 20 chats ask for the next page, while 7 chats or a
				// pending reload end loading.
				if (discussionsResp.Chats.Length < WEB_NUM_ROWS_PER_PAGE || LoadListItemsRequestPending)
				{
					AllListItemsLoadFinshed();
				}
				else
				{
					WebListItemsPageLoaded();
				}
			}
			else
			{
				// Any reply that is not a GetPublicDiscussionChatsResponse counts as a page load
				// error, even when error is empty.
				WebListItemsPageLoadError(error);
			}
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}
	
	protected override void OnListItemSelected(ListItem listItem)
	{
		if (listItem != null)
		{
			// The scene object named Chat is looked up anew on each selection.
			ChatScript chatScript = GameObject.Find("Chat").GetComponent<ChatScript>();
			
			if (chatScript != null)
			{
				// A positive id opens that existing chat by id and name; the -1 of NewItem, or any
				// id up to 0, creates a new discussion.
				if (listItem.id > 0)
				{
					chatScript.OpenPublicChatWindow(listItem.id, listItem.name);
				}
				else
				{
					chatScript.CreateNewPublicDiscussion();
				}
			}
		}
	}

	protected override void OnEditButtonPressed()
	{
	}
	
	protected override void OnBackButtonPressed()
	{
		DefaultGoBack();
	}
	
	protected override string Title
	{
		get
		{
			return "Public Discussions";
		}
	}

	protected override ListItem NewItem
	{
		get
		{
			ListItem item = new ListItem();
			
			item.id = -1; // hack to indicate the new item
			item.name = "New discussion";
			item.dateModified = DateTime.Now;

			return item;
		}
	}
	
	protected override string EditButtonTitle
	{
		get
		{
			// Together with the empty OnEditButtonPressed, the edit button does nothing in this
			// menu.
			return string.Empty;
		}
	}
	
	protected override bool ShowItemsDescription
	{
		get
		{
			return true;
		}
	}
	
	protected override SortTypes DefaultSortType
	{
		get
		{
			return SortTypes.Date;
		}
	}
	
	protected override ListItemViewTypes DefaultViewType
	{
		get
		{
			// Rows use the List view here, where the player menus default to Details.
			return ListItemViewTypes.List;
		}
	}

	public override TextAnchor TitleAlignment
	{
		get
		{
			return TextAnchor.MiddleCenter;
		}
	}

	protected override GUIStyle ListButtonStyle
	{
		get
		{
			// A copy of UIUtils.ButtonStyleWhite is changed here, like the copies made by the
			// other style getters below.
			GUIStyle style =  new GUIStyle(UIUtils.ButtonStyleWhite);

			UIUtils.MakeTextBlue(style);

			// All three states share one texture, so a row's background stays the same across
			// normal, hover and active.
			style.normal.background = UIUtils.AlmostWhiteTexture2;
			style.active.background = UIUtils.AlmostWhiteTexture2;
			style.hover.background = UIUtils.AlmostWhiteTexture2;

			return style;
		}
	}
	
	protected override GUIStyle ListButtonStyleSelected
	{
		get
		{
			GUIStyle style = new GUIStyle(UIUtils.ListButtonStyleWhiteSelected);
			
			UIUtils.MakeTextBlue(style);

			return style;
		}
	}
	
	protected override GUIStyle ButtonStyle
	{
		get
		{
			GUIStyle style = new GUIStyle(UIUtils.ButtonStyleWhite);
			
			UIUtils.MakeTextBlue(style);
			
			return style;
		}
	}
	
	protected override GUIStyle ButtonStyleSelected
	{
		get
		{
			GUIStyle style = new GUIStyle(UIUtils.ButtonStyleWhiteSelected);
			
			UIUtils.MakeTextBlue(style);
			
			return style;
		}
	}

	protected override GUIStyle TextFieldStyle
	{
		get
		{
			GUIStyle style = new GUIStyle(UIUtils.TextFieldStyleWhite);
			
			UIUtils.MakeTextBlue(style);
			
			return style;
		}
	}
}
