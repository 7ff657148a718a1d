/*
 * Draws the four text areas that GameController.OnGUI uses: a headline, a play clock, a score and
 * a central message. Each call rebuilds its rectangle from the current screen size and copies
 * UIUtils.GameLabelStyle into a new style with no background and a pale cream text colour. The
 * static fields therefore only hold the values from the last draw. Every label is drawn with a
 * shadow through UIUtils.LabelWithShadow.
 */
using UnityEngine;

public class GameGUI
{
	protected static Rect topTextRect;
	protected static GUIStyle topTextStyle;
	
	protected static Rect timeTextRect;
	protected static GUIStyle timeTextStyle;
	
	protected static Rect scoreTextRect;
	protected static GUIStyle scoreTextStyle;
	
	protected static Rect centralTextRect;
	protected static GUIStyle centralTextStyle;
	
	public static void DrawTopText (string text)
	{
		// Full width across the top sixth of the screen (integer division), with the base font
		// enlarged by 20% and rounded.
		topTextRect = new Rect (0, 0, Screen.width, Screen.height / 6);
		
		topTextStyle = new GUIStyle(UIUtils.GameLabelStyle);
		topTextStyle.normal.background = null;
		topTextStyle.normal.textColor = new Color (1f, 1f, 0.9f, 1f);
		topTextStyle.alignment = TextAnchor.MiddleCenter;
		topTextStyle.fontSize = Mathf.RoundToInt(topTextStyle.fontSize * 1.2f);

		UIUtils.LabelWithShadow(topTextRect, text, topTextStyle);
	}
	
	public static void DrawTimeText (string text)
	{
		float width = UIUtils.dialogButtonWidth;
		float height = width / 2;
		
		// Height is half the dialog button width, and the box is inset from the top-right corner
		// by half its height. For example, a width of 200 gives a 200×100 box at x = Screen.width
		// - 250, y = 50.
		timeTextRect = new Rect (Screen.width - width - height/2, height/2, width, height);
		
		timeTextStyle = new GUIStyle(UIUtils.GameLabelStyle);
		timeTextStyle.normal.background = null;
		timeTextStyle.normal.textColor = new Color (1f, 1f, 0.9f, 1f);
		timeTextStyle.alignment = TextAnchor.MiddleRight;
		
		UIUtils.LabelWithShadow(timeTextRect, text, timeTextStyle);
	}
	
	public static void DrawScoreText (string text)
	{
		// Sized from the screen height using integer division. On a 900-pixel-tall screen the box
		// is 300×100 at (0, 100), one box-height down the left edge.
		float width = Screen.height/3;
		float height = width / 3;
		
		scoreTextRect = new Rect (0, height, width, height);
		
		scoreTextStyle = new GUIStyle(UIUtils.GameLabelStyle);
		scoreTextStyle.normal.background = null;
		scoreTextStyle.normal.textColor = new Color (1f, 1f, 0.9f, 1f);
		scoreTextStyle.alignment = TextAnchor.MiddleCenter;

		UIUtils.LabelWithShadow(scoreTextRect, text, scoreTextStyle);
	}
	
	public static void DrawCentralText (string text)
	{
		// Leaves a 10% margin on each side, starts one sixth of the way down and is Screen.height
		// / 1.8 tall.
		centralTextRect = new Rect (0.10f*Screen.width, Screen.height / 6, 0.8f*Screen.width, Screen.height / 1.8f);
		
		centralTextStyle = new GUIStyle(UIUtils.GameLabelStyle);
		centralTextStyle.normal.background = null;
		centralTextStyle.normal.textColor = new Color (1f, 1f, 0.9f, 1f);
		centralTextStyle.alignment = TextAnchor.UpperCenter;

		UIUtils.LabelWithShadow(centralTextRect, text, centralTextStyle);
	}
}
