/*
 * Holds static game state and drives menu moves over MenuNavigationPath.NavigationPath. GoNext and
 * GoBack move the shared path first. PauseOrResumeGame then matches the game's pause state to the
 * new node's pauseGameRequired flag. Finally, LoadCurrentScene turns the node's scene name into a
 * concrete scene and loads it through ApplicationLoadLevel, which destroys the herd and passes
 * through BlankScene. Reset clears the playlist, search and edit state and returns the path to its
 * root.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;


public class NavigationController
{
    public static GameParameters GameParams;
    public static TempParameters TempParams;
    public static Playlist CurrentPlaylist;
    public static List<ListItem> CurrentSearchListItems;
    public static Type CurrentSearchListType;
    protected static Stack<string> previousScenesStack = new Stack<string>();

    public static MenuEditModes MenuEditMode = MenuEditModes.NoEdit;

    static NavigationController()
    {
        GameParams = new GameParameters();
        TempParams = new TempParameters();
    }

    public static bool CanGoBack
    {
        get
        {
            return !(MenuNavigationPath.NavigationPath.currentNode.Parent == null);
        }
    }

    public static bool CanGoNext
    {
        get
        {
            return !(MenuNavigationPath.NavigationPath.currentNode.ChildNodes.Count < 1);
        }
    }



    public static void Reset()
    {
        CurrentPlaylist = null;
        CurrentSearchListItems = null;
        previousScenesStack.Clear();
        MenuEditMode = MenuEditModes.NoEdit;
        MenuNavigationPath.NavigationPath.Reset();
    }

    private static Node<MenuNavigationItem> CurrentNode
    {
        get
        {
            return MenuNavigationPath.NavigationPath.currentNode;
        }
    }

    public static void GoNext(int index)
    {
        MenuNavigationPath.NavigationPath.GoNext(index);
        PauseOrResumeGame();
        // GoNext reloads when the reached node sets reloadSceneRequired, whereas GoBack reloads
        // only when its caller forces it. Returning to a flagged node in the active scene
        // therefore keeps that scene.
        LoadCurrentScene(MenuNavigationPath.NavigationPath.currentNode.Value.reloadSceneRequired);
    }

    public static void GoNext()
    {
        GoNext(0);
    }

    public static void GoBack(Boolean forceSceneReload)
    {
        MenuNavigationPath.NavigationPath.GoBack();
        PauseOrResumeGame();
        LoadCurrentScene(forceSceneReload);
    }

    public static void GoBack()
    {
        GoBack(false);
    }

    public static void LoadCurrentScene()
    {
        LoadCurrentScene(false);
    }

    /// <summary>
    /// Resolves the name in order: Jumping becomes the selected course design's scene,
    /// BreedingPaddock becomes the saved breeding scene, and an empty name becomes the active
    /// scene. It then returns early when that scene is active unless alwaysReload is true; for
    /// example, a node with no scene and alwaysReload set reloads the active scene.
    /// </summary>
    public static void LoadCurrentScene(Boolean alwaysReload)
    {
        string sceneName = MenuNavigationPath.NavigationPath.currentNode.Value.sceneName;

        //If 'Jumping', check if a course has been selected then load the course design scene
        if (string.Equals(sceneName, "Jumping") && GameParams.SelectedCourseDesign != null && !string.IsNullOrEmpty(GameParams.SelectedCourseDesign.sceneName))
        {
            sceneName = GameParams.SelectedCourseDesign.sceneName;
        }

        //Whenever a breeding paddock is selected, load the scene name stored in the settings.
        if (string.Equals(sceneName, "BreedingPaddock") && !string.IsNullOrEmpty(Settings.BreedingGameSettings.SelectedSceneName))
        {
            sceneName = Settings.BreedingGameSettings.SelectedSceneName;
        }

        //if a scene is null, it means the scene has not been configured to load,
        //as this function is only responsible for loading a scene, just load the active scene (whichever is there)
        if (string.IsNullOrEmpty(sceneName))
        {
            Scene activeScene = SceneManager.GetActiveScene();
            sceneName = activeScene.name;
        }

        //if the scene is already active then don't bother reloading everything
        if (string.Equals(sceneName, SceneManager.GetActiveScene().name) && !alwaysReload)
        {
            return;
        }

        if (!string.IsNullOrEmpty(sceneName))
        {
            GameMenuScript.showMenuButtons = false;
            ApplicationLoadLevel(sceneName);
        }
    }

    public static void ApplicationLoadLevel(String levelName)
    {
        // The herd is destroyed before the scene changes. A failure while unloading, loading
        // BlankScene or freeing assets is logged, and the target level still loads.
        HerdFactory.DestroyHerd();

        try
        {
            SceneManager.UnloadScene(SceneManager.GetActiveScene().name);

            SceneManager.LoadScene("BlankScene");

            Resources.UnloadUnusedAssets();
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }

        SceneManager.LoadScene(levelName);
    }

    /// <summary>
    /// Pauses or resumes only when the current state differs from what the node wants. Without a
    /// main game controller, it can only lift Time.timeScale back to 1 for a node that wants no
    /// pause (for example, 0 becomes 1); it never lowers it.
    /// </summary>
    static void PauseOrResumeGame()
    {
        if (GameController.mainGameController != null)
        {
            if (CurrentNode.Value.pauseGameRequired)
            {
                if (!GameController.mainGameController.IsPaused)
                {
                    GameController.mainGameController.Pause();
                }
            }
            else
            {
                if (GameController.mainGameController.IsPaused)
                {
                    GameController.mainGameController.Resume();
                }
            }
        }
        else if (Time.timeScale < 1.0f && !CurrentNode.Value.pauseGameRequired)
        {
            Time.timeScale = 1.0f;
        }
    }

    public static void PrintDebugInfo()
    {
        Debug.Log(GameParams.ToString() + "\r\npreviousScenesStack = " + previousScenesStack);
    }

}
