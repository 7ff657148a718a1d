/*
 * Draws the Preferences page and writes each change directly into AppSettings as the user makes
 * it. The first column holds the sound volume slider, a colour swatch beside a colour picker, and
 * a Yes/No choice for showing waypoints. The second column holds a Yes/No choice for the pause
 * button and, on handheld devices only, a quality slider and a dark-scene toggle. OnDestroy saves
 * AppSettings and frees the swatch texture that Start created.
 */
using UnityEngine;
using static Settings;

public class ShowJumpingAppSettingsScript : MenuScriptBase
{
		/// <summary>
		/// Public so it can be assigned in the editor; Start loads a built-in texture only when
		/// none was assigned.
		/// </summary>
		public Texture2D colorPickerTexture;
		/// <summary>
		/// Created in Start, owned by this script and destroyed in OnDestroy.
		/// </summary>
		Texture2D waypointsColorTexture;
		Texture2D backgroundTexture;
	
		public override TextAnchor TitleAlignment {
				get {
			return TextAnchor.MiddleCenter;
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		base.Start ();
		
		// waypoints color texture
		waypointsColorTexture = new Texture2D(64,64);
		// Painted with the stored colour so the swatch matches the saved setting from the first
		// frame.
		PaintTexture(waypointsColorTexture,AppSettings.WaypointColor);
		
		// background image
		var path = MenuNavigationPath.NavigationPath.currentNode.Value.backgroundImageName;
		if (!string.IsNullOrEmpty (path)) {
			backgroundTexture = Resources.Load (Paths.BuiltInGUITexturePath (path)) as Texture2D;
		}
		
		// color picker texture
		if(colorPickerTexture==null)
		{
			colorPickerTexture = Resources.Load (Paths.BuiltInGUITexturePath ("ColorPicker"))as Texture2D;
		}
	}

	void OnGUI()
	{
		// render the background image
		if (backgroundTexture!=null)
		{
			var h=Screen.height/0.75f;			 
			GUI.DrawTexture(new Rect(0,(Screen.height-h)/2,Screen.width,h),backgroundTexture);
		}
		
		var style=UIUtils.LabelStyleWhite;
		ShowTitleLabel(TextManager.GetText("Preferences"));		
		
		var GUIScale=UIUtils.GUIScale;
		var margin=2f*GUIScale;
		var labelWidth=210f*UIUtils.GUIScale; 
		var sliderWidth=0.5f*labelWidth;
		var labelHeight=Screen.height*0.065f;
		// Centres two columns of labelWidth with a 10-margin gap between them, plus 10 margins of
		// spare width in the total.
		var labelX=(Screen.width-2*labelWidth-20f*margin)/2;
		var sliderX=labelX+sliderWidth+margin;
		var y1=Screen.height*0.3f;
		var y=y1;
		// Sound on/off
		GUI.Label(new Rect(labelX,y,sliderWidth,labelHeight),
			string.Format(TextManager.GetText("Sound Volume: {0}%"),(int)(AppSettings.MasterSoundVolume*100)),style);
		// Sliders are drawn under a scaled GUI matrix, so their rect is divided by GUIScale to
		// land at the same screen pixels; with GUIScale 2, a sliderX of 300 becomes 150 and is
		// drawn back at 300.
		GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, Vector3.one * GUIScale);
		var masterSoundTickMarkY=(y+margin*1.2f)/GUIScale;
		AppSettings.MasterSoundVolume = GUI.HorizontalSlider(new Rect(sliderX/GUIScale,masterSoundTickMarkY,sliderWidth/GUIScale,labelHeight/GUIScale),AppSettings.MasterSoundVolume,0f,1f);
		// Resets the matrix so that the following controls are not scaled.
		GUI.matrix=Matrix4x4.TRS(Vector3.zero,Quaternion.identity,Vector3.one);
		y+=labelHeight+margin;
		
		
		// Waypoint color
		GUI.Label(new Rect(labelX,y,sliderWidth,labelHeight * 2f),
			TextManager.GetText("Waypoints\nColor: "),style);	
		
		// A fixed 64 px swatch placed just left of the picker.
		GUI.Box(new Rect(sliderX-64f,y,64f,64f), waypointsColorTexture, UIUtils.BoxStyle);
			
		Color waypointColor;
		// PickColor returns true only when a colour was picked this frame; the setting and the
		// swatch are then updated together.
		if (ColorPicker.PickColor (new Rect (sliderX, y, sliderWidth, sliderWidth), colorPickerTexture, out waypointColor)) {
				AppSettings.WaypointColor = waypointColor;
				PaintTexture(waypointsColorTexture,waypointColor);
		}
		// Advances past the picker, which is sliderWidth tall.
		y+=labelHeight+margin+sliderWidth;
	
		// Show waypoints
		GUI.Label(new Rect(labelX,y+labelHeight/4f,sliderWidth,labelHeight),TextManager.GetText("Show Waypoints:"),style);
		// The current choice uses the selected style, and the other side uses its rounded
		// unselected style.
		if(GUI.Button(new Rect(sliderX,y,sliderWidth/2,labelHeight),TextManager.GetText("Yes"),AppSettings.ShowWaypoints?UIUtils.SegmentedControlStyleSelected:UIUtils.SegmentedControlsRoundedLeftOnlyStyle))
		{
			AppSettings.ShowWaypoints=true;			
		}
		if(GUI.Button(new Rect(sliderX+sliderWidth/2+margin,y,sliderWidth/2,labelHeight),TextManager.GetText("No"),AppSettings.ShowWaypoints?UIUtils.SegmentedControlsRoundedRightOnlyStyle:UIUtils.SegmentedControlStyleSelected))
		{
			AppSettings.ShowWaypoints=false;			
		}
		
		
		// column 2
		labelX+=labelWidth+10f*margin;
		sliderX+=labelWidth+10f*margin;
		// The second column restarts a quarter label above y1; its labels are drawn a quarter
		// label lower to line up with the buttons.
		y=y1-labelHeight/4f;
		
		// Show pause button
		GUI.Label(new Rect(labelX,y+labelHeight/4f,sliderWidth,labelHeight),TextManager.GetText("Show Pause Button:"),style);
		if(GUI.Button(new Rect(sliderX,y,sliderWidth/2,labelHeight),TextManager.GetText("Yes"),AppSettings.ShowPauseButton?UIUtils.SegmentedControlStyleSelected:UIUtils.SegmentedControlsRoundedLeftOnlyStyle))
		{
			AppSettings.ShowPauseButton=true;			
		}
		if(GUI.Button(new Rect(sliderX+sliderWidth/2+margin,y,sliderWidth/2,labelHeight),TextManager.GetText("No"),AppSettings.ShowPauseButton?UIUtils.SegmentedControlsRoundedRightOnlyStyle:UIUtils.SegmentedControlStyleSelected))
		{
			AppSettings.ShowPauseButton=false;			
		}
		y+=labelHeight+margin;		
		// Advances two rows, leaving one empty row before the handheld-only settings.
		y+=labelHeight+margin;
			
		if(SystemInfo.deviceType==DeviceType.Handheld)
		{
			// graphics quality
			GUI.Label(new Rect(labelX,y,sliderWidth,labelHeight),string.Format(TextManager.GetText("Graphics Details:"),AppSettings.UserQualityLeveliOS),style);
			GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, Vector3.one * GUIScale);
			var YTickMark=(y+margin*1.2f)/GUIScale;
			// The float from the slider is rounded to a quality index from 0 to names.Length-1,
			// for example 0 to 5 with six levels; Mathf.Max keeps the range at least 0 when no
			// levels exist.
			AppSettings.UserQualityLeveliOS= Mathf.RoundToInt(GUI.HorizontalSlider(new Rect(sliderX/GUIScale,YTickMark,sliderWidth/GUIScale,labelHeight/GUIScale),AppSettings.UserQualityLeveliOS,0,Mathf.Max(0,QualitySettings.names.Length-1)));
			GUI.matrix=Matrix4x4.TRS(Vector3.zero,Quaternion.identity,Vector3.one);
			y+=labelHeight*2;
			
			// dark scene fix required
			GUI.Label(new Rect(labelX,y,sliderWidth,labelHeight),TextManager.GetText("Fix Dark Scenes:"),style);
			
			if(GUI.Button(new Rect(sliderX,y,sliderWidth,labelHeight),AppSettings.DarkScenesFixRequired?"Enabled":"Disabled",UIUtils.ButtonStyle))
			{
				// Each click flips the setting.
				AppSettings.DarkScenesFixRequired=!AppSettings.DarkScenesFixRequired;
			}
		}
		// back button
		if (NavigationController.CanGoBack && ShowBackIconButton ()) {                       						
				DefaultGoBack ();				                        				
		}
		
		
	}	
 
	/// <summary>
	/// Fills every pixel of the texture with one colour, which is 4096 SetPixel calls for the 64x64
	/// swatch; Apply then uploads the result.
	/// </summary>
	void PaintTexture(Texture2D tex, Color color)
	{	
		var width=tex.width;
		var height=tex.height;
		for (int y = 0; y < height; y++) {
						for (int x = 0; x < width; x++) {
								tex.SetPixel (x,y,color);
						}
		}
		tex.Apply();
	}
	
	void OnDestroy()
	{
		// Settings are saved once when the page closes, not on every change.
		AppSettings.Save();
		if(waypointsColorTexture!=null)
		{
			Destroy(waypointsColorTexture);
			waypointsColorTexture=null;
		}
		base.OnDestroy();
		
	}

}
