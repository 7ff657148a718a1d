/*
 * Draws the immediate-mode controls for the breeding screens: left and right pan arrows, a hint
 * balloon that appears for a limited time, and a row of command buttons along the bottom of the
 * screen. The drawing methods are meant to be called on every GUI pass. Each returns the command
 * or direction clicked in that pass, or None, and hands back the screen rects it covered through
 * an out list. The only state kept between calls is the cached arrow textures and the last hint
 * text with the time it changed, which together decide how long a hint stays visible.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// can be used in collaboration with BreedingGameBase
public class BreedingGameGUI
{
    const float hintVerticalPosCoeff = 2.6f;
	const float hintVericalSizeCoeff = 1.4f;

    /// <summary>
    /// The left and right arrow textures are loaded on the first DrawPanControls call and reused
    /// after that. Resources.Load gives null for a missing asset, so a missing texture is looked up
    /// again on every call.
    /// </summary>
    Texture2D leftArrowButtonTexture, rightArrowButtonTexture, menuButtonTexture;

    /// <summary>
    /// The last hint shown and when its text last changed. The display timer restarts only when a
    /// different text arrives, so repeating the same hint on every pass does not keep it on screen.
    /// </summary>
    private string lastHint = String.Empty;
    private DateTime lastHintChangeDateTime = DateTime.MinValue;
    /// <summary>
    /// Number of seconds a hint stays visible after its text last changed.
    /// </summary>
    public const Single SHOW_MESSAGE_SECONDS = 12F;

    /// <summary>
    /// Builds a new style on every read from a copy of the centered white label style, with the
    /// font scaled by 1.3 and rounded. For example, size 20 becomes 26.
    /// </summary>
    GUIStyle HintStyle
    {
        get
        {
            GUIStyle result = new GUIStyle(UIUtils.LabelStyleCenteredWhite);
            result.fontSize = Mathf.RoundToInt(result.fontSize * 1.3f);
            return result;
        }
    }

    /// <summary>
    /// Overload for callers that only need the clicked direction. The list of control rects is
    /// thrown away.
    /// </summary>
    public PanDirection DrawPanControls()
    {
        List<Rect> dummy;
        return DrawPanControls(out dummy);
    }

    /// <summary>
    /// Both button rects are added to the list before any click is checked, so callers always get
    /// the hit areas, even in the pass where a click returns early. Each button is an invisible
    /// square covering the full hit area, with the arrow drawn at half size in its centre: x + w/4,
    /// width w/2. For example, an 80-pixel button shows a 40-pixel arrow inset by 20.
    /// </summary>
    public PanDirection DrawPanControls(out List<Rect> screenControlsRects)
    {
        screenControlsRects = new List<Rect>();

        if (rightArrowButtonTexture == null)
        {
            rightArrowButtonTexture = (Texture2D)Resources.Load("GUI/ArrowRight");
        }

        if (leftArrowButtonTexture == null)
        {
            leftArrowButtonTexture = (Texture2D)Resources.Load("GUI/ArrowLeft");
        }

        Single buttonSideLength = UIUtils.IconButtonWidthHeight;
        Single buttonHeight = buttonSideLength;

        // Both arrows sit 1.3 button heights above the bottom edge, with the same four-margin
        // inset from the left and right sides.
        Rect leftButtonRect = new Rect(UIUtils.dialogMargin * 4, Screen.height - (1.3f * buttonHeight), buttonSideLength, buttonHeight);
        Rect leftTexturePos = new Rect(leftButtonRect.x + leftButtonRect.width / 4, leftButtonRect.y + leftButtonRect.height / 4, leftButtonRect.width / 2, leftButtonRect.height / 2);

        Rect rightButtonRect = new Rect(Screen.width - buttonSideLength - (UIUtils.dialogMargin*4), Screen.height - (1.3f * buttonHeight), buttonSideLength, buttonHeight);
        Rect rightTexturePos = new Rect(rightButtonRect.x + rightButtonRect.width / 4, rightButtonRect.y + rightButtonRect.height / 4, rightButtonRect.width / 2, rightButtonRect.height / 2);

        screenControlsRects.Add(leftButtonRect);
        screenControlsRects.Add(rightButtonRect);

        // The Box only draws the arrow image. The click is caught by the invisible button over the
        // whole square, so the clickable area is larger than the visible arrow.
        GUI.Box(leftTexturePos, leftArrowButtonTexture, UIUtils.InvisibleButtonStyle);
        if (GUI.Button(leftButtonRect, String.Empty, UIUtils.InvisibleButtonStyle))
        {
            
            // Returning here skips drawing the right arrow for this pass.
            return PanDirection.Left;
        }

        GUI.Box(rightTexturePos, rightArrowButtonTexture, UIUtils.InvisibleButtonStyle);
        if (GUI.Button(rightButtonRect, String.Empty, UIUtils.InvisibleButtonStyle))
        {
            
            return PanDirection.Right;
        }

        return PanDirection.None;
    }

	/// <summary>
	/// Null or empty hints return without drawing anything. A hint is drawn only while fewer than
	/// SHOW_MESSAGE_SECONDS have passed since its text last changed. After that it stays hidden
	/// until a different text arrives or ForgetLastHint is called.
	/// </summary>
	public void ShowHint(String hint)
	{
        if (String.IsNullOrEmpty(hint))
        {
            return;
        }

        // Removes only one leading newline, so "\n\nHi" becomes "\nHi". A hint that is only "\n"
        // is left as it is.
        if (hint.Length > 1 && hint.StartsWith("\n"))
        {
            hint = hint.Substring(1);
        }

        if (!String.Equals(hint, lastHint))
        {
            lastHint = hint;
            lastHintChangeDateTime = DateTime.Now;
        }

        // If the text changed at time t, the balloon is drawn while t + 12 s is still later than
        // now.
        if (lastHintChangeDateTime.AddSeconds(SHOW_MESSAGE_SECONDS) > DateTime.Now)
        {
            Rect balloonSpeechRect;
            UIUtils.BalloonSpeech(Screen.width / 2, UIUtils.dialogMargin * 2, hint, out balloonSpeechRect);
        }
	}

    public void ForgetLastHint()
    {
        // After this, any non-empty hint compares as different, so even the previous text starts a
        // fresh 12-second window.
        lastHint = null;
    }




    /// <summary>
    /// Center-aligned overload.
    /// </summary>
    public BreedingMenuCommand DrawSimpleCommonMenu(List<BreedingMenuCommand> commands, Animal animal, out List<Rect> controlsBoxRects)
    {
        return DrawSimpleCommonMenu(commands, animal, out controlsBoxRects, TextAlignment.Center);
    }

    /// <summary>
    /// Buttons are laid out left to right, starting at an offset chosen by the alignment. Each
    /// command moves the X position by its own width plus a margin. The method returns the last
    /// command whose button reported a click in this pass, or None if nothing was clicked.
    /// </summary>
    public BreedingMenuCommand DrawSimpleCommonMenu(List<BreedingMenuCommand> commands, Animal animal, out List<Rect> controlsBoxRects, TextAlignment alignment)
    {
        controlsBoxRects = new List<Rect>();

        BreedingMenuCommand result = BreedingMenuCommand.None;

        // With a null animal, the Pedigree caption becomes "\npedigree" and no name label is
        // drawn.
        String animalName = animal == null ? String.Empty : animal.Name;

        float menuOffset = 0;
        switch (alignment) 
        {
            case TextAlignment.Center:
                menuOffset = UIUtils.dialogMargin + UIUtils.IconButtonWidthHeight * 1.2f;
                break;
            case TextAlignment.Left:
                menuOffset = UIUtils.IconButtonWidthHeight * 0.25f;
                break;
            case TextAlignment.Right:
                // For Right alignment the row starts a third of the way across the screen. For
                // example, on a 1200-pixel screen it starts at 400.
                menuOffset = Screen.width / 3f;
                break;
        }


        // The row uses the same height above the bottom edge as the pan arrows in DrawPanControls,
        // so both sets of controls line up.
        float verticalMenuPos = Screen.height - (UIUtils.IconButtonWidthHeight*1.3f);       

        float curKeyButtonStartX = menuOffset;
        float curKeyButtonStartY = verticalMenuPos;

        foreach (BreedingMenuCommand command in commands)
        {
            // A command with no case here keeps a null caption.
            String curButtonCaption = null;
            switch (command)
            {
                case BreedingMenuCommand.AerialView:
                    curButtonCaption = "Aerial view";
                    break;
                case BreedingMenuCommand.Barn:
                    curButtonCaption = "Barn";
                    break;
                case BreedingMenuCommand.Paddock:
                    curButtonCaption = "Paddock";
                    break;
                case BreedingMenuCommand.BigPaddock:
                    curButtonCaption = "Big paddock";
                    break;
                case BreedingMenuCommand.TakePortraitPhoto:
                    curButtonCaption = "Take portrait photo";
                    break;
                case BreedingMenuCommand.TakePreviewPhoto:
                    curButtonCaption = "Take preview photo";
                    break;
                case BreedingMenuCommand.Customize:
                    curButtonCaption = "Customize";
                    break;
                case BreedingMenuCommand.FeedAndGroom:
                    curButtonCaption = "Feed and groom";
                    break;
                case BreedingMenuCommand.Lungering:
                    curButtonCaption = "Lunging";
                    break;
                case BreedingMenuCommand.RoundPen:
                    curButtonCaption = "Round Pen";
                    break;
                case BreedingMenuCommand.Hydrotherapy:
                    curButtonCaption = "Hydrotherapy";
                    break;
                case BreedingMenuCommand.GoToBigPaddock:
                    curButtonCaption = "Go to big paddock";
                    break;
                case BreedingMenuCommand.GoToSmallPaddock:
                    curButtonCaption = "Go to small paddock";
                    break;
                case BreedingMenuCommand.HideMenu:
                    curButtonCaption = "X";
                    break;
                case BreedingMenuCommand.MoveToOtherPlace:
                    curButtonCaption = "Move to other place";
                    break;
                case BreedingMenuCommand.Pedigree:
                    curButtonCaption = animalName + "\npedigree";
                    break;
                case BreedingMenuCommand.Places:
                    curButtonCaption = "Places";
                    break;
                case BreedingMenuCommand.Menu:
                    curButtonCaption = "Menu";
                    break;
                case BreedingMenuCommand.ReturnToStall:
                    curButtonCaption = "Return to stall";
                    break;
                case BreedingMenuCommand.ChooseForBreeding:
                    curButtonCaption = "Choose for Breeding";
                    break;
                case BreedingMenuCommand.SmallPaddock:
                    curButtonCaption = "Small paddock";
                    break;
                case BreedingMenuCommand.TimeMachine:
                    curButtonCaption = "Time machine";
                    break;
                case BreedingMenuCommand.Compete:
                    // One extra caption line is added for the selected contest and one for the
                    // selected competition, so both appear when both are set.
                    curButtonCaption = "Let's Compete";
                    if (NavigationController.GameParams.SelectedContest != null)
                    {
                        curButtonCaption += "\nin " + NavigationController.GameParams.SelectedContest.Title;
                    }
                    if (NavigationController.GameParams.SelectedCompetition != null)
                    {
                        curButtonCaption += "\nin " + NavigationController.GameParams.SelectedCompetition.Title;
                    }                    
                    break;
                case BreedingMenuCommand.Back:
                    curButtonCaption = "Back";
                    break;
            }
            // HideMenu is drawn as a close button, moved 2 margins right and 3 margins up from the
            // slot. The X position then moves by the button's width plus 3 margins.
            if (command == BreedingMenuCommand.HideMenu)
            {                
                Rect xButtonRect;
                if (UIUtils.CloseButton(curKeyButtonStartX + 2 * UIUtils.dialogMargin, curKeyButtonStartY - 3 * UIUtils.dialogMargin, out xButtonRect))
                {
                    result = command;
                }
                curKeyButtonStartX += xButtonRect.width + 3 * UIUtils.dialogMargin;
            }
            else
            {
                // Buttons are square by default. Compete takes three quarters of the screen width
                // (900 on a 1200-pixel screen), and Pedigree is three squares wide.
                float curButtonWidth = UIUtils.IconButtonWidthHeight;                
                if (command == BreedingMenuCommand.Compete)
                {
                    curButtonWidth = Screen.width * 0.75f;
                }
                else if (command == BreedingMenuCommand.Pedigree)
                {
                    curButtonWidth *= 3;
                }
                Rect curButtonRect = new Rect(curKeyButtonStartX, curKeyButtonStartY, curButtonWidth, UIUtils.IconButtonWidthHeight);
                // The texture is looked up by the command's enum name on every pass. If it exists,
                // it is drawn and the button is made invisible over it. Otherwise the normal
                // button style draws the caption.
                Texture2D buttonTexture = (Texture2D)Resources.Load("GUI/BreedingGUISkin/" + command.ToString());
                GUIStyle style = (buttonTexture != null) ? UIUtils.InvisibleButtonStyle : UIUtils.ButtonStyle;
                if (buttonTexture != null)
                {                    
                    GUI.DrawTexture(curButtonRect, buttonTexture, ScaleMode.ScaleToFit);
                }
                if (command == BreedingMenuCommand.ChooseForBreeding)
                {
                    DateTime now = DateTime.Now;
                    // The pulse runs only during seconds divisible by 5, so it shows one second in
                    // five. Its alpha rises in a triangle from 0 at millisecond 0 to 0.7 at 500
                    // and falls back toward 0. For example, at millisecond 250 the alpha is
                    // 0.7*250/500 = 0.35. The effect rect is twice the button size, centred on it.
                    if (now.Second % 5 == 0)
                    {
                        // GUI.color is saved and put back so the fade does not tint the controls
                        // drawn later.
                        Color solidColor = GUI.color;
                        float alfa = 0.7f * (500 - Mathf.Abs(500 - DateTime.Now.Millisecond)) / 500;
                        GUI.color = new Color(1.0f, 1.0f, 1.0f, alfa);
                        Rect effectRect = new Rect(curButtonRect.x - curButtonRect.width / 2, curButtonRect.y - curButtonRect.height / 2, curButtonRect.width * 2, curButtonRect.height * 2);
                        GUI.DrawTexture(effectRect, (Texture2D)Resources.Load("GUI/BreedingGUISkin/ChooseForBreedingEffect1"), ScaleMode.ScaleToFit);
                        GUI.color = solidColor;
                        // The second effect texture is drawn at the restored colour only while the
                        // millisecond is between 401 and 599.
                        if (Mathf.Abs(500 - DateTime.Now.Millisecond) < 100)
                        {
                            GUI.DrawTexture(effectRect, (Texture2D)Resources.Load("GUI/BreedingGUISkin/ChooseForBreedingEffect2"), ScaleMode.ScaleToFit);
                        }
                    }
                }
                // The button is drawn after its textures, so it sits on top of them.
                if (GUI.Button(curButtonRect, TextManager.GetText(curButtonCaption), style))
                {
                    result = command;
                }
                if (command == BreedingMenuCommand.Pedigree && animal != null)
                {
                    // The label extends one button width past each side. For Pedigree, with a
                    // 64-pixel icon, the button is 192 wide and the label is 576 wide, starting
                    // 192 to its left. The label shows either pregnancy progress or the name in
                    // pink for non-male animals and blue for males.
                    Rect pedigreeRect = new Rect(curButtonRect.xMin - curButtonWidth, curButtonRect.yMin, curButtonRect.width + 2 * curButtonWidth, curButtonRect.height);
                    if (animal.IsPregnant)
                    {
                        GUI.Label(pedigreeRect, String.Format("Pregnant\n{0}", DateUtils.YMDStringFromMonths(animal.GetPedigree().pregnancy.ProgressMonths)), UIUtils.LabelStyleCenteredWhite);
                    }
                    else
                    {                        
                        // This copies the shared style, so the colour change stays off
                        // UIUtils.LabelStyleCenteredWhite.
                        GUIStyle animalNameStyle = new GUIStyle(UIUtils.LabelStyleCenteredWhite);
                        animalNameStyle.normal.textColor = (animal.GetPedigree().gender != Gender.Male) ? UIUtils.BreedingPinkColor : UIUtils.BreedingBlueColor;
                        GUI.Label(pedigreeRect, animal.Name, animalNameStyle);
                    }
                }

                curKeyButtonStartX += curButtonWidth + UIUtils.dialogMargin;
            }
        }

        // One box surrounds the whole row with 3 margins of padding on every side. For example,
        // with an offset of 100, a margin of 10 and one 64-pixel button, the end X is 174, so the
        // box has x 70, width 134 and height 124.
        Rect controlsBoxRect = new Rect(menuOffset - 3 * UIUtils.dialogMargin, curKeyButtonStartY - 3 * UIUtils.dialogMargin, curKeyButtonStartX + 6 * UIUtils.dialogMargin - menuOffset, UIUtils.IconButtonWidthHeight + 6 * UIUtils.dialogMargin);
        controlsBoxRects.Add(controlsBoxRect);

        return result;
    }
}
