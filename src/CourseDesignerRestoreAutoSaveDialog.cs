/*
 * Shows a prompt in LoadOrDeleteAutoSave mode that lets the user restore or discard the auto-saved
 * copy of the current course design. Load replaces the selected course design with the auto-saved
 * version, deletes the auto-save file, sets unsavedChangesReloaded and reloads the scene. Delete
 * only removes the file and returns to None mode.
 */
using System;
using UnityEngine;

public class CourseDesignerRestoreAutoSaveDialog : CourseDesignerDialog
{
    public void OnGUI()
    {
        try
        {
            if (courseDesigner.CourseDesignMode == CourseDesignModes.LoadOrDeleteAutoSave)
            {
                float margin = UIUtils.dialogMargin;
                float buttonWidth = UIUtils.dialogButtonWidth;
                float buttonHeight = UIUtils.dialogButtonHeight;

                float x = margin;
                float y = margin;
                float width = (buttonWidth * 2) + (margin * 10);
                // The box is five button rows plus margins tall, and both buttons are placed at
                // its bottom at height - buttonHeight - margin.
                float height = (5 * (buttonHeight + margin)) + (6 * margin);
                dialogRect = new Rect(x, y, width, height);
                GUI.Box(dialogRect, TextManager.GetText("Auto Save "), UIUtils.BoxStyle);

                x += margin * 3;
                y += margin * 14;

                GUI.Label(new Rect(x, y, buttonWidth * 2 + margin * 3, buttonHeight * 3), string.Format(TextManager.GetText("Auto-saved version of {0} exists."), courseDesigner.CourseDesign.name), UIUtils.LabelStyleWhite);


                if (GUI.Button(new Rect(x + margin, height - buttonHeight - margin, buttonWidth, buttonHeight), TextManager.GetText("Load"), UIUtils.ButtonStyle))
                {
                    NavigationController.GameParams.SelectedCourseDesign = SpritePackages.LoadCourseDesign(this.CourseDesign.name, true);
                    // The file is deleted once loaded, so the prompt does not return after the
                    // reload.
                    SpritePackages.FileDelete(Paths.PathToCourseDesignAutoSaveXML(CourseDesign.name));
                    // This flag makes the main menu's back button open the Exit save dialog even
                    // with no undo history, so restored changes are not dropped silently.
                    CourseDesignerScript.unsavedChangesReloaded = true;
                    NavigationController.LoadCurrentScene(true);
                }

                if (GUI.Button(new Rect(width - buttonWidth - margin, height - buttonHeight - margin, buttonWidth, buttonHeight), TextManager.GetText("Delete"), UIUtils.ButtonStyle))
                {
                    SpritePackages.FileDelete(Paths.PathToCourseDesignAutoSaveXML(this.CourseDesign.name));
                    courseDesigner.CourseDesignMode = CourseDesignModes.None;
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }
}
