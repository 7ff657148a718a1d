/*
 * Draws the course designer's on-screen controls on every IMGUI pass while
 * courseDesigner.MainMenuButtonsVisible is true. A bottom-centre section shows one of two layouts.
 * With no waypoint selected it shows mode buttons (Arena, Add Waypoints, Add Decorations, Ruler)
 * and a hint line. With a waypoint selected it shows editing actions for that waypoint, obstacle
 * or decoration. Fixed Undo/Help, back and Save buttons sit in the bottom corners, and Center and
 * camera-mode buttons sit at the top right. Each occupied area is appended to
 * courseDesigner.ControlsBoxRects, and most buttons only set courseDesigner.CourseDesignMode or
 * call a courseDesigner method. The highlight box behind the centre section is drawn one pass
 * late: a branch sets showBox, and the next OnGUI call draws the box first and clears the flag.
 */
using System;
using UnityEngine;

public class CourseDesignerMainMenuButtonsDialog : CourseDesignerDialog
{
    /// <summary>
    /// Right edge of the centre section plus one margin, recomputed every pass before DrawBox reads
    /// it as the highlight box's right edge.
    /// </summary>
    private float waypointSectionEnd;
    /// <summary>
    /// Set during a pass whenever the centre section has content. It is consumed at the start of
    /// the next OnGUI call, where the box is drawn before any button so that it stays behind them.
    /// </summary>
    private bool showBox;

    public void OnGUI()
    {
        try
        {
            if (courseDesigner.MainMenuButtonsVisible)
            {
                // The two layouts are mutually exclusive: "coursebox" simply means no waypoint is
                // selected.
                bool waypointSelected = courseDesigner.SelectedWaypoint != null;
                bool courseboxSelected = !waypointSelected;

                float margin = UIUtils.dialogMargin;
                float buttonWidth = UIUtils.dialogButtonWidth;
                float buttonHeight = UIUtils.dialogButtonHeight;
                // A unit is 6% wider than a dialog button: with buttonWidth 100, unitWidth is 106.
                float unitWidth = buttonWidth * 1.06f;
                float unitHeight = buttonHeight;
                // Despite the name, only one margin is added, so with unitWidth 106 and margin 10
                // this is 116.
                float unitPlus2Margins = unitWidth + margin;
                float unitHeightPlus2Margins = unitHeight + margin;
                // The strip holds two button rows separated and framed by three margins.
                float height = 2 * buttonHeight + 3 * margin;
                // The mode layout needs three units and the waypoint layout 2.5. With
                // unitPlus2Margins 116, the widths are 348 and 290, and x centres them
                // horizontally.
                float width = courseboxSelected ? 3.0f * unitPlus2Margins : 2.5f * unitPlus2Margins;
                float x = (Screen.width - width) / 2;
                // y is the top of the first button row, one margin below the top of the strip at
                // Screen.height - height.
                float y = Screen.height - height + margin;

                float dialogX = x;
                float dialogY = y;

                // The strip starts at the centred x and takes the full strip height. DrawBox later
                // reuses its x, y and height.
                dialogRect = new Rect(x, Screen.height - height, Screen.width, height);
                courseDesigner.ControlsBoxRects.Add(dialogRect);
                waypointSectionEnd = margin + x + width;

                // Draws the box requested by the previous pass, before this pass's buttons.
                if (showBox)
                {
                    DrawBox();
                    showBox = false;
                }

                dialogX = x + margin;
                dialogY = y;

                if (courseboxSelected)
                {
                    // Set unconditionally in this layout, so the mode layout is always highlighted
                    // from its second pass on.
                    showBox = true;

                    // Half-width button. It switches to SetCourseWidthHeight mode and is never
                    // shown as selected.
                    if (GUI.Button(new Rect(dialogX, dialogY, unitWidth / 2, unitHeight), TextManager.GetText("Arena"), UIUtils.ButtonStyle))
                    {
                        courseDesigner.CourseDesignMode = CourseDesignModes.SetCourseWidthHeight;
                    }
                    dialogX += unitWidth / 2 + margin;

                    // The button uses the selected style while its mode is active, and clicking it
                    // again keeps the same mode.
                    if (GUI.Button(new Rect(dialogX, dialogY, unitWidth, unitHeight), TextManager.GetText("Add Waypoints"), courseDesigner.CourseDesignMode == CourseDesignModes.AddWaypoint ? UIUtils.ButtonStyleSelected : UIUtils.ButtonStyle))
                    {
                        courseDesigner.CourseDesignMode = CourseDesignModes.AddWaypoint;
                    }
                    dialogX += unitPlus2Margins;

                    if (GUI.Button(new Rect(dialogX, dialogY, unitWidth, unitHeight), TextManager.GetText("Add Decorations"), courseDesigner.CourseDesignMode == CourseDesignModes.AddDecoration ? UIUtils.ButtonStyleSelected : UIUtils.ButtonStyle))
                    {
                        courseDesigner.CourseDesignMode = CourseDesignModes.AddDecoration;
                    }
                    // After the three buttons, dialogX points at the fourth slot, which the Ruler
                    // button takes on row one and the Done button on row two.
                    dialogX += unitPlus2Margins;


                    // An instruction line and a Done button appear only in the two add modes. Done
                    // returns to None mode.
                    string textBelow = null;
                    if (courseDesigner.CourseDesignMode == CourseDesignModes.AddWaypoint)
                    {
                        textBelow = TextManager.GetText("Tap arena to place waypoints,\n'Done' when ready.");
                    }
                    else if (courseDesigner.CourseDesignMode == CourseDesignModes.AddDecoration)
                    {
                        textBelow = TextManager.GetText("Tap arena to place decorations, 'Done' when ready. Then tap decoration to edit (choose its type).");
                    }

                    if (!string.IsNullOrEmpty(textBelow))
                    {
                        // The label starts half a margin above the second row so the text lines up
                        // with the Done button beside it.
                        GUI.Label(new Rect(x + margin, y + unitHeight + margin - margin / 2, 2.5f * unitWidth, unitHeight + margin), textBelow, UIUtils.LabelStyleWhite);
                        if (GUI.Button(new Rect(dialogX, y + unitHeight + margin, unitWidth / 2, unitHeight), TextManager.GetText("Done"), UIUtils.ButtonStyleSelected))
                        {
                            courseDesigner.CourseDesignMode = CourseDesignModes.None;
                        }
                    }
                    else
                    {
                        // In None mode the suggestion follows the design's progress. The first
                        // missing step wins: waypoints, then obstacles, then decorations, then
                        // customised decorations.
                        string suggestion = null;
                        if (courseDesigner.CourseDesignMode == CourseDesignModes.None)
                        {
                            if (courseDesigner.CourseDesign.waypoints.Length == 0)
                            {
                                suggestion = TextManager.GetText("Tap 'Add Waypoints' and start tracing the route by tapping on the arena.");
                            }
                            else if (courseDesigner.CourseDesign.Obstacles.Length == 0)
                            {
                                suggestion = TextManager.GetText("Tap waypoint to convert to obstacle.");
                            }
                            else if (courseDesigner.CourseDesign.decorations.Length == 0)
                            {
                                suggestion = TextManager.GetText("Tap 'Add Decorations' to add decorations.");
                            }
                            else
                            {
                                // Collects distinct decoration model names. For example, three
                                // decorations using one model give a count of 1, so the edit hint
                                // is shown; two different models give 2 and no hint.
                                System.Collections.Generic.List<string> modelNames = new System.Collections.Generic.List<string>();
                                foreach (Decoration decoration in courseDesigner.CourseDesign.decorations)
                                {
                                    if (!modelNames.Contains(decoration.modelName))
                                    {
                                        modelNames.Add(decoration.modelName); // count distinct models
                                    }
                                }
                                if (modelNames.Count < 2)
                                {
                                    suggestion = TextManager.GetText("Tap decoration and choose edit to customize it.");
                                }
                            }

                            // An empty or null suggestion draws no label.
                            if (!string.IsNullOrEmpty(suggestion))
                            {
                                showBox = true;
                                GUI.Label(new Rect(x + margin, y + unitHeight + margin - margin / 2, 2.5f * unitWidth + 2 * margin, unitHeight + margin), suggestion, UIUtils.LabelStyleWhite);
                            }
                        }
                    }

                    // In either ruler step the Ruler button is shown as selected. Clicking it
                    // clears the ruler and leaves ruler mode, and a hint names which point to tap
                    // next.
                    if (courseDesigner.CourseDesignMode == CourseDesignModes.RulerStart || courseDesigner.CourseDesignMode == CourseDesignModes.RulerMeasure)
                    {
                        if (GUI.Button(new Rect(dialogX, dialogY, unitWidth / 2, unitHeight), TextManager.GetText("Ruler"), UIUtils.ButtonStyleSelected))
                        {
                            RouteGameObjectFactory.ClearRuler();
                            courseDesigner.CourseDesignMode = CourseDesignModes.None;
                        }

                        if (courseDesigner.CourseDesignMode == CourseDesignModes.RulerStart)
                        {
                            showBox = true;
                            GUI.Label(new Rect(x + margin, y + unitHeight + margin - margin / 2, 2.5f * unitWidth + 2 * margin, unitHeight + margin), TextManager.GetText("Measure distance: tap arena (first point)."), UIUtils.LabelStyleWhite);
                        }
                        else
                        {
                            showBox = true;
                            GUI.Label(new Rect(x + margin, y + unitHeight + margin - margin / 2, 2.5f * unitWidth + 2 * margin, unitHeight + margin), TextManager.GetText("Measure distance: tap arena (second point)."), UIUtils.LabelStyleWhite);
                        }
                    }
                    else
                    {
                        // Outside ruler mode the button is half a margin narrower. Clicking it
                        // clears any previous ruler before entering RulerStart, so each
                        // measurement starts empty.
                        if (GUI.Button(new Rect(dialogX, dialogY, unitWidth / 2 - margin / 2, unitHeight), TextManager.GetText("Ruler"), UIUtils.ButtonStyle))
                        {
                            RouteGameObjectFactory.ClearRuler();
                            courseDesigner.CourseDesignMode = CourseDesignModes.RulerStart;
                        }
                    }
                }


                // The waypoint layout is a grid of up to three columns and two rows starting at x.
                // Which buttons appear depends on whether the selection is an Obstacle, a
                // Decoration or a plain waypoint.
                if (waypointSelected)
                {
                    dialogX = x;
                    dialogY = y;

                    showBox = true;

                    // A new style is built each pass as a copy of LabelStyle, so the 1.4x font
                    // size and white colour do not alter the shared style.
                    GUIStyle infoLabel = new GUIStyle(UIUtils.LabelStyle);
                    infoLabel.fontSize = Mathf.RoundToInt(infoLabel.fontSize * 1.4f);
                    infoLabel.normal.textColor = Color.white;
                    GUI.Label(new Rect(dialogX + 1 * margin, dialogY + margin, unitWidth, unitHeight), courseDesigner.SelectedWaypoint.ToString(), infoLabel);


                    // Moves to row two of column one.
                    dialogY += unitHeightPlus2Margins;

                    if (courseDesigner.SelectedWaypoint is Obstacle)
                    {
                        Obstacle obstacle = courseDesigner.SelectedWaypoint as Obstacle;
                        GUIStyle label = new GUIStyle(UIUtils.LabelStyle);
                        label.normal.textColor = Color.white;
                        GUI.Label(new Rect(dialogX + 2 * margin, dialogY + 3 * margin, unitWidth + margin, unitHeight), obstacle.Description, label);
                    }

                    // Insert appears only for plain waypoints when CanInsertWaypointBeforeSelected
                    // is true. Because && short-circuits, the button is not even drawn otherwise.
                    if (!(courseDesigner.SelectedWaypoint is Obstacle)
                        && !(courseDesigner.SelectedWaypoint is Decoration)
                        && courseDesigner.CanInsertWaypointBeforeSelected
                        && GUI.Button(new Rect(dialogX + unitPlus2Margins / 2, dialogY, unitWidth / 2, unitHeight), TextManager.GetText("Insert"), UIUtils.ButtonStyle))
                    {
                        courseDesigner.InsertWaypointBeforeSelected();
                    }

                    // Obstacles and decorations get an EDIT button in row two of column two, each
                    // routed to its own editor.
                    if (courseDesigner.SelectedWaypoint is Obstacle)
                    {
                        if (GUI.Button(new Rect(dialogX + unitPlus2Margins, dialogY, unitWidth, unitHeight), TextManager.GetText("EDIT"), UIUtils.ButtonStyle))
                        {
                            courseDesigner.EditObstacle(courseDesigner.SelectedWaypoint as Obstacle);
                        }
                    }
                    else if (courseDesigner.SelectedWaypoint is Decoration)
                    {
                        if (GUI.Button(new Rect(dialogX + unitPlus2Margins, dialogY, unitWidth, unitHeight), TextManager.GetText("EDIT"), UIUtils.ButtonStyle))
                        {
                            courseDesigner.EditDecoration(courseDesigner.SelectedWaypoint as Decoration);
                        }
                    }
                    // Moves to column two, row one.
                    dialogX += unitPlus2Margins;

                    dialogY = y;

                    // Obstacles can be turned back into waypoints and plain waypoints into
                    // obstacles. Decorations get neither button.
                    if (courseDesigner.SelectedWaypoint is Obstacle)
                    {
                        if (GUI.Button(new Rect(dialogX, dialogY, unitWidth, unitHeight), TextManager.GetText("Make Waypoint"), UIUtils.ButtonStyle))
                        {
                            courseDesigner.ConvertSelectedObstacleToWaypoint();
                        }
                    }
                    else if (!(courseDesigner.SelectedWaypoint is Decoration))
                    {
                        if (GUI.Button(new Rect(dialogX, dialogY, unitWidth, unitHeight), TextManager.GetText("Make Obstacle"), UIUtils.ButtonStyle))
                        {
                            courseDesigner.ConvertSelectedWaypointToObstacle();
                        }
                    }
                    dialogY += unitHeightPlus2Margins;

                    // start/finish waypoints should not be obstacles
                    if (!(courseDesigner.SelectedWaypoint is Obstacle) && !(courseDesigner.SelectedWaypoint is Decoration))
                    {
                        // Both labels call MarkStartFinish. Only the text changes, depending on
                        // SelectedWaypointCanBeStart.
                        string startfinish = courseDesigner.SelectedWaypointCanBeStart ? TextManager.GetText("Mark Start") : TextManager.GetText("Mark Finish");
                        if (GUI.Button(new Rect(dialogX, dialogY, unitWidth, unitHeight), startfinish, UIUtils.ButtonStyle))
                        {
                            courseDesigner.MarkStartFinish();
                        }
                    }

                    // Column three is half a unit wide: Camera in row one for anything but
                    // decorations, and Delete in row two for every selection.
                    dialogX += unitPlus2Margins;
                    dialogY = y;

                    if (!(courseDesigner.SelectedWaypoint is Decoration) && GUI.Button(new Rect(dialogX, dialogY, unitWidth / 2, unitHeight), TextManager.GetText("Camera"), UIUtils.ButtonStyle))
                    {
                        courseDesigner.EditWaypointCamera(courseDesigner.SelectedWaypoint);
                    }

                    dialogY += unitHeightPlus2Margins;

                    if (GUI.Button(new Rect(dialogX, dialogY, unitWidth / 2, unitHeight), TextManager.GetText("Delete"), UIUtils.ButtonStyle))
                    {
                        courseDesigner.DeleteSelectedWaypoint();
                    }

                }

                // Undo and Help sit in a half-unit column one margin from the right screen edge,
                // drawn in both layouts.
                dialogX = Screen.width - unitWidth / 2 - margin;
                dialogY = y;

                if (GUI.Button(new Rect(dialogX, dialogY, unitWidth / 2 - margin / 2, unitHeight), TextManager.GetText("Undo"), UIUtils.ButtonStyle))
                {
                    courseDesigner.Undo();
                }
                dialogY += unitHeightPlus2Margins;

                if (GUI.Button(new Rect(dialogX, dialogY, unitWidth / 2, unitHeight), TextManager.GetText("Help"), UIUtils.ButtonStyle))
                {
                    courseDesigner.CourseDesignMode = CourseDesignModes.ShowHelp;
                }

                dialogX = margin;
                dialogY = y;

                // The bottom-left area holding the back and Save buttons is registered as
                // unitWidth + 2 margins wide and as tall as the strip.
                Rect leftControlBox = new Rect(0, dialogRect.y, unitWidth + 2 * margin, height);
                courseDesigner.ControlsBoxRects.Add(leftControlBox);


                // With no undo history and no unsaved changes carried over a scene reload there is
                // nothing to lose, so the editor exits at once and drops the auto-save. Otherwise
                // the save dialog opens in Exit mode to offer Save or Discard.
                if (MenuScriptBase.ShowBackIconButton(0))
                {
                    if (courseDesigner.CanUndo || CourseDesignerScript.unsavedChangesReloaded)
                    {
                        courseDesigner.CourseDesignMode = CourseDesignModes.Exit;
                    }
                    else
                    {
                        // The auto-save is removed and keyboard focus cleared before navigating
                        // away. The designer is destroyed last, after GoBack has been requested.
                        courseDesigner.DeleteAutoSave();
                        UIUtils.ClearKeyboardFocus();
                        NavigationController.GoBack(true);

                        courseDesigner.DestroyImmediateCourseDesigner();
                    }
                }

                // The Save button spans both rows (unitHeight * 2) and sits half a unit plus a
                // margin from the left edge.
                dialogX = unitWidth / 2 + margin;
                dialogY = y;

                // The "Saved" notice stays above the Save button for STATUS_MSG_TIME_SECONDS after
                // LastSaveDateTime, measured against local time.
                if (courseDesigner.LastSaveDateTime.AddSeconds(Constants.STATUS_MSG_TIME_SECONDS) > System.DateTime.Now)
                {
                    GUIStyle style = new GUIStyle(UIUtils.LabelStyleStatusMessage);
                    style.normal.textColor = new Color(0.8f, 0.6f, 0.1f);
                    GUI.Label(new Rect(dialogX, dialogY - unitHeight, unitWidth, unitHeight / 2), TextManager.GetText("Saved"), style);
                }

                if (GUI.Button(new Rect(dialogX, dialogY, unitWidth / 2 - margin / 2, unitHeight * 2), TextManager.GetText("Save"), UIUtils.ButtonStyle))
                {
                    // Only switches mode. The save dialog reacts to Save mode on its own OnGUI
                    // pass.
                    courseDesigner.CourseDesignMode = CourseDesignModes.Save;
                }

                // The Center and camera-mode buttons are laid out from the top of the screen, not
                // from the bottom strip.
                dialogY = margin;

                float controlWidth = unitWidth / 2 + 2 * margin;

                // This area is pinned to the top-right corner: half a unit plus two margins wide,
                // with the same height as the bottom strip.
                Rect controlBox = new Rect(Screen.width - controlWidth, 0, controlWidth, height);
                courseDesigner.ControlsBoxRects.Add(controlBox);

                // Buttons are right-aligned one margin inside controlBox, with the camera-mode
                // button one row below Center.
                if (GUI.Button(new Rect(controlBox.xMax - unitWidth / 2 - margin, dialogY, unitWidth / 2, unitHeight), TextManager.GetText("Center"), UIUtils.ButtonStyle))
                {
                    courseDesigner.CenterCamera();
                }

                // The button label names both modes and capitalises the current one. It toggles
                // between Tilt and Pan.
                if (courseDesigner.CameraMode == CameraModes.Pan)
                {
                    if (GUI.Button(new Rect(controlBox.xMax - unitWidth / 2 - margin, dialogY + unitHeightPlus2Margins, unitWidth / 2, unitHeight), TextManager.GetText("Tilt/PAN"), UIUtils.ButtonStyle))
                    {
                        courseDesigner.CameraMode = CameraModes.Tilt;
                        // The new camera mode is also stored in CameraModeBeforeEdit. Switching
                        // camera mode while placing decorations drops back to None mode.
                        courseDesigner.CameraModeBeforeEdit = courseDesigner.CameraMode;
                        if (courseDesigner.CourseDesignMode == CourseDesignModes.AddDecoration)
                        {
                            courseDesigner.CourseDesignMode = CourseDesignModes.None;
                        }
                    }
                }
                else
                {
                    if (GUI.Button(new Rect(controlBox.xMax - unitWidth / 2 - margin, dialogY + unitHeightPlus2Margins, unitWidth / 2, unitHeight), TextManager.GetText("TILT/Pan"), UIUtils.ButtonStyle))
                    {
                        courseDesigner.CameraMode = CameraModes.Pan;
                        courseDesigner.CameraModeBeforeEdit = courseDesigner.CameraMode;
                        if (courseDesigner.CourseDesignMode == CourseDesignModes.AddDecoration)
                        {
                            courseDesigner.CourseDesignMode = CourseDesignModes.None;
                        }
                    }
                }
            }

        }
        catch (Exception ex)
        {
            // Any exception in a pass is only logged, so the remaining controls for that pass are
            // skipped.
            Debug.Log(ex);
        }
    }

    /// <summary>
    /// Loads the highlight texture from Resources on every call and draws an empty box from
    /// dialogRect.x + 1 to waypointSectionEnd. For example, with x 100, margin 10 and width 348,
    /// waypointSectionEnd is 458 and the box is 357 wide.
    /// </summary>
    private void DrawBox()
    {
        GUIStyle labelStyle = new GUIStyle(UIUtils.BoxStyle);
        labelStyle.normal.background = (Texture2D)Resources.Load(Paths.BuiltInGUITexturePath("GUISkin/HighlightedButtonBackgroundHover"));
        Rect r = new Rect(dialogRect.x + 1, dialogRect.y, waypointSectionEnd - dialogRect.x, dialogRect.height);
        GUI.Box(r, string.Empty, labelStyle);
    }
}
