/*
 * Base for the menu screens that create or download game items behind a progress bar. Subclass
 * coroutines set progress, progressBar.fullProgress, titleString, download and downloadFailed.
 * OnGUI reads these each frame to draw the background and the bar. In download mode it also draws
 * Skip and Download buttons, a status line, or an error message with an Ok button. The buttons set
 * userChoice, which subclass coroutines poll while yielding, and GoNext advances the navigation
 * path and loads the next scene.
 */
using UnityEngine;

public abstract class CreateItemsMenuScript : MenuScriptBase
{
	protected const float waitSecondsShort = 0.02F;
	protected const float waitSecondsLong = 0.05F;
	protected const float hSize = 0.8F;
	protected const float vSize = vStep;

	Texture2D backgroundTexture;
	protected string titleString = string.Empty;
	/// <summary>
	/// Number of finished steps; OnGUI hides the bar and all download controls while it is 0 or
	/// less.
	/// </summary>
	protected int progress;
	protected ProgressBar progressBar = new ProgressBar();
	protected int numSuccessfulDownloads = 0;
	/// <summary>
	/// Switches OnGUI to the choice buttons and download messages; subclasses set it before they
	/// poll userChoice.
	/// </summary>
	protected bool download = false;
	protected enum UserChoice
	{
		None,
		Download,
		Skip
	}
	/// <summary>
	/// Only the OnGUI buttons change it, and coroutines keep yielding while it is None.
	/// </summary>
	protected UserChoice userChoice = UserChoice.None;
	/// <summary>
	/// Once true, the subclasses skip their own GoNext and OnGUI offers the Ok button, which calls
	/// GoNext instead.
	/// </summary>
	protected bool downloadFailed = false;
	
	protected abstract string ItemType {get;}

	protected CreateItemsMenuScript()
	{
	}
	
	public override TextAnchor TitleAlignment {
		get {return TextAnchor.MiddleCenter;}
	}
	
	public void Start ()
	{
		base.Start();
		// The image name comes from the current navigation node; an empty name leaves
		// backgroundTexture null, so no background is drawn.
		string backgroundImageName = MenuNavigationPath.NavigationPath.currentNode.Value.backgroundImageName;
		if (!string.IsNullOrEmpty(backgroundImageName))
		{
			backgroundTexture = (Texture2D)Resources.Load(Paths.BuiltInGUITexturePath(backgroundImageName));
		}
	}
	
	void OnGUI()
	{
		// Any exception raised while drawing is logged and not rethrown.
		try {
			if (backgroundTexture != null)
			{
				// Divides the screen height by 0.75 so the texture overflows vertically and stays
				// centred; for example, a 768-pixel screen draws it 1024 pixels tall starting at y
				// = -128.
				float sceneHeight = (float)Screen.height / 0.75f;
				GUI.DrawTexture(new Rect(0, (Screen.height - sceneHeight) / 2, Screen.width, sceneHeight), backgroundTexture);
			}
			if (progress > 0)
			{
				float barWidth = 128f * UIUtils.GUIScale;
				float barHeight = 2.5f * UIUtils.GUIScale;
				// Centres the bar horizontally and lifts it from the bottom by the larger of four
				// bar heights or 12% of the screen height.
				Rect barRect = new Rect((Screen.width - barWidth) / 2, Screen.height - Mathf.Max(barHeight * 4, Screen.height * 0.12f), barWidth, barHeight);
				if (progressBar.fullProgress > 0)
				{
					progressBar.Draw(barRect, progress);
				}
				if (download)
				{
					if (downloadFailed)
					{
						GUIStyle labelStyle = TitleStyle;
						labelStyle.fontSize = Mathf.RoundToInt(labelStyle.fontSize * 0.65f);

						GUI.Label(new Rect(Screen.width * hBase, barRect.y - 4 * Screen.height * vSize, Screen.width * hSize, 2 * Screen.height * vSize)
							, TextManager.GetText("Some game objects could not be downloaded at this time. \nPlease check your Internet connection and try again later. \nIf the problem persists, let us know at support@ridingapp.example"), labelStyle);
						
						if (GUI.Button(new Rect(barRect.x, barRect.y - 2 * Screen.height * vSize, barRect.width, UIUtils.dialogButtonHeight)
							, TextManager.GetText("Ok"), UIUtils.ButtonStyle))
						{
							GoNext();
						}
					}
					else
					{
						GUI.Label(new Rect(barRect.x - barRect.width, barRect.y - 3 * Screen.height * vSize, barRect.width * 3, Screen.height * vSize)
							, TextManager.GetText("New " + ItemType + "!"), TitleStyle);
						if (userChoice == UserChoice.None)
						{
							// Skip takes a third of the bar width minus the margin and Download
							// takes the other two thirds, so together with the margin they span
							// the bar.
							float skipWidth = barWidth / 3 - UIUtils.dialogMargin;
							float donwloadWidth = 2 * barWidth / 3;
							if (GUI.Button(new Rect(barRect.x, barRect.y - 2 * Screen.height * vSize, skipWidth, UIUtils.dialogButtonHeight)
							               , TextManager.GetText("Skip"), UIUtils.ButtonStyle))
							{
								userChoice = UserChoice.Skip;
							}
							// Works on a copy of the selected button style, so the colour and size
							// changes leave the shared style untouched.
							GUIStyle downloadStyle = new GUIStyle(UIUtils.ButtonStyleSelected);
							downloadStyle.normal.textColor = Color.white;
							downloadStyle.fontSize = Mathf.RoundToInt(downloadStyle.fontSize * 1.2f);
							if (GUI.Button(new Rect(barRect.x + skipWidth + UIUtils.dialogMargin, barRect.y - 2 * Screen.height * vSize, donwloadWidth, UIUtils.dialogButtonHeight)
							               , TextManager.GetText("Download"), downloadStyle))
							{
								userChoice = UserChoice.Download;
							}
						}
						if (userChoice == UserChoice.Download)
						{
							GUIStyle labelStyle = new GUIStyle(TitleStyle);
							labelStyle.fontSize = Mathf.RoundToInt(labelStyle.fontSize * 0.65f);
							GUI.Label(new Rect(Screen.width * hBase, barRect.y - Screen.height * vSize, Screen.width * hSize, Screen.height * vSize)
							          , TextManager.GetText("Downloading..."), labelStyle);
							if (numSuccessfulDownloads > 0)
							{
								GUI.Label(new Rect(Screen.width * hBase, barRect.y + barRect.height , Screen.width * hSize, Screen.height * vSize)
								          , TextManager.GetText("For more horses and frequent updates, please rate us on the App Store!"), labelStyle);
							}
						}
					}
				}
			}
		}
		catch (System.Exception e)
		{
			Debug.Log (e);
		}
	}
	
	/// <summary>
	/// Advances the navigation path with the selection status and then loads the scene of the new
	/// current node.
	/// </summary>
	protected void GoNext()
	{
		MenuNavigationPath.NavigationPath.GoNext((int)NavStatus.Selection);
		NavigationController.LoadCurrentScene(true);
	}
	
	/// <summary>
	/// Passed as the success callback to the static download coroutines, so each saved file both
	/// counts as a download and moves the bar one step.
	/// </summary>
	protected void IncreaseNumSuccessfulDownloadsAndProgress()
	{
		numSuccessfulDownloads ++;
		progress ++;
	}
	
	protected void SetDownloadFailedValue (bool failed)
	{
		downloadFailed = failed;
	}
}
