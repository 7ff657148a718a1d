/*
 * Runs the save dialog shown while the designer is in Save or Exit mode. It edits the course
 * design's name, description, speed, time allowed and time limit, then lets the user save, cancel
 * or discard, or save and move on to testing or presenting. The numeric fields are backed by
 * string fields that are refilled from the design on every pass while the dialog is hidden, so
 * typing is kept intact while it is open. A value is written back only when its text parses as a
 * float. Save() handles renames by giving the design a new GUID and deleting the original name's
 * directory before saving and removing the auto-save. In Exit mode, Cancel becomes Discard and a
 * successful Save leaves the designer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CourseDesignerSaveDialog : CourseDesignerDialog
{
    /// <summary>
    /// Starts one day in the past so "Saved to Pictures" stays hidden until an export sets it to
    /// now.
    /// </summary>
    protected DateTime exportDateTime = DateTime.Now.AddDays(-1);

    private string courseDesignSpeedString;
    private string courseDesignTimeAllowedString;
    private string courseDesignTimeLimitString;
    /// <summary>
    /// The name the design had when Start ran. Save() compares against it to detect a rename.
    /// </summary>
    private string courseDesignOriginalName;

    void Start()
    {
        courseDesignOriginalName = CourseDesign.name;
        ScreenshotManager.ScreenshotFinishedSaving += OnScreenshotFinishedSaving;
    }

    /// <summary>
    /// Called on every visible pass. It first ensures the start and finish exist, then recalculates
    /// both times when either is below one second or the designer flags them as stale. For example,
    /// if the calculation returns 90 s, the limit becomes 180 s and both strings are refreshed.
    /// Typing 0 into a time field is therefore replaced by the calculated value on the next pass.
    /// </summary>
    private void SetTimeAllowedAndTimeLimitIfZero()
    {
        CourseDesign.AddStartAndFinishIfNotExist();
        if (CourseDesign.timeAllowedSeconds < 1 || CourseDesign.timeLimitSeconds < 1 || courseDesigner.CourseDesignTimeLimitsNeedUpdate)
        {
            CourseDesign.timeAllowedSeconds = global::CourseDesign.CalculateTimeAllowedSeconds(CourseDesign.DistanceBetweenStartAndFinishMeters, CourseDesign.speedMetersPerMinute);
            courseDesignTimeAllowedString = CourseDesign.timeAllowedSeconds.ToString("0");
            CourseDesign.timeLimitSeconds = 2 * CourseDesign.timeAllowedSeconds;
            courseDesignTimeLimitString = CourseDesign.timeLimitSeconds.ToString("0");
            courseDesigner.CourseDesignTimeLimitsNeedUpdate = false;
        }
    }

    public void OnGUI()
    {
        if (courseDesigner.CourseDesignMode == CourseDesignModes.Save || courseDesigner.CourseDesignMode == CourseDesignModes.Exit)
        {
            try
            {
                SetTimeAllowedAndTimeLimitIfZero();
                float margin = UIUtils.dialogMargin;
                float buttonWidth = UIUtils.dialogButtonWidth * 1.1f;
                float buttonHeight = UIUtils.dialogButtonHeight;
                float x = margin;
                float y = margin;
                float width = (buttonWidth * 4) + (margin * 4);
                // The box is seven rows plus 13 margins tall, and the first 13 margins leave room
                // for the title.
                float height = (7 * (buttonHeight + margin)) + (13 * margin);

                // heightMeters is overwritten on every pass with MaxObstacleHeight and shown in
                // the title with two decimals.
                this.CourseDesign.heightMeters = this.CourseDesign.MaxObstacleHeight;

                dialogRect = new Rect(x, y, width, height);
                courseDesigner.ControlsBoxRects.Add(dialogRect);
                GUI.Box(dialogRect, TextManager.GetText("Save Course Design ") + this.CourseDesign.heightMeters.ToString("0.00") + " m", UIUtils.BoxStyle);

                x += margin;
                y += 13 * margin;

                UnityEngine.GUI.Label(new Rect(x, y + 2 * margin, buttonWidth, buttonHeight), TextManager.GetText("Name:"), UIUtils.LabelStyle);

                // Edits go straight into CourseDesign.name, limited to 120 characters.
                this.CourseDesign.name = UnityEngine.GUI.TextField(new Rect(x + buttonWidth + margin, y, buttonWidth * 3, buttonHeight), this.CourseDesign.name, 120, UIUtils.TextFieldStyle);
                y += buttonHeight + margin;

                UnityEngine.GUI.Label(new Rect(x, y + 2 * margin, buttonWidth, buttonHeight), TextManager.GetText("Description:"), UIUtils.LabelStyle);

                this.CourseDesign.description = UnityEngine.GUI.TextField(new Rect(x + buttonWidth + margin, y, buttonWidth * 3, buttonHeight), this.CourseDesign.description, 120, UIUtils.TextFieldStyle);
                y += buttonHeight + margin;

                GUI.Label(new Rect(x, y, buttonWidth, buttonHeight + margin), TextManager.GetText("Speed\n[meters per minute]:"), UIUtils.LabelStyle);

                // At most three characters, so speeds up to 999. Text that does not parse leaves
                // the previous speed in place.
                courseDesignSpeedString = GUI.TextField(new Rect(x + buttonWidth + margin, y, buttonWidth / 2, buttonHeight), courseDesignSpeedString, 3, UIUtils.TextFieldStyle);
                float speed;
                if (float.TryParse(courseDesignSpeedString, out speed))
                {
                    this.CourseDesign.speedMetersPerMinute = speed;
                }

                y += buttonHeight + margin;

                GUI.Label(new Rect(x, y, buttonWidth, buttonHeight), TextManager.GetText("Length: "), UIUtils.LabelStyle);
                GUI.Label(new Rect(x + buttonWidth + margin, y, buttonWidth / 2, buttonHeight), string.Format("{0:0} m", CourseDesign.DistanceBetweenStartAndFinishMeters), UIUtils.LabelStyle);

                y += buttonHeight / 2 + margin;

                // Shown for reference only. The calculated value is not written to the design
                // here.
                float calculatedTimeAllowed = global::CourseDesign.CalculateTimeAllowedSeconds(CourseDesign.DistanceBetweenStartAndFinishMeters, CourseDesign.speedMetersPerMinute);

                GUI.Label(new Rect(x, y + 2 * margin, buttonWidth * 0.5f, buttonHeight), TextManager.GetText("Time allowed:"), UIUtils.LabelStyle);

                // At most four characters. A value is applied only when the text parses.
                courseDesignTimeAllowedString = GUI.TextField(new Rect(x + buttonWidth + margin, y, buttonWidth * 0.5f, buttonHeight), courseDesignTimeAllowedString, 4, UIUtils.TextFieldStyle);
                float tmp;
                if (float.TryParse(courseDesignTimeAllowedString, out tmp))
                {
                    this.CourseDesign.timeAllowedSeconds = tmp;
                }

                GUI.Label(new Rect(x + buttonWidth * 1.5f + margin * 2, y + 2 * margin, buttonWidth / 4, buttonHeight), "s", UIUtils.LabelStyle);

                GUI.Label(new Rect(x + buttonWidth * 1.5f + margin * 10, y + 2 * margin, buttonWidth * 1.5f, buttonHeight), string.Format(TextManager.GetText("(Calculated {0:0} s)"), calculatedTimeAllowed), UIUtils.LabelStyle);
                y += buttonHeight + margin;

                GUI.Label(new Rect(x, y + 2 * margin, buttonWidth * 0.5f, buttonHeight), TextManager.GetText("Time limit:"), UIUtils.LabelStyle);

                courseDesignTimeLimitString = GUI.TextField(new Rect(x + buttonWidth + margin, y, buttonWidth * 0.5f, buttonHeight), courseDesignTimeLimitString, 4, UIUtils.TextFieldStyle);
                if (float.TryParse(courseDesignTimeLimitString, out tmp))
                {
                    this.CourseDesign.timeLimitSeconds = tmp;
                }

                GUI.Label(new Rect(x + buttonWidth * 1.5f + margin * 2, y + 2 * margin, buttonWidth / 4, buttonHeight), "s", UIUtils.LabelStyle);

                GUI.Label(new Rect(x + buttonWidth * 1.5f + margin * 10, y + 2 * margin, buttonWidth * 1.5f, buttonHeight), TextManager.GetText("Time allowed x2"), UIUtils.LabelStyle);

                // With an empty name, Save is drawn with the disabled style and its click result
                // is ignored.
                if (string.IsNullOrEmpty(this.CourseDesign.name))
                {
                    GUI.Button(new Rect(width - buttonWidth - margin, height - buttonHeight - margin, buttonWidth, buttonHeight), TextManager.GetText("Save"), UIUtils.ButtonStyleDisabled);

                }
                else if (GUI.Button(new Rect(width - buttonWidth - margin, height - buttonHeight - margin, buttonWidth, buttonHeight), TextManager.GetText("Save"), UIUtils.ButtonStyle))
                {
                    UIUtils.ClearKeyboardFocus();
                    Save();
                    // In Exit mode a save ends the dialog by leaving the designer, and the return
                    // skips the rest of this pass.
                    if (courseDesigner.CourseDesignMode == CourseDesignModes.Exit)
                    {
                        GoBack();
                        return;
                    }
                    else
                    {
                        // Mode returns to None unless verification fails, which switches to
                        // ShowErrors. The error list is stored either way, then the route is
                        // refreshed.
                        courseDesigner.CourseDesignMode = CourseDesignModes.None;
                        List<CourseDesignError> errors;
                        if (!CourseDesignVerifier.Verify(this.CourseDesign, out errors))
                        {
                            courseDesigner.CourseDesignMode = CourseDesignModes.ShowErrors;
                        }
                        courseDesigner.Errors = errors;
                        courseDesigner.UpdateRoute();
                    }
                }

                // Checked after Save may have changed the mode, so after a click on Save neither
                // Cancel nor Discard is drawn for the rest of that pass.
                if (courseDesigner.CourseDesignMode == CourseDesignModes.Save)
                {
                    if (GUI.Button(new Rect(width - 2 * (buttonWidth + margin), height - buttonHeight - margin, buttonWidth, buttonHeight), TextManager.GetText("Cancel"), UIUtils.ButtonStyle))
                    {
                        UIUtils.ClearKeyboardFocus();
                        courseDesigner.UpdateRoute();
                        courseDesigner.CourseDesignMode = CourseDesignModes.None;
                    }
                }
                else if (courseDesigner.CourseDesignMode == CourseDesignModes.Exit)
                {
                    if (GUI.Button(new Rect(width - 2 * (buttonWidth + margin), height - buttonHeight - margin, buttonWidth, buttonHeight), TextManager.GetText("Discard"), UIUtils.ButtonStyle))
                    {
                        UIUtils.ClearKeyboardFocus();
                        // Discard clears the selected design and leaves without saving. GoBack
                        // still deletes the auto-save.
                        NavigationController.GameParams.SelectedCourseDesign = null;
                        GoBack();
                        return;
                    }
                }
                    
                // Testing needs a name and at least two waypoints. The design is saved first and
                // only launched if verification passes.
                if (!string.IsNullOrEmpty(this.CourseDesign.name) && this.CourseDesign.waypoints.Length > 1)
                {
                    if (GUI.Button(new Rect(x, height - buttonHeight - margin, buttonWidth, buttonHeight), TextManager.GetText("Test | Publish"), UIUtils.ButtonStyle))
                    {
                        UIUtils.ClearKeyboardFocus();
                        Save();
                        List<CourseDesignError> errors;
                        if (CourseDesignVerifier.Verify(this.CourseDesign, out errors))
                        {
                            NavigationController.GameParams.SelectedCourseDesign = this.CourseDesign;
                            if (string.IsNullOrEmpty(NavigationController.GameParams.SelectedAnimalName))
                            {
                                // Defaults to the first horse animal name when none has been
                                // chosen yet.
                                NavigationController.GameParams.SelectedAnimalName = SpritePackages.GetAnimalNamesOfType(AnimalTypes.Horse)[0];
                            }
                            NavigationController.GameParams.SelectedGameControlsType = GameControlsType.NoControls;
                            NavigationController.GameParams.SaveCopyOfScreenshotsToCaches = true;
                            try
                            {
                                // start clean otherwise sync picks up cached scene mesh created with other texture set
                                SpritePackages.DeleteAllCachedScreenshots();
                            }
                            catch (Exception ex)
                            {
                                Debug.Log(ex);
                            }
                            // Test | Publish goes to the next screen with index 0, and Present
                            // Design uses index 1 with otherwise the same setup.
                            NavigationController.GoNext(0);
                        }
                        else
                        {
                            courseDesigner.CourseDesignMode = CourseDesignModes.ShowErrors;
                            courseDesigner.Errors = errors;
                            courseDesigner.UpdateRoute();
                        }
                    }
                }

                // Export and Present Design need at least two waypoints but not a name.
                if (this.CourseDesign.waypoints.Length > 1)
                {
                    if (exportDateTime.AddSeconds(Constants.STATUS_MSG_TIME_SECONDS) > System.DateTime.Now)
                    {
                        GUI.Label(new Rect(x + buttonWidth + margin, height - buttonHeight / 2 * 3 - margin, buttonWidth - 2 * margin, buttonHeight / 2), TextManager.GetText("Saved to Pictures"), UIUtils.LabelStyleStatusMessage);
                    }
                    if (GUI.Button(new Rect(x + buttonWidth + margin, height - buttonHeight - margin, buttonWidth - 2 * margin, buttonHeight), TextManager.GetText("Export Plan"), UIUtils.ButtonStyle))
                    {
                        // The plan texture is built, handed to the saver, then destroyed.
                        // exportDateTime starts the "Saved to Pictures" notice.
                        Texture2D exportTexture = CourseDesginExporter.ExportCoursePlan(CourseDesign);
                        CourseDesginExporter.SaveCoursePlanExport(exportTexture, this.CourseDesign.name, this);
                        Destroy(exportTexture);
                        exportTexture = null;
                        exportDateTime = DateTime.Now;
                    }

                    if (GUI.Button(new Rect(width - buttonWidth - margin, height - (buttonHeight + margin) * 2, buttonWidth, buttonHeight), TextManager.GetText("Present Design"), UIUtils.ButtonStyle))
                    {
                        UIUtils.ClearKeyboardFocus();
                        Save();
                        List<CourseDesignError> errors;
                        if (CourseDesignVerifier.Verify(this.CourseDesign, out errors))
                        {
                            NavigationController.GameParams.SelectedCourseDesign = this.CourseDesign;
                            if (string.IsNullOrEmpty(NavigationController.GameParams.SelectedAnimalName))
                            {
                                NavigationController.GameParams.SelectedAnimalName = SpritePackages.GetAnimalNamesOfType(AnimalTypes.Horse)[0];
                            }
                            NavigationController.GameParams.SelectedGameControlsType = GameControlsType.NoControls;
                            NavigationController.GameParams.SaveCopyOfScreenshotsToCaches = true;
                            try
                            {
                                // start clean otherwise sync picks up cached scene mesh created with other texture set
                                SpritePackages.DeleteAllCachedScreenshots();
                            }
                            catch (Exception ex)
                            {
                                Debug.Log(ex);
                            }
                            NavigationController.GoNext(1);
                        }
                        else
                        {
                            courseDesigner.CourseDesignMode = CourseDesignModes.ShowErrors;
                            courseDesigner.Errors = errors;
                            courseDesigner.UpdateRoute();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.Log(ex);
                // After any exception in the pass, the name is replaced by this placeholder text
                // unless it already contains it.
                string prefix = "<please change name to save>";
                if (!this.CourseDesign.name.Contains(prefix))
                    this.CourseDesign.name = prefix;
            }
        }
        else
        {
            // While the dialog is hidden, the strings mirror the design's values rounded to whole
            // numbers, so each opening starts from current values.
            courseDesignSpeedString = this.CourseDesign.speedMetersPerMinute.ToString("0");
            courseDesignTimeAllowedString = this.CourseDesign.timeAllowedSeconds.ToString("0");
            courseDesignTimeLimitString = this.CourseDesign.timeLimitSeconds.ToString("0");
        }
    }

    private void Save()
    {
        Debug.Log("Saving course design " + CourseDesign.name);

        // A name different from the one captured in Start counts as a rename. The design gets a
        // new GUID, and the directory under the old name is deleted, with any failure only logged.
        if (!string.Equals(courseDesignOriginalName, CourseDesign.name))
        {
            // new name -> remove original
            this.CourseDesign.GUID = System.Guid.NewGuid();
            try
            {
                string designDir = Paths.PathToCourseDesign(courseDesignOriginalName);
                if (SpritePackages.DirectoryExists(designDir))
                {
                    SpritePackages.DeleteDirectoryRecursive(designDir);
                }
            }
            catch (Exception ex)
            {
                Debug.Log(ex);
            }
        }
        // The name is made a valid file name after the rename check, then saved, and the auto-save
        // is removed.
        CourseDesign.name = Paths.GetValidFileName(CourseDesign.name);
        courseDesigner.SaveCourseDesign();
        courseDesigner.DeleteAutoSave();
    }

    private void OnScreenshotFinishedSaving()
    {
    }

    private void GoBack()
    {
        courseDesigner.DeleteAutoSave();
        // When the current node's grandparent is the course design images list, one extra GoBack
        // is made on the navigation path before NavigationController.GoBack.
        if (MenuNavigationPath.NavigationPath.currentNode.Parent.Parent.Value.menuScriptType == typeof(ListCourseDesignImagesMenuScript))
        {
            MenuNavigationPath.NavigationPath.GoBack();
        }
        NavigationController.GoBack(true);
    }
}
