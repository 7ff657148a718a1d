/*
 * Shows a paged column of cropped horse texture previews built from a sort-order list, and raises
 * TextureSelected with a freshly loaded full texture when a row is clicked. Start reads the
 * description lines and loads the first page. LoadListItems rebuilds the current page
 * (webPageIndex) from those lines. ClearListItems destroys the page's preview textures before each
 * rebuild and again in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ListHorseTexturesMenuScript : ListItemsScriptBase
{
	public delegate void TextureSelectedEventHandler(Texture2D textureBytes);

	public event
	TextureSelectedEventHandler TextureSelected;

	/// <summary>
	/// Per-row state: a cropped preview that this menu destroys itself, plus the breed and texture
	/// number needed to reload the full texture when the row is chosen.
	/// </summary>
	private class ListItemWithPreview
	{
		public Texture2D previewTexture;

		public AnimalBreeds animalBreed;
		public int textureNumber;

		public
		ListItemWithPreview() { }

		public
		ListItemWithPreview(Texture2D previewTexture, AnimalBreeds animalBreed, int textureNumber)
		{
			this.previewTexture = previewTexture;
			this.animalBreed = animalBreed;
			this.textureNumber = textureNumber;
		}
	}

	/// <summary>
	/// One parsed line per texture from the sort-order list. LoadListItems reads element 1 as an
	/// AnimalBreeds name and element 2 as an integer texture number.
	/// </summary>
	List<string[]> texturesDescriptions;
	List<ListItemWithPreview> contestItems;
	
	ListItemWithPreview selectedItem;
	
	protected override int WEB_NUM_ITEMS_PER_PAGE { get { return 3; } }
	
	/// <summary>
	/// Width is the hBase fraction of the screen width and height is five times that, anchored
	/// bottom-right with an icon-button gap. For example, a screen width of 1000 and an hBase of
	/// 0.1 give a 100 by 500 dialog.
	/// </summary>
	protected Rect DialogRect
	{
		get
		{
			float w = Screen.width * hBase;
			float h = w * 5;
			float x = Screen.width - w - UIUtils.IconButtonWidthHeight;
			float y = Screen.height - h - UIUtils.IconButtonWidthHeight;
			
			Rect r = new Rect(x, y, w, h);
			
			return r;
		}
	}
	
	protected float ArrowWH
	{
		get { return hBase * DialogRect.height; }
	}
	
	/// <summary>
	/// Takes one arrow-sized band off the top and the bottom. With a 500 px dialog and 50 px
	/// arrows, 400 px are left, so each of the three rows in OnGUI is about 133 px tall.
	/// </summary>
	protected Rect ItemsRect
	{
		get
		{
			Rect r = DialogRect;
			float vh = r.height - 2 * ArrowWH;
			
			return new Rect(r.x, r.y + ArrowWH, r.width, vh);
		}
	}
	
	protected override Rect UpArrowRect
	{
		get
		{
			Rect r = DialogRect, r2;
			r2 = new Rect(r.x + (DialogRect.width - ArrowWH) / 2, DialogRect.y, ArrowWH, ArrowWH);
			
			return r2;
		}
	}
	
	protected override Rect DownArrowRect
	{
		get
		{
			Rect r = DialogRect, r2;
			// The down arrow starts half an arrow above the dialog's bottom edge, so it straddles
			// that edge.
			r2 = new Rect(r.x + (DialogRect.width - ArrowWH) / 2, DialogRect.yMax - ArrowWH * 0.5f, ArrowWH, ArrowWH);
			
			return r2;
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		base.Start();

		contestItems = new List<ListItemWithPreview>();

		// Must run before LoadListItems, which indexes into these descriptions.
		texturesDescriptions = BuiltInSpritePackages.ReadLinesAtPath(Paths.PathToTexturesSortOrderList(AnimalTypes.Horse));

		LoadListItems();
	}
	
	void OnDestroy()
	{
		ClearListItems();
		
		base.OnDestroy();
	}
	
	void OnGUI()
	{
		try
		{
			float itemVH = ItemsRect.height / WEB_NUM_ITEMS_PER_PAGE;

			DrawArrowsAndStatusMessage(contestItems != null && contestItems.Count > 0);
			
			if(contestItems!=null)
			{
				for(int i=0; i<contestItems.Count ; i++)
				{
					ListItemWithPreview item = contestItems[i];
					Rect r = new Rect(ItemsRect.x, ItemsRect.y + i * itemVH, ItemsRect.width, itemVH);
					
					// The invisible full-row button is drawn before the preview, so the image
					// paints over it while clicks on the row still register.
					if(GUI.Button(r, string.Empty, UIUtils.InvisibleButtonStyle))
					{
						selectedItem = item;
						OnEditButtonPressed();
					}
					
					if(item.previewTexture!=null)
					{
						GUI.DrawTexture(r, item.previewTexture, ScaleMode.ScaleAndCrop);
					}
				}
				
				if(!downloadInProgress)
				{
					if(contestItems!=null && contestItems.Count > 0)
					{
						// Shows the 1-based range of the visible items. For example, page 2 with
						// three items reads "7 - 9".
						GUI.Label(new Rect(ItemsRect.x, ItemsRect.yMax, ItemsRect.width, UIUtils.dialogButtonHeight), string.Format("{0} - {1}", webPageIndex * WEB_NUM_ITEMS_PER_PAGE + 1, webPageIndex * WEB_NUM_ITEMS_PER_PAGE + contestItems.Count), UIUtils.LabelStyleRightWhite);
					}
				}
				
			}	// if(contestItems!=null)
			
			Rect r2;
			if(UIUtils.CloseButton(ItemsRect.x - 30 * UIUtils.GUIScale, ItemsRect.yMin - 15 * UIUtils.GUIScale, out r2))
			{
				DefaultGoBack();
			}
		}
		catch(Exception e)
		{
			Debug.Log(e);
		}
	}
	
	protected override void LoadListItems()
	{
		ClearListItems();
		
		// Page 1 covers indices 3, 4 and 5. Running past the last description records the current
		// page as maxPageIndex and ends the page early.
		for(int i=webPageIndex * 3 ; i<webPageIndex * 3 + 3 ; i++)
		{
			if(i>texturesDescriptions.Count -1)
			{
				maxPageIndex = webPageIndex;
				break;
			}

			string [] texturesDesc = texturesDescriptions[i];

			AnimalBreeds animalBreed = (AnimalBreeds) Enum.Parse(typeof(AnimalBreeds), texturesDesc[1]);
			int textureNumber = int.Parse(texturesDesc[2]);

			Texture2D previewTexture = null;
			// Tries the 1024 texture first and falls back to the device-sized one.
			Texture2D fullTexture = AnimalFactory.LoadBuiltInTextureForAnimal(AnimalTypes.Horse, animalBreed, textureNumber, 1024, true);

			if(fullTexture==null)
				fullTexture = AnimalFactory.LoadBuiltInTextureForAnimal(AnimalTypes.Horse, animalBreed, textureNumber, AnimalFactory.DeviceTextureSize, true);

			if(fullTexture!=null)
			{
				// For a 1024 texture the crop call receives 256, 682, 256 and 256. The full
				// texture is destroyed at once because only the crop is kept.
				previewTexture = PaintUtils.SubTexture(fullTexture, fullTexture.width/4, (int) (fullTexture.height/1.5f), fullTexture.width/4, fullTexture.height/4);
				Destroy(fullTexture);
				fullTexture = null;
			}

			ListItemWithPreview listItem = new ListItemWithPreview(previewTexture, animalBreed, textureNumber);

			contestItems.Add(listItem);

		}	// for(int i=webPageIndex * 3 ; i<webPageIndex * 3 + 3 ; i++)
		
	}	// void LoadListItems()
	
	void OnEditButtonPressed()
	{
		if(selectedItem!=null && TextureSelected!=null)
		{
			// Reloads the full texture at device size on each selection. Nothing is loaded when no
			// handler is subscribed.
			Texture2D texture = AnimalFactory.LoadBuiltInTextureForAnimal(AnimalTypes.Horse, selectedItem.animalBreed, selectedItem.textureNumber, AnimalFactory.DeviceTextureSize, true);
			TextureSelected(texture);
		}
	}
	
	void OnListItemSelected( ListItemWithPreview listItem)
	{
		OnEditButtonPressed();
	}
	
	protected void OnBackButtonPressed()
	{
		DefaultGoBack();
	}
	
	void ClearListItems()
	{
		// Textures are Unity objects that are not freed by clearing the list, so each preview is
		// destroyed first. Each destroy is guarded, so one failure does not stop the rest.
		selectedItem = null;
		
		if(contestItems!=null)
		{
			foreach(ListItemWithPreview item in contestItems)
			{
				try
				{
					if(item.previewTexture != null)
					{
						Destroy(item.previewTexture);
						item.previewTexture = null;
					}
				}
				catch(System.Exception e)
				{
					Debug.Log (e);
				}
			}
			contestItems.Clear();
		}	
	}
}
