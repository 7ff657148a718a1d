/*
 * Draws the on-screen movement and action control pads with Unity's immediate-mode GUI, driven by
 * flags and state held on a ControlsScript and by the player's control settings. DrawControls is
 * meant to be called during GUI rendering, and it forwards minimize and maximize clicks back to
 * the script. Textures are loaded by name through GetTexture, which caches every lookup in a
 * dictionary. That cache is rebuilt whenever the selected game controls type changes, so textures
 * that depend on the control mode are looked up again.
 */
using UnityEngine;
using System.Collections.Generic;

public class ControlsGUI
{
	/// <summary>
	/// Shared controls state that this class both reads and writes: flags, texture names, highlight
	/// queries and the jump-progress fields.
	/// </summary>
	private ControlsScript script;
	
	/// <summary>
	/// Cache from texture name to loaded texture. It may hold null for a name that neither resource
	/// path resolved.
	/// </summary>
	protected Dictionary<string,Texture2D> controlsTexturesDictionary = new Dictionary<string, Texture2D> ();
	/// <summary>
	/// Used as the background of the key-hint labels. It starts as null and is not assigned
	/// anywhere in this class.
	/// </summary>
	protected Texture2D keysBackgroundTexture = null;
	
	/// <summary>
	/// Controls type seen on the previous draw. When it differs from the current selection, the
	/// texture cache is rebuilt.
	/// </summary>
	private GameControlsType lastGameControlsType;

	public ControlsGUI(ControlsScript controlsScript)
	{
		script = controlsScript;
	}

	/*
		Controls drawing stuff ================================
	*/
	public void DrawControls(Rect controlsBoxRectDirection, Rect controlsBoxRectAction, SpeedAndRotation lastSpeedAndRotation)
	{
		// The control mode can change between frames, so the cache is reset and its key textures
		// are preloaded before anything is drawn.
		if (this.lastGameControlsType != NavigationController.GameParams.SelectedGameControlsType) {
			this.SetupControlsTextures();
			this.lastGameControlsType = NavigationController.GameParams.SelectedGameControlsType;
		}		
		if (ControlsScript.controlsEnabled) {
			// The incoming GUI color is saved so that it can be put back at the end; otherwise the
			// opacity would carry over into GUI drawn later.
			Color guiColor = GUI.color;
			// Alpha
			float alpha = Settings.ControlsSettings.Opacity;

			// For jump controls, the pad is brightened only during the second second after the
			// level loads. For example, an opacity of 0.5 becomes 0.75, while 0.8 becomes 1.2 and
			// is clamped to 1.
			if (NavigationController.GameParams.SelectedGameControlsType == GameControlsType.JumpControls &&
			    Time.timeSinceLevelLoad > 2 && Time.timeSinceLevelLoad < 3) {
				alpha = Mathf.Min (1, alpha * 1.5f);
			}
			GUI.color = new Color (GUI.color.r, GUI.color.g, GUI.color.b, alpha);

			// Controls related minimize button
			if (script.minimizable) {
				Rect controlsMinimizeButtonRect = ControlsScript.controlsBoxRectMinimize;

				if (script.minimized) {
					Texture2D buttonTexture = GetTexture ("MaximizeControlsButton");
					// The texture is drawn first, and then an invisible button on the same rect
					// takes the click, so the picture itself acts as the button.
					GUI.DrawTexture (controlsMinimizeButtonRect, buttonTexture);
					if (GUI.Button(controlsMinimizeButtonRect, string.Empty, UIUtils.InvisibleButtonStyle)) {
						script.MaximizeControlsAndDisableWlidlifeBehavior();
					}
				} else {
					Texture2D buttonTexture = GetTexture ("MinimizeControlsButton");
					GUI.DrawTexture (controlsMinimizeButtonRect, buttonTexture);
					if (GUI.Button(controlsMinimizeButtonRect, string.Empty, UIUtils.InvisibleButtonStyle)) {
						script.MinimizeControlsAndEnableWlidlifeBehavior();
					}
				}
			}
			if (!script.minimized) {
				// Speed and rotation control
				if (ControlsScript.SpeedAndDirectionControlsEnabled) {
					// The texture depends on whether direction control is enabled for the current
					// mode: the direction texture name when it is, the speed texture name when it
					// isn't.
					Texture2D directionControlBackgroundTexture = GetTexture (GameControlsUtils.IsDirectionControlEnabled (NavigationController.GameParams.SelectedGameControlsType) 
					                                                             ? script.CONTROLS_DIRECTION_TEXTURE_NAME : script.CONTROLS_SPEED_TEXTURE_NAME);
					
					GUI.DrawTexture (ControlsScript.controlsBoxRectDirection, directionControlBackgroundTexture);
					
					if (ControlsScript.ShowKeyControls) {
						// Hint label size is derived from the pad. For a 200x200 pad, w=80 and
						// h=20, so the forward label sits at x=60 and the left and right labels
						// sit at y=80.
						float w = controlsBoxRectDirection.width/2.5f;
						float h = controlsBoxRectDirection.height / 10;
						
						// The group is raised by height/40, nudging all the labels slightly
						// upward.
						GUI.BeginGroup (new Rect (
							controlsBoxRectDirection.x,
							controlsBoxRectDirection.y - controlsBoxRectDirection.height / 40,
							controlsBoxRectDirection.width,
							controlsBoxRectDirection.height
						));
						
						GUIStyle style = new GUIStyle(UIUtils.GameLabelStyle);
						style.normal.textColor = new Color (1, 1, 0);
						style.alignment = TextAnchor.MiddleCenter;
						style.normal.background = this.keysBackgroundTexture;
						style.fontSize = Mathf.RoundToInt (style.fontSize * 0.6f * Settings.ControlsSettings.Scale);																																
						GUI.Label (new Rect(((controlsBoxRectDirection.width - w)/2), 0, w, h), "" + Settings.ControlsSettings.SpeedForward, style);
						GUI.Label (new Rect(0, 4*h, w, h), "" + Settings.ControlsSettings.SpeedLeft, style);
						GUI.Label (new Rect(controlsBoxRectDirection.width - w, 4*h, w, h), "" + Settings.ControlsSettings.SpeedRight, style);
						
						GUI.EndGroup ();  			
					}				
					
					if (script.IsHighlighted (GestureDirection.SpeedAndDirection)) {
						// Speed picks the band. Above 16.75 uses the gallop strip over the top
						// half; above 7.25 uses trot, starting a quarter down; above 0 uses walk
						// over the bottom half. A speed of 10 draws trot, and a speed of 0 or
						// below draws nothing.
						if (lastSpeedAndRotation.Speed > 16.75f)
						{
							Texture2D speedControlTexture = GetTexture (script.CONTROLS_DIRECTION_TEXTURE_NAME + "Gallop");
							GUI.DrawTexture (new Rect(controlsBoxRectDirection.x, controlsBoxRectDirection.y, controlsBoxRectDirection.width, controlsBoxRectDirection.height / 2), speedControlTexture);					
						} else if (lastSpeedAndRotation.Speed > 7.25f) {
							Texture2D speedControlTexture = GetTexture (script.CONTROLS_DIRECTION_TEXTURE_NAME + "Trot");
							GUI.DrawTexture (new Rect(controlsBoxRectDirection.x, controlsBoxRectDirection.y + controlsBoxRectDirection.height / 4, controlsBoxRectDirection.width, controlsBoxRectDirection.height / 2), speedControlTexture);
						} else if (lastSpeedAndRotation.Speed > 0) {
							Texture2D speedControlTexture = GetTexture (script.CONTROLS_DIRECTION_TEXTURE_NAME + "Walk");
							GUI.DrawTexture (new Rect(controlsBoxRectDirection.x, controlsBoxRectDirection.y + controlsBoxRectDirection.height / 2, controlsBoxRectDirection.width, controlsBoxRectDirection.height / 2), speedControlTexture);
						}
					}
				}
				
				// Action controls
				if (ControlsScript.ActionControlsEnabled) {
					// Immediate-jump mode uses the full action texture, with a Desktop variant on
					// desktop devices. Otherwise the jump-only texture is used.
					string textureName = string.Empty;
					
					if (ControlsScript.ImmediatelyJumpControlsEnabled) {
						textureName = script.CONTROLS_ACTION_TEXTURE_NAME;
						if (SystemInfo.deviceType == DeviceType.Desktop) {
							textureName += "Desktop";
						}
					} else {
						textureName = script.CONTROLS_ACTION_JUMP_ONLY_TEXTURE_NAME;
					}
					
					// Normal texture
					Texture2D actionControlBackgroundTexture = GetTexture (textureName);
					GUI.DrawTexture (controlsBoxRectAction, actionControlBackgroundTexture);
					
					if (ControlsScript.ShowKeyControls) {
						// Both branches divide by 2, so w is half the box width in either mode.
						// Only h changes: a fifth of the height for jump-only and a tenth
						// otherwise.
						float w = controlsBoxRectAction.width / (!ControlsScript.ImmediatelyJumpControlsEnabled ? 2f : 2);
						float h = controlsBoxRectAction.height / (!ControlsScript.ImmediatelyJumpControlsEnabled ? 5 : 10);
						
						// The group starts height/10 above the box and is 1.2 times as tall.
						// Down-row labels placed at y=height with h=height/10 therefore end at 1.1
						// times the height, which is still inside the group.
						GUI.BeginGroup (new Rect (
							controlsBoxRectAction.x,
							controlsBoxRectAction.y - controlsBoxRectAction.height / 10,
							controlsBoxRectAction.width,
							controlsBoxRectAction.height*1.2f
						));
						
						GUIStyle style = new GUIStyle(UIUtils.GameLabelStyle);
						style.normal.textColor = new Color (1, 1, 0);
						style.alignment = TextAnchor.MiddleCenter;
						style.normal.background = this.keysBackgroundTexture;
						// The same scale as for the direction pad, on a copy of its own.
						style.fontSize = Mathf.RoundToInt (style.fontSize*0.6f  * Settings.ControlsSettings.Scale);

						// Small vertical offset. With a height of 100 in jump-only mode, h=20 and
						// q=8, so the Space label sits at y=-2. In immediate mode, h=10 and q=4.
						float q = h*0.4f;
						if (ControlsScript.ImmediatelyJumpControlsEnabled) {
							GUI.Label (new Rect(((controlsBoxRectAction.width - w)/2), q, w, h), "" + Settings.ControlsSettings.UpKey, style);
						} else {
							GUI.Label (new Rect(((controlsBoxRectAction.width - w)/2), -0.25f*q, w, h), "Space", style);							
						}
						if (ControlsScript.ImmediatelyJumpControlsEnabled) {
							GUI.Label (new Rect(0, q, w, h), "" + Settings.ControlsSettings.UpLeftKey, style);
						}
						if (ControlsScript.ImmediatelyJumpControlsEnabled) {
							GUI.Label (new Rect(controlsBoxRectAction.width - w, q, w, h), "" + Settings.ControlsSettings.UpRightKey, style);
						}
						if (ControlsScript.ImmediatelyJumpControlsEnabled) {
							GUI.Label (new Rect(((controlsBoxRectAction.width - w)/2), controlsBoxRectAction.height, w, h), "" + Settings.ControlsSettings.DownKey, style);
						}
						if (ControlsScript.ImmediatelyJumpControlsEnabled) {
							GUI.Label (new Rect(0, controlsBoxRectAction.height, w, h), "" + Settings.ControlsSettings.DownLeftKey, style);
						}
						if (ControlsScript.ImmediatelyJumpControlsEnabled) {
							GUI.Label (new Rect(controlsBoxRectAction.width - w, controlsBoxRectAction.height, w, h), "" + Settings.ControlsSettings.DownRightKey, style);
						}
						
						GUI.EndGroup ();                     
					}
					
					// Highlighted textures
					if (script.IsHighlighted (GestureDirection.UpLeft)) {
						Texture2D actionControlHighlightedTexture = GetHighlightedControlsActionTexture (GestureDirection.UpLeft);
						GUI.DrawTexture (new Rect(controlsBoxRectAction.x, controlsBoxRectAction.y, controlsBoxRectAction.width / 2, controlsBoxRectAction.height / 4), actionControlHighlightedTexture);
					}
					if (script.IsHighlighted (GestureDirection.Up)) {
						if (ControlsScript.SimpleJumpControlsEnabled) {
							// A jump already in progress sets the script flag. This method never
							// clears it, and while it is true no pressed or error overlay is
							// drawn.
							if (script.JumpInProgress)
							{
								script.lastJumpCommandAlreadyInProgress = true;
							}
							if (!script.lastJumpCommandAlreadyInProgress)
							{
								// A successful command shows the pressed overlay over the whole
								// box. Otherwise the error overlay appears only if IsHighlighted2
								// also reports Up.
								if (script.jumpCommandWasSuccessful) {
									Texture2D actionControlHighlightedTexture = GetTexture ("ControlsActionJumpOnlyPressed");
									GUI.DrawTexture (new Rect(controlsBoxRectAction.x, controlsBoxRectAction.y, controlsBoxRectAction.width, controlsBoxRectAction.height), actionControlHighlightedTexture);
								} else if (script.IsHighlighted2 (GestureDirection.Up)) {
									Texture2D actionControlHighlightedTexture = GetTexture ("ControlsActionJumpOnlyPressedError");
									GUI.DrawTexture (new Rect(controlsBoxRectAction.x, controlsBoxRectAction.y, controlsBoxRectAction.width, controlsBoxRectAction.height), actionControlHighlightedTexture);						
								}
							}							
						} else {
							Texture2D actionControlHighlightedTexture = GetHighlightedControlsActionTexture (GestureDirection.Up);
							GUI.DrawTexture (new Rect(controlsBoxRectAction.x + controlsBoxRectAction.width / 4, controlsBoxRectAction.y, controlsBoxRectAction.width / 2, controlsBoxRectAction.height / 4), actionControlHighlightedTexture);
						}
					}
					if (script.IsHighlighted (GestureDirection.UpRight)) {
						Texture2D actionControlHighlightedTexture = GetHighlightedControlsActionTexture (GestureDirection.UpRight);
						GUI.DrawTexture (new Rect(controlsBoxRectAction.x + controlsBoxRectAction.width / 2, controlsBoxRectAction.y, controlsBoxRectAction.width / 2, controlsBoxRectAction.height / 4), actionControlHighlightedTexture);
					}
					if (script.IsHighlighted (GestureDirection.DownLeft)) {
						Texture2D actionControlHighlightedTexture = GetHighlightedControlsActionTexture (GestureDirection.DownLeft);
						GUI.DrawTexture (new Rect(controlsBoxRectAction.x, controlsBoxRectAction.y + controlsBoxRectAction.height * 0.75f, controlsBoxRectAction.width / 2, controlsBoxRectAction.height / 4), actionControlHighlightedTexture);
					}
					if (script.IsHighlighted (GestureDirection.Down)) {
						Texture2D actionControlHighlightedTexture = GetHighlightedControlsActionTexture (GestureDirection.Down);
						GUI.DrawTexture (new Rect(controlsBoxRectAction.x + controlsBoxRectAction.width / 4, controlsBoxRectAction.y + controlsBoxRectAction.height * 0.75f, controlsBoxRectAction.width / 2, controlsBoxRectAction.height / 4), actionControlHighlightedTexture);
					}
					if (script.IsHighlighted (GestureDirection.DownRight)) {
						Texture2D actionControlHighlightedTexture = GetHighlightedControlsActionTexture (GestureDirection.DownRight);
						GUI.DrawTexture (new Rect(controlsBoxRectAction.x + controlsBoxRectAction.width / 2, controlsBoxRectAction.y + controlsBoxRectAction.height * 0.75f, controlsBoxRectAction.width / 2, controlsBoxRectAction.height / 4), actionControlHighlightedTexture);
					}                                 
				}
			}
			// Restores the color saved before the alpha change.
			GUI.color = guiColor;
		}
	}
	
	/*
		Textures ==============================================
	*/
	private void SetupControlsTextures()
	{
		// Replacing the dictionary discards every texture cached for the previous mode. The calls
		// below then load the mode's pressed texture ahead of the first press.
		this.controlsTexturesDictionary = new Dictionary<string, Texture2D> ();
		if (ControlsScript.SimpleJumpControlsEnabled) {
			GetTexture ("ControlsActionJumpOnlyPressed");
		}
		if (ControlsScript.ImmediatelyJumpControlsEnabled) {
			GetHighlightedControlsActionTexture (GestureDirection.Up);
		}		
	}
		
	/// <summary>
	/// Returns the cached entry if present. Otherwise it tries the controls texture path, then the
	/// general GUI texture path, and caches whatever results, null included. Because of the
	/// ContainsKey check, Add never sees a duplicate key.
	/// </summary>
	private Texture2D GetTexture(string name) 
	{	
		if (this.controlsTexturesDictionary.ContainsKey (name)) {
			return this.controlsTexturesDictionary [name];
		}
		
		Texture2D texture = (Texture2D) Resources.Load (Paths.BuiltInGUIControlsTexturePath (name));
		if (texture == null) {
			texture = (Texture2D) Resources.Load (Paths.BuiltInGUITexturePath (name));			
		}
		this.controlsTexturesDictionary.Add (name, texture);
		return texture;		
	}
	
	private Texture2D GetHighlightedControlsActionTexture(GestureDirection dir) {
		// The direction is formatted as its enum member name, so GestureDirection.UpLeft appends
		// "UpLeft" and then "Pressed" to the action texture name.
		string name = script.CONTROLS_ACTION_TEXTURE_NAME + dir + "Pressed";
		return GetTexture (name);	
	}			
}
