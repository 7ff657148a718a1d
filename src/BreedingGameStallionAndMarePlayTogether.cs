/*
 * Runs the scene where the selected mare and stallion are spawned, given mating goals that point
 * at each other, and left to act on their own while a fixed camera watches the breeding paddock.
 * Start sets up the pair, removes every other horse, and subscribes to both animals' action and
 * goal events. The stallion finishing its mating goal moves the mare into a barn in another scene
 * and loads that scene. Update starts one music track once after a delay. OnGUI shows a status
 * hint and a time machine button that sets the stallion's mating goal to speed up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;


public class BreedingGameStallionAndMarePlayTogether : BreedingGameBase
{
    public BreedingGameStallionAndMarePlayTogether()
        : base()
    {

    }

    // common variables
    GameObject mareGameObject;
    GameObject stallionGameObject;
    /// <summary>
    /// This flag is set after the first playback attempt, even if loading the clip threw, so the
    /// music is tried once per scene instance.
    /// </summary>
    bool breedingMusicPlayed = false;

    /// <summary>
    /// These properties call GetComponent on every read, so they only work once Start has assigned
    /// the game objects.
    /// </summary>
    AnimalBehavior mareGameObjectAnimalBehavior
    {
        get
        {
            return mareGameObject.GetComponent<AnimalBehavior>();
        }
    }
    AnimalBehavior stallionGameObjectAnimalBehavior
    {
        get
        {
            return stallionGameObject.GetComponent<AnimalBehavior>();
        }
    }
    AnimalBrain mareGameObjectAnimalBrain
    {
        get
        {
            return mareGameObject.GetComponent<AnimalBrain>();
        }
    }
    AnimalBrain stallionGameObjectAnimalBrain
    {
        get
        {
            return stallionGameObject.GetComponent<AnimalBrain>();
        }
    }

    // Methods

    #region common

    void Start()
    {
        base.Start();

        // When the base class redirected to another scene, none of this setup runs and both game
        // objects stay null. The null checks in OnGUI cover that case.
        if (redirectedToOtherScene)
        {
            return;
        }

        // SPAWN HORSES
        mareGameObject = HerdFactory.GetHerdAnimalGameObject(NavigationController.GameParams.SelectedMareNameForBreeding);
        stallionGameObject = HerdFactory.GetHerdAnimalGameObject(NavigationController.GameParams.SelectedStallionNameForBreeding);

        Debug.Log("stallionGameObject = " + stallionGameObject + ", mareGameObject = " + mareGameObject);

        mareGameObjectAnimalBehavior.AnimalActionFinished += HandleMareActionFinished;
        mareGameObjectAnimalBrain.GoalFinished += HandleMareGoalFinished;       
        
        stallionGameObjectAnimalBehavior.AnimalActionFinished += HandleStallionActionFinished;
        stallionGameObjectAnimalBrain.GoalFinished += HandleStallionGoalFinished;

        mareGameObjectAnimalBehavior.animal.wildlifeBehaviorEnabled = true;
        // Each animal gets a MatingGoal that targets the other one.
        mareGameObjectAnimalBehavior.animal.matingGoal = new MatingGoal(stallionGameObjectAnimalBehavior.animal);
                
        stallionGameObjectAnimalBehavior.animal.wildlifeBehaviorEnabled = true;
        stallionGameObjectAnimalBehavior.animal.matingGoal = new MatingGoal(mareGameObjectAnimalBehavior.animal);

        // Zoom and pan are turned off so the fixed camera view set below is not moved.
        this.zoomAndPanScript.enabled = false;

        Transform stallPosTo1 = GameObject.Find("BreedingPaddock").transform;
        // TransformDirection applies the offset along the paddock's own axes, so the camera keeps
        // the same view whatever way the paddock is rotated. The camera also copies the paddock's
        // rotation.
        Camera.main.transform.position = stallPosTo1.transform.position + stallPosTo1.transform.TransformDirection(new Vector3(-0.6f, 3.2f, -27.7f));
        Camera.main.transform.rotation = stallPosTo1.transform.rotation;

        List<GameObject> horses = HerdFactory.GetHerdAnimalsOfType(AnimalTypes.Horse);
        foreach (GameObject horse in horses)
        {
            if (horse != mareGameObject && horse != stallionGameObject)
            {
                // Each other horse is removed from the herd list before its object is destroyed.
                HerdFactory.herd.Remove(horse);
                AnimalFactory.DestroyAnimal(horse);
            }
        }       

        Transform door = GameObjectUtils.SearchHierarchy(stallPosTo1, "Door");
        if (door != null)
        {
            // If the paddock has a Door child, its local rotation is reset to zero.
            door.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
        }
    }

    void HandleMareActionFinished(AnimalActionEventArgs args)
    {
        Debug.Log("Mare action finished " + args.actionType);
    }

    void HandleMareGoalFinished(Goal goal)
    {
        Debug.Log("Mare goal finished " + goal);
    }

    void HandleStallionActionFinished(AnimalActionEventArgs args)
    {
        Debug.Log("Stallion action finished " + args.actionType);
    }

    void HandleStallionGoalFinished(Goal goal)
    {
        Debug.Log("Stallion goal finished " + goal);

        // Only a finished MatingGoal leads to the scene change. Other goals are just logged.
        if (goal is MatingGoal)
        {
            MoveMareToMaresWithFoalsPaddock();
        }
    }

    void MoveMareToMaresWithFoalsPaddock()
    {
        String horseName = mareGameObject.name;
        NavigationController.GameParams.SelectedAnimalName = horseName;

        // The destination is scene index 1 unless the current scene is index 13, in which case it
        // stays at 13. The mare moves into the first barn listed for that scene, and the settings
        // are saved before the scene loads.
        String toScene = SceneManager.GetActiveScene().name != BreedingSceneNames.SceneNames[13] ? BreedingSceneNames.SceneNames[1] : BreedingSceneNames.SceneNames[13];
        SpritePackages.MoveAnimal(horseName, SpritePackages.FindSceneWhereAnimalIs(horseName), toScene + "." + BreedingSceneNames.BarnNamesInScene(toScene)[0]);
        Settings.BreedingGameSettings.SelectedSceneName = toScene;
        Settings.BreedingGameSettings.Save();
        NavigationController.ApplicationLoadLevel(toScene);
    }



    /// <summary>
    /// Music starts only after 7 seconds in the level, and only when at least three clip names
    /// exist, because index 2 is the one used. It plays at a quarter of the music volume, so a
    /// setting of 0.8 gives 0.2.
    /// </summary>
    protected void Update()
    {
        //wait until level load is complete
        if (Time.timeSinceLevelLoad < 7)
        {
            return;
        }

        if (this.audioClipNames == null)
        {
            return;
        }
        if (this.audioClipNames.Count < 3)
        {
            return;
        }
        if (!this.breedingMusicPlayed && this.audioSource != null && !this.audioSource.isPlaying)
        {
            try
            {
                AudioClip selectedAudioClip = (AudioClip)Resources.Load(Paths.BuiltInTerrainSoundsPath + "/Music/" + this.audioClipNames[2]);
                this.audioSource.clip = selectedAudioClip;
                this.audioSource.volume = 0.25f * Settings.AppSettings.MusicSoundVolume;
                this.audioSource.Play();
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
            this.breedingMusicPlayed = true;
        }
    }
    #endregion

    #region GUI

    void OnGUI()
    {
        base.OnGUI();     
       
        try
        {


            // The rects from the previous pass are kept and a fresh list is filled. If the player
            // is taking a snapshot, the new list stays empty for that pass.
            this.previousControlsBoxRects = this.controlsBoxRects;
            this.controlsBoxRects = new List<Rect>();

            if (GameController.PlayerIsTakingSnapshot)
            {
                return;
            }

            if (this.mareGameObject != null)
            {
                // The hint text changes once the mare is pregnant, and ShowHint restarts its
                // 12-second window when the text changes.
                if (mareGameObjectAnimalBehavior.animal.IsPregnant)
                {
                    gui.ShowHint(this.mareGameObject.name + ": I am pregnant");
                }
                else
                {
                    gui.ShowHint("We are mating\nPregnant mare will go to the Mares and Foals paddock");
                }
            }



            if (this.stallionGameObject != null)
            {
                Animal animal = stallionGameObjectAnimalBehavior.animal;
                if (animal != null)
                {
                    MatingGoal matingGoal = animal.matingGoal;
                    // The button appears only until it is pressed. Once speedUp is true, this
                    // check fails on the next pass and the menu is no longer drawn.
                    if (matingGoal != null && !matingGoal.speedUp)
                    {
                        List<BreedingMenuCommand> commands = new List<BreedingMenuCommand>();
                        commands.Add(BreedingMenuCommand.TimeMachine);
                        List<Rect> rects;
                        BreedingMenuCommand cmd = gui.DrawSimpleCommonMenu(commands, animal, out rects);
                        this.controlsBoxRects.AddRange(rects);

                        switch (cmd)
                        {
                            case BreedingMenuCommand.TimeMachine:
                            {
                                matingGoal.speedUp = true;
                                break;
                            
                            }
                        }
                    }
                }

            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    #endregion
}
