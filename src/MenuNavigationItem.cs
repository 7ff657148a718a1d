/*
 * Holds the data of one menu entry in the navigation tree: its label, the script type and scene
 * that show it, an optional background image name and three flags.
 */
using System;
using UnityEngine;
using static MenuNavigationPath;

public class MenuNavigationItem
{
    public string label;
    public Type menuScriptType;
    public string sceneName;
    /// <summary>
    /// The three flags start false and are not set by the constructor, so callers assign them
    /// afterwards.
    /// </summary>
    public bool reloadSceneRequired = false;
    public bool fadeSceneRequired = false;
    public bool pauseGameRequired = false;
    public string backgroundImageName = null;

    public MenuNavigationItem (string label, Type menuScriptType, string sceneName, string backgroundImageName)
    {
        this.label = label;
        this.menuScriptType = menuScriptType;
        this.sceneName = sceneName;
        this.backgroundImageName = backgroundImageName;
    }

    public override string ToString ()
    {
        return string.Format ("[MenuNavigationItem label={0} menuScriptType={1} sceneName={2} reloadSceneRequired={3} backgroundImageName={4}]",
            label,
            menuScriptType,
            sceneName,
            reloadSceneRequired,
            backgroundImageName);
    }
}
