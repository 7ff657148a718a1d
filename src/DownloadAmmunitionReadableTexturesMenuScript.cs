/*
 * Makes sure the cached texture of the ammunition item chosen for painting exists before moving
 * on. When nothing is selected or the file is already present, it advances at once. Otherwise it
 * puts the base menu into download mode and waits for the player. Skip goes back and removes this
 * component, while Download fetches the texture through the shared ammunition helper and then
 * advances.
 */
using UnityEngine;
using System.Collections;

public class DownloadAmmunitionReadableTexturesMenuScript : CreateItemsMenuScript
{
	AmmunitionInfo ammunitionInfo;
	protected override string ItemType
	{
		get
		{ return "textures required"; }
	}
	
	void Start ()
	{
		base.Start();
		string selectedAmunitionPath = NavigationController.GameParams.SelectedAmmunitionItemForPaint;
		if (!string.IsNullOrEmpty(selectedAmunitionPath))
		{
			ammunitionInfo = SpritePackages.LoadAmmunitionInfo(selectedAmunitionPath);
			StartCoroutine(CheckReadableTextures());
		}
		else
		{
			NavigationController.GoNext((int)NavStatus.Selection);
		}
	}
	
	IEnumerator CheckReadableTextures()
	{

		// Only texture model 0 is checked, which is the model that DownloadTexture saves.
		if (CreateAmmunitionMenuScript.IsTextureReadable(ammunitionInfo.AmmunitionType, ammunitionInfo.AmmunitionItemType, ammunitionInfo.TextureNumber, 0))
		{
			NavigationController.GoNext((int)NavStatus.Selection);
			yield return null;
		}
		else
		{
			download = true;
			// Uses a fixed bar total of 15 and starts progress at 1, because OnGUI draws the bar
			// and buttons only when progress is above 0.
			progressBar.fullProgress = 15;
			progress = 1;
			while (userChoice == UserChoice.None)
			{
				yield return null;
			}
			if (userChoice == UserChoice.Skip)
			{	
				NavigationController.GoBack();
				DestroyImmediate(this);
			}
			else
			{	
				yield return StartCoroutine( CreateAmmunitionMenuScript.DownloadTexture (ammunitionInfo.AmmunitionType, ammunitionInfo.AmmunitionItemType, ammunitionInfo.TextureNumber, IncreaseNumSuccessfulDownloadsAndProgress, SetDownloadFailedValue) );
				// Advances whether or not the download succeeded.
				NavigationController.GoNext((int)NavStatus.Selection);
			}
		}
	}
}
