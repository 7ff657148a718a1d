/*
 * Creates the built-in ammunition entries in the sprite package store and can download their
 * textures first. Start runs CreateAmmunition only when fewer ammunition names exist than built-in
 * entries; otherwise it moves straight to the next menu node. The coroutine frees memory and then
 * walks the built-in list. For each entry with a texture number above 1, it computes the next
 * numbered name for that type and item type and saves the entry under it. When the inherited
 * download flag is set, it first waits for the player's choice and fetches the texture through
 * DownloadTexture. The static helpers are shared with other menus or build default entries without
 * yielding.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class CreateAmmunitionMenuScript : CreateItemsMenuScript
{
	void Start ()
	{
		base.Start();
		// Only counts are compared, so a store holding as many names as there are built-in entries
		// counts as complete, whatever those names are.
		if (SpritePackages.AmmunitionNames.Count < BuiltInSpritePackages.BuiltInAmmunitionList.Count)
		{
			titleString = TextManager.GetText("Creating ammunition...");
			StartCoroutine( CreateAmmunition() );
		}
		else
		{
			GoNext();
		}
	}
	
	protected override string ItemType
	{
		get
		{ return TextManager.GetText("Ammunition"); }
	}
	
	void Update ()
	{
	}
	
	IEnumerator CreateAmmunition()
	{
		progress = 0;
		
		List<AmmunitionInfo> ammunitionToCreateList = BuiltInSpritePackages.BuiltInAmmunitionList;
		// Sets the bar total to one step per entry plus four; beyond the three setup steps,
		// progress only moves through the success callback of a download.
		progressBar.fullProgress = ammunitionToCreateList.Count + 4;
		
		yield return null;
		progress++;//1
		
		yield return null;
		progress++;//2
		
		Resources.UnloadUnusedAssets();
		
		yield return null;
		progress++;//3
		
		System.GC.Collect();
		
		yield return null;
		
		foreach (AmmunitionInfo info in ammunitionToCreateList)
		{
			yield return null;
			// Entries with a texture number of 1 or less are not created here.
			if (info.TextureNumber > 1)
			{
				if (download)
				{
					while (userChoice == UserChoice.None)
					{yield return null;}
					if (userChoice == UserChoice.Skip)
						break;
				}
				// The name number is one past the count of existing names of this type and item
				// type, so with two names already saved the new one is numbered 3.
				int nameNumber = SpritePackages.GetAmmunitionNamesOfType(info.AmmunitionType, info.AmmunitionItemType).Count + 1;
				// If that many names already exist, the entry counts as created; for example,
				// TextureNumber 2 with two existing names gives nameNumber 3 and is skipped.
				if (info.TextureNumber < nameNumber)
				{
					continue;
				}
				string name = info.AmmunitionType + " " + info.AmmunitionItemType + " " + nameNumber;
				info.Name = name;
				if (download)
				{
					// Waits for the whole download before saving; a failure sets downloadFailed
					// through the callback, and because the flag stays set, this entry and every
					// later one is not saved.
					yield return StartCoroutine( DownloadTexture(info.AmmunitionType, info.AmmunitionItemType, info.TextureNumber, IncreaseNumSuccessfulDownloadsAndProgress, SetDownloadFailedValue) );
				}
				if (!downloadFailed)
				{
					SpritePackages.SaveAmmunitionInfo(info, name);
				}
			}
			yield return null;
		}
		
		// After a failure the player leaves through the Ok button that OnGUI draws.
		if (!downloadFailed)
			GoNext();
		
		yield return null;
	}
	
	/// <summary>
	/// Fetches texture variant 0 for the given type, item type and number and writes it to the
	/// matching cache path. It reports success or failure through the optional callbacks, and
	/// callers yield on it to wait for the outcome.
	/// </summary>
	public static IEnumerator DownloadTexture (AmmunitionTypes type, AmmunitionItemTypes itemType, int textureNumber, System.Action increaseNumSuccessfulDownloads, System.Action<bool> SetDownloadFailedValue)
	{
		string url = Paths.CachedTextureWebUrl(type, itemType, textureNumber, 0);
		WWW www = new WWW(url);
		yield return www;
		if (www.bytesDownloaded > 0 && string.IsNullOrEmpty(www.error))
		{
			string saveTexturePath = Paths.CachedTexturePath(type, itemType, textureNumber, 0);
			string dir = saveTexturePath.Substring(0, saveTexturePath.LastIndexOf(Paths.DirectorySeparatorChar));
			if (!Directory.Exists(dir))
				Directory.CreateDirectory(dir);
			File.WriteAllBytes(saveTexturePath, www.bytes);
			if (increaseNumSuccessfulDownloads != null)
				increaseNumSuccessfulDownloads();
		}
		else
		{
			if (SetDownloadFailedValue != null)
				SetDownloadFailedValue(true);
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Checks only whether the cache file for that texture and model number exists on disk.
	/// </summary>
	public static bool IsTextureReadable (AmmunitionTypes type, AmmunitionItemTypes itemType, int textureNumber, int modelNumber)
	{
		string texPath = Paths.CachedTexturePath (type, itemType, textureNumber, modelNumber);
		return File.Exists(texPath);
	}
	
	/// <summary>
	/// Saves each built-in entry under its next numbered name unless an entry with that name
	/// already loads.
	/// </summary>
	public static void CreateDefaultAmmunition ()
	{
		List<AmmunitionInfo> ammunitionToCreateList = BuiltInSpritePackages.BuiltInAmmunitionList;

		foreach (AmmunitionInfo info in ammunitionToCreateList)
		{
			int nameNumber = SpritePackages.GetAmmunitionNamesOfType(info.AmmunitionType, info.AmmunitionItemType).Count + 1;
			string ammunitionName = info.AmmunitionType + " " + info.AmmunitionItemType + " " + nameNumber;
			if (SpritePackages.LoadAmmunitionInfo(ammunitionName) == null)
			{
				info.Name = ammunitionName;
				SpritePackages.SaveAmmunitionInfo(info, ammunitionName);
			}
		}
	}
	/// <summary>
	/// Saves every built-in boots entry under the next numbered name, without checking whether an
	/// entry with that name already exists.
	/// </summary>
	public static void CreateDefaultBoots ()
	{
		List<AmmunitionInfo> ammunitionToCreateList = BuiltInSpritePackages.BuiltInAmmunitionList;
		
		foreach (AmmunitionInfo info in ammunitionToCreateList)
		{
			if (info.AmmunitionItemType != AmmunitionItemTypes.Boots)
				continue;
			int nameNumber = SpritePackages.GetAmmunitionNamesOfType(info.AmmunitionType, info.AmmunitionItemType).Count + 1;
			string ammunitionName = info.AmmunitionType + " " + info.AmmunitionItemType + " " + nameNumber;
			{
				info.Name = ammunitionName;
				SpritePackages.SaveAmmunitionInfo(info, ammunitionName);
			}
		}
	}
	/// <summary>
	/// Works like CreateDefaultBoots, restricted to halter entries.
	/// </summary>
	public static void CreateDefaultHalters ()
	{
		List<AmmunitionInfo> ammunitionToCreateList = BuiltInSpritePackages.BuiltInAmmunitionList;
		
		foreach (AmmunitionInfo info in ammunitionToCreateList)
		{
			if (info.AmmunitionItemType != AmmunitionItemTypes.Halter)
				continue;
			int nameNumber = SpritePackages.GetAmmunitionNamesOfType(info.AmmunitionType, info.AmmunitionItemType).Count + 1;
			string ammunitionName = info.AmmunitionType + " " + info.AmmunitionItemType + " " + nameNumber;
			{
				info.Name = ammunitionName;
				SpritePackages.SaveAmmunitionInfo(info, ammunitionName);
			}
		}
	}
	/// <summary>
	/// Works like CreateDefaultBoots, restricted to hat entries.
	/// </summary>
	public static void CreateDefaultHat ()
	{
		List<AmmunitionInfo> ammunitionToCreateList = BuiltInSpritePackages.BuiltInAmmunitionList;
		
		foreach (AmmunitionInfo info in ammunitionToCreateList)
		{
			if (info.AmmunitionItemType != AmmunitionItemTypes.Hat)
				continue;
			int nameNumber = SpritePackages.GetAmmunitionNamesOfType(info.AmmunitionType, info.AmmunitionItemType).Count + 1;
			string ammunitionName = info.AmmunitionType + " " + info.AmmunitionItemType + " " + nameNumber;
			{
				info.Name = ammunitionName;
				SpritePackages.SaveAmmunitionInfo(info, ammunitionName);
			}
		}
	}
}
