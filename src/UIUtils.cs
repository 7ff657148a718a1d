/*
 * Holds the data for one list row and draws that row with Unity's immediate-mode GUI. ListItem
 * keeps identity, sort keys and display text: Line1 and Line2 derive the text from the name and
 * parameters. ListItemView.DrawListItemButton is called every GUI pass with a ListItem. It picks
 * rectangles according to the view type, then draws in a fixed order: background, chat and delete
 * buttons, the row button, preview, avatar, labels, checkbox and overlays. It returns whether the
 * row itself was clicked. DestroyPreviewAndAvatarTextures frees the textures a row holds.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ListItem
{
	public Guid guid;
	public long id;
	public string name;
	public DateTime dateModified;
	public string description = string.Empty;
	public string parameter1 = string.Empty;
	public string parameter2 = string.Empty;
	public DateTime dateModified2 = DateTime.MinValue;
	public float type2Parameter;
	public string typeParameter = string.Empty;
	public Texture2D previewTexture;
	public GameObject previewRenderedGameObject;
	public ScaleMode previewTextureScaleMode = ScaleMode.ScaleAndCrop;
	public Texture2D avatarTexture;
	public Texture2D [] awardTextures;
	public long chatId;
	public object userInfo;
	public bool checkOn;
	public bool addSpacesToName;
	public bool removeTextBeforeFirstDot;
	
	public bool textureRequestInProgress;
	public bool doNotRequestTexture;
	
	public bool selectable = true;
	public string notSelectableItemMessage = string.Empty;
	
	public bool locked;
	
	public bool visible;
	
	public bool bold;
	

	public
	ListItem()
	{
	}
		
	// To sort by name
	public static
	int CompareByName( ListItem item1, ListItem item2 )
	{
		// Ascending by name using the culture-sensitive string.Compare.
		return string.Compare(item1.name , item2.name);
	}
	
	public static
	int CompareByDateModified( ListItem item1, ListItem item2 )
	{
		// The arguments are swapped, so the newest dateModified sorts first.
		return DateTime.Compare(item2.dateModified , item1.dateModified);
	}
	
	public static
	int CompareByType( ListItem item1, ListItem item2 )
	{
		// Sorts typeParameter descending (arguments swapped), then type2Parameter ascending, then
		// name ascending. For example, "B" sorts before "A", and within the same type 1.5 sorts
		// before 2.0.
		int result = string.Compare(item2.typeParameter, item1.typeParameter);
		
		if(result==0)
		{
			if (item1.type2Parameter > item2.type2Parameter)
			    result = 1;
			else if (item1.type2Parameter < item2.type2Parameter)
		        result = -1;
			else
		        result = 0;
		}

		if(result==0)
			result = string.Compare(item1.name, item2.name);
		
		return result;
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}

    public override bool Equals(object obj)
    {
		ListItem other = obj as ListItem;

		if(other==null)
			return false;

		// Keys are tried in precedence order: guid when both guids are non-empty, else id when
		// both ids are positive, else name. Two items with the same guid but different ids are
		// equal. An item with an empty guid and id 5 equals another with id 5.
		if(guid!=Guid.Empty && other.guid!=Guid.Empty)
		{
			return guid.Equals(other.guid);
		}
		else if(id > 0 && other.id > 0)
		{
			return id == other.id;
		}
		else
		{
        	return string.Equals(name, other.name);
		}
    }

	public string Line1
	{
		get
		{
			// A null or empty name yields an empty string regardless of the flags.
			if(!string.IsNullOrEmpty(name))
			{
				string itemName = name;
				
				if(removeTextBeforeFirstDot)
				{
					int firstDotIndex = itemName.IndexOf(".");
					
					// The text up to the first dot is dropped only if the dot is not the last
					// character. "Horse.Arab_Grey" becomes "Arab_Grey", while "Name." stays
					// unchanged.
					if(firstDotIndex >= 0 && firstDotIndex < itemName.Length - 1)
						itemName = itemName.Substring(firstDotIndex+1, itemName.Length-firstDotIndex-1);
				}
				
				if(addSpacesToName)
				{
					// This branch does not replace underscores; only the else branch turns
					// "Arab_Grey" into "Arab Grey".
					return UIUtils.AddSpacesToSentence(itemName, false);
				}
				else
				{
					return itemName.Replace("_", " ");
				}
			}
			
			return string.Empty;
		}
	}
	
	public string Line2
	{
		get
		{
			// parameter1 "Foal" with parameter2 "Lv 2" gives "Foal [Lv 2]". parameter2 alone gives
			// " [Lv 2]" with a leading space.
			string line2 = string.Empty;
			
			if(!string.IsNullOrEmpty(parameter1))
				line2 += parameter1;
			
			if(!string.IsNullOrEmpty(parameter2))
				line2 += " [" + parameter2 + "]";
			
			return line2;
		}
	}
	
	public override string ToString()
	{
		string strText = Line1;
		
		// The newline condition matches exactly when Line2 is non-empty, so a name-only item has
		// no trailing newline.
		if(!string.IsNullOrEmpty(parameter1) || !string.IsNullOrEmpty(parameter2))
			strText += "\n";
			
		strText += Line2;
		
		return strText;
	}
	
	/// <summary>
	/// Each texture is destroyed under its own guard, and a field is nulled only after its destroy
	/// succeeds.
	/// </summary>
	public void DestroyPreviewAndAvatarTextures()
	{
		if(previewTexture != null)
		{
			try
			{
				UnityEngine.Object.Destroy(previewTexture);
				previewTexture = null;
			}
			catch(System.Exception e)
			{
				Debug.Log(e);
			}
		}
		
		if(avatarTexture != null)
		{
			try
			{
				UnityEngine.Object.Destroy(avatarTexture);
				avatarTexture = null;
			}
			catch(System.Exception e)
			{
				Debug.Log(e);
			}
		}
	}
}

public class ListItemView
{
	private static Texture2D whiteTexture;
	private static Texture2D WhiteTexture
	{
		get
		{
			// Loaded lazily and cached. A null load result is retried on the next access.
			if (whiteTexture == null)
			{
				whiteTexture = (Texture2D) Resources.Load(Paths.BuiltInGUITexturePath("WhiteBackground"));
			}

			return whiteTexture;
		}
	}
	
	
	/// <summary>
	/// Returns true only when the row button was clicked, the item is selectable and not locked,
	/// and neither the chat nor the delete button was clicked in this call. A null item returns
	/// false with both out flags false.
	/// </summary>
	public static bool DrawListItemButton (ListItem item, Rect rect, ListItemViewTypes viewType, bool selected, bool checkbox, bool checkOn, bool showItemDescription, out bool chatButtonPressed, GUIStyle listButtonStyle, GUIStyle listButtonStyleSelected, bool showDeleteButtonOnItem, out bool deleteButtonPressed)
	{
		bool pressed = false;
		chatButtonPressed = false;
		deleteButtonPressed = false;

		GUIStyle styleWhiteBackground = new GUIStyle(UIUtils.BoxStyle);
		styleWhiteBackground.normal.background = WhiteTexture;

		if(item==null)
		{
			return pressed;
		}

		string line1 = item.Line1;
		
		string line2 = null;
		if(showItemDescription)
		{
			line2 = item.Line2;
		}
		
		if(line2==null)
			line2 = string.Empty;
		
		GUIStyle styleListButton = null;
		
		// Not-selectable styling wins over selected styling. The overlay view uses a
		// background-color style for unselected rows.
		if(!item.selectable)
			styleListButton = new GUIStyle(UIUtils.ListButtonStyleNotSelectable);
		else if(selected)
			styleListButton = new GUIStyle(listButtonStyleSelected);
		else
			styleListButton = new GUIStyle(viewType==ListItemViewTypes.IconsWithDetailsOverlay ? UIUtils.BackgroundColorButtonStyle : listButtonStyle);
		
		GUIStyle styleMainText = new GUIStyle(styleListButton);
		styleMainText.normal.background = null;
		styleMainText.wordWrap = true;
		// Portrait screens enlarge the main text by the aspect ratio clamped to 0.9–1.2. A 1080 by
		// 1920 screen has a ratio of 1.78, so it is clamped to 1.2 and font size 20 becomes 24.
		if(Screen.height > Screen.width)
			styleMainText.fontSize = Mathf.RoundToInt(styleMainText.fontSize * Mathf.Clamp( Screen.height / (1.0f * Screen.width), 0.9f, 1.2f));
		if(item.bold)
			styleMainText.fontStyle = FontStyle.Bold;

		GUIStyle styleDescriptionText = new GUIStyle(styleListButton);
		styleDescriptionText.normal.textColor = new Color(0.5f, 0.5f, 0.5f);
		styleDescriptionText.normal.background = null;
		// The description font is always scaled, clamped to 0.7–1.0. On a landscape 1920 by 1080
		// screen the ratio is 0.5625, so it is clamped to 0.7 and size 20 becomes 14.
		styleDescriptionText.fontSize = Mathf.RoundToInt(styleDescriptionText.fontSize * Mathf.Clamp( Screen.height / (1.0f * Screen.width), 0.7f, 1.0f));
		styleDescriptionText.wordWrap = true;
		if(item.bold)
			styleDescriptionText.fontStyle = FontStyle.Bold;
		
		
		Rect previewTextureRect = new Rect();
		Rect itemButtonRect = new Rect(rect.x, rect.y, rect.width, rect.height);
		Rect line1Rect = new Rect(rect.x, rect.y, rect.width, rect.height*0.7f);
		Rect line2Rect = new Rect(rect.x, rect.y + 0.45f * rect.height, rect.width, 0.6f * rect.height);
		Rect checkRect = new Rect(rect.x + rect.height + 2*UIUtils.dialogMargin, rect.y, rect.width/8, rect.height);

		Rect avatarRect = new Rect();

		if(item.avatarTexture!=null)
		{
			float avatarWidth = UIUtils.IconButtonWidthHeight/2;
			// Avatar is half an icon wide and keeps its aspect ratio. At a width of 32, a 200 by
			// 100 avatar is drawn 16 high. An empty Rect, with width 0, means no avatar is drawn.
			float avatarHeight = avatarWidth * item.avatarTexture.height / (item.avatarTexture.width*1.0f);
			
			avatarRect = new Rect(rect.x + rect.width - avatarWidth - 2*UIUtils.dialogMargin, 
				rect.y + 2*UIUtils.dialogMargin, 
				avatarWidth,
				avatarHeight);
		}
		
		switch(viewType)
		{
			case ListItemViewTypes.List:
				break;
				
			case ListItemViewTypes.Icons:
				// With a preview, the Icons view fills the row minus a 2*GUIScale margin and
				// zeroes both text rectangles. Their width checks later then skip the labels.
				if(item.previewTexture!=null)
				{
					float margin = 2 * UIUtils.GUIScale;
					line1Rect = new Rect();
					line2Rect = new Rect();
					
					previewTextureRect = new Rect(rect.x + margin, rect.y + margin, rect.width - 2*margin, rect.height - 2*margin);
				}

				avatarRect.y = rect.y + rect.height - avatarRect.height - 2*UIUtils.dialogMargin;

				if(!selected)
					styleListButton.normal.background = UIUtils.WhiteTexture;
				break;
				
			case ListItemViewTypes.Details:
				if(item.previewTexture!=null)
				{
					float margin = 2 * UIUtils.GUIScale;

					// A square preview takes the row height as its width; any other shape takes
					// the row width divided by 2.718. For a 540 by 100 row that is 100 or about
					// 199 px, and the text gets the remainder.
					float previewTextureWidth = item.previewTexture.width==item.previewTexture.height ? rect.height : rect.width/2.718f;
					float otherWidth = rect.width - previewTextureWidth;

					previewTextureRect = new Rect(rect.x + margin, rect.y + margin/2, previewTextureWidth - 2*margin, rect.height - margin);

					line1Rect = new Rect(previewTextureRect.xMax + UIUtils.IconButtonWidthHeight/2 - avatarRect.width/2, rect.y + margin/2, otherWidth - UIUtils.IconButtonWidthHeight, rect.height*0.7f);
					
					line2Rect = new Rect(previewTextureRect.xMax + margin, rect.y + 0.5f*rect.height, otherWidth - 2*margin, 0.6f * rect.height);
				}
				break;

			case ListItemViewTypes.IconsWithDetailsOverlay:
				// The overlay view places the title in the top 30% and the description near the
				// bottom, both drawn over a near-full-row preview, with light text colors.
				float imageMargin = 0.33f * UIUtils.GUIScale;

				line1Rect = new Rect(rect.x, rect.y, rect.width, rect.height * 0.3f);
				styleMainText.normal.textColor = new Color(1.0f, 1.0f, 0.95f);

				line2Rect = new Rect(rect.x, rect.yMax - UIUtils.dialogButtonHeight*0.7f, rect.width, UIUtils.dialogButtonHeight);
				styleDescriptionText.normal.textColor = new Color(0.8f, 0.8f, 0.8f);

				if(item.previewTexture!=null)
				{
					previewTextureRect = new Rect(rect.x + imageMargin, rect.y + imageMargin, rect.width - 2*imageMargin, rect.height - 2*imageMargin);
				}

				break;

		}	// switch(viewType)
		
		// Draw order matters: later calls paint over earlier ones, so the background box comes
		// first and the overlays come last.
		GUI.Box(rect, string.Empty, styleWhiteBackground);
		
		chatButtonPressed = false;
		
		// Draw chat button if we have a chat id
		float chatWidthHeight = UIUtils.IconButtonWidthHeight * 0.5f;
		Rect chatButtonRect = new Rect(rect.x + UIUtils.dialogMargin, rect.yMax-chatWidthHeight-UIUtils.dialogMargin, chatWidthHeight, chatWidthHeight);
		
		if(item.chatId > 0)
		{
			// The chat button is drawn invisible here; its icon is drawn later so it stays on top
			// of the preview.
			if(GUI.Button (chatButtonRect, "C", UIUtils.InvisibleButtonStyle))
			{
				chatButtonPressed = true;
			}
		}
		
		float deleteWidthHeight = UIUtils.dialogButtonHeight;
		// The delete button is centered on the row's right edge, so half of it lies outside the
		// row.
		Rect deleteButtonRect = new Rect(rect.xMax - (deleteWidthHeight/2), rect.y + rect.height/2 - (deleteWidthHeight/2), deleteWidthHeight, deleteWidthHeight);
		
		if(showDeleteButtonOnItem && GUI.Button (deleteButtonRect, string.Empty))
		{
			deleteButtonPressed = true;
		}
		
		if(!chatButtonPressed && !deleteButtonPressed)
		{
			// Skipped when chat or delete fired, so one click is not also taken as a row
			// selection.
			if(GUI.Button(itemButtonRect, string.Empty, styleListButton) && item.selectable && !item.locked)
			{
				pressed = true;
			}
		}
		
		// A zero-width rectangle marks "not used". GUI.color is forced to opaque white so any tint
		// does not affect the preview, then restored.
		if(previewTextureRect.width>0)
		{
			var oldColor = GUI.color;
			GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			
			GUI.DrawTexture(previewTextureRect, item.previewTexture, item.previewTextureScaleMode);
			
			GUI.color = oldColor;
		}
		
		if(avatarRect.width>0)
		{
			GUI.DrawTexture(avatarRect, item.avatarTexture, ScaleMode.ScaleToFit);
		}
		
		if(line1Rect.width>0)
			GUI.Label(line1Rect, line1, styleMainText);
		
		if(line2Rect.width>0)
			GUI.Label(line2Rect, line2, styleDescriptionText);
		
		if(checkbox)
		{
			GUI.Label(checkRect, checkOn ? "[V]" : "[  ]", UIUtils.LabelStyleCentered);
		}

		if(!item.selectable)
		{
			string noSelectText = string.IsNullOrEmpty(item.notSelectableItemMessage) ? TextManager.GetText("Not selectable") : item.notSelectableItemMessage;
			GUI.Label(new Rect(rect.x, rect.yMax-1.0f*UIUtils.dialogButtonHeight, rect.width, UIUtils.dialogButtonHeight), 
				noSelectText
				, styleListButton);
		}

		if(item.locked)
		{
			// The lock size is a fixed 64 px and is not scaled with GUIScale.
			int lockWidthHeight = 64;
			Rect lockAnchorRect = previewTextureRect.width>0 ? previewTextureRect : rect;
			// The lock icon is centred on the preview rect, or on the row when there is no preview.
			GUI.DrawTexture(new Rect(lockAnchorRect.center.x - lockWidthHeight/2, lockAnchorRect.center.y - lockWidthHeight/2, lockWidthHeight, lockWidthHeight), 
				(Texture2D)Resources.Load("GUI/BreedingGUISkin/Lock"));
		}

		try
		{
			// award textures
			if(item.awardTextures != null)
			{
				for(int t=0 ; t<item.awardTextures.Length ; t++)
				{
					if(item.awardTextures[t] != null)
					{
						// Awards are 30% of the row height, or 80% when there is no preview and
						// none will be requested.
						float awardWidthHeight = rect.height * 0.3f;
						
						if(item.previewTexture == null && item.doNotRequestTexture)
							awardWidthHeight = rect.height * 0.8f;
						
						Rect awardRect = new Rect();
						
						// In the Icons view, or without a preview, awards line up along the
						// bottom-left. Otherwise only indices 0 to 2 have fixed spots, and any
						// later index keeps a zero-sized Rect.
						if(viewType == ListItemViewTypes.Icons || item.previewTexture==null)
						{
							awardRect = new Rect(rect.x + t*awardWidthHeight, rect.y + rect.height - awardWidthHeight - UIUtils.dialogMargin, awardWidthHeight, awardWidthHeight);
						}
						else
						{
							if(t == 0)
								awardRect = new Rect(rect.x + 0.2356f*rect.width - 0.5f * awardWidthHeight, rect.y + rect.height - 1.632f*awardWidthHeight, awardWidthHeight*1.6f, awardWidthHeight*1.6f);
							else
								if(t == 1)
								awardRect = new Rect(rect.x + 0.1f * awardWidthHeight, rect.y + 0.1f*awardWidthHeight, awardWidthHeight, awardWidthHeight);
							else
								if(t == 2)
								awardRect = new Rect(rect.x + 0.38f*rect.width - 1.632f*awardWidthHeight, rect.y + 0.1f*awardWidthHeight, awardWidthHeight*1.6f, awardWidthHeight*1.6f);
						}
						
						GUI.DrawTexture(awardRect, item.awardTextures[t]);
					}
				}
			}
		}
		catch(System.Exception e)
		{
			Debug.Log(e);
		}

		if(item.chatId > 0)
		{
			GUI.DrawTexture(chatButtonRect, (Texture2D)Resources.Load(Paths.BuiltInGUITexturePath("Chat")));
		}
		
		if(showDeleteButtonOnItem)
		{
			// The icon is a third of the button size. With a 60 px button it is 20 by 20, starting
			// 30 px left of the row edge and vertically centered.
			deleteButtonRect = new Rect(rect.xMax - (deleteWidthHeight/2), rect.y + rect.height/2 - (deleteWidthHeight/6), deleteWidthHeight/3, deleteWidthHeight/3);
			GUI.DrawTexture(deleteButtonRect, (Texture2D)Resources.Load(Paths.BuiltInGUITexturePath("DeleteButton")));
		}
		
		
		return pressed;
	}
	
}
