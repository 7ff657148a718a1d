/*
 * Keeps the menu component named by the current navigation node attached to the Game object, and
 * fades out a black loading screen for nodes that ask for it. Update adds the node's
 * menuScriptType to Game whenever it is missing, so a change of node brings up its menu on the
 * next frame. OnGUI draws a black texture over everything, with loading dots, until the herd is
 * created or a time limit passes, and then fades it out.
 */
using UnityEngine;
using System;

public class NavigationControllerScript : MonoBehaviour {

	GameObject game;
	/// <summary>
	/// Set in OnDestroy so that Update stops adding components while the object is being torn down.
	/// </summary>
	bool destroying = false;

	float alpha = 1.0f;
	float fadeSpeed = 1.0f;
	bool faded = false;

	Texture2D blackTexture;
	GUIStyle labelStyle;

	const float maxBlackScreenSeconds = 7.0f;

	// Use this for initialization
	void Start () {
		game = GameObject.Find ("Game");
	}

	void OnDestroy() {
		destroying = true;
		try {
			if (blackTexture != null) {
				Destroy (blackTexture);
			}
		} catch (Exception e) {
			Debug.Log ("" + e);
		}
	}

	// Update is called once per frame
	void Update () {

		// If no object named Game exists at Start, no menu is ever attached.
		if (game == null) {
			return;
		}

		if (destroying) {
			return;
		}

		Type menuScriptType = MenuNavigationPath.NavigationPath.currentNode.Value.menuScriptType;
		if (menuScriptType != null) {
			Component c = game.GetComponent (menuScriptType);
			if (c == null) {
				c = game.AddComponent (menuScriptType);
			}
		}
	}

	void OnGUI() {
		try {
	        if (MenuNavigationPath.NavigationPath.currentNode.Value.fadeSceneRequired) {
				if (!faded) {
					if (blackTexture == null) {
						blackTexture = UIUtils.TextureWithColor (Color.black);
					}
					if (blackTexture != null) {
						GUI.depth = -1000;

						// Hide the initial black slate when Herd has finished creating and loading
						if ((Time.timeSinceLevelLoad > 1.0f && HerdFactory.herdCreated) || Time.timeSinceLevelLoad > maxBlackScreenSeconds) {
							// Fading starts after 1 s if the herd is created, otherwise after 7 s.
							// With fadeSpeed 1, alpha falls about 1 per second, so going from 1 to
							// below 0.1 takes about 0.9 s.
							alpha -= fadeSpeed * Time.deltaTime;
						}
						if (alpha < 0.1f) {            
							faded = true;
						} else {
							Color newColor = GUI.color;
							// Squaring alpha makes the drawn opacity fall faster: at alpha 0.5 the
							// black is drawn at 0.25.
							newColor.a = alpha * alpha;
							GUI.color = newColor;
							GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), blackTexture);

							if (labelStyle == null) {
								labelStyle = new GUIStyle (UIUtils.LabelStyleWhite);
								labelStyle.fontSize = Mathf.RoundToInt (labelStyle.fontSize * 2);
								labelStyle.normal.textColor = Color.gray;
							}

							// Two dots plus one for each herd member, so a herd of 3 shows five
							// dots and the label grows as animals load.
							int numAnimationDots = 2 + HerdFactory.herd.Count;
							string animationDots = string.Empty;
							for (int n = 0; n < numAnimationDots; n++) {
								animationDots += ".";
							}

							float animationLabelWidth = UIUtils.dialogButtonWidth / 2;
							float animationLabelHeight = UIUtils.dialogButtonHeight;

							GUI.Label (new Rect ((Screen.width - animationLabelWidth) / 2, Screen.height / 2
														- (animationLabelHeight) / 2, 
														animationLabelWidth, animationLabelHeight), animationDots, labelStyle);
						}
					}
				}
	        }
		} catch (Exception e) {
			Debug.Log ("OnGUI failed " + e);
		}  
    }
}
