/*
 * Runs a breeding test mode with no game animals, where BeforePlayUpdate moves straight to
 * StartGame on its first frame. Two on-screen buttons start the Test coroutine, which fills
 * breedingList with Breeding jobs for horse parent pairs. Each frame, PlayGameUpdate takes the job
 * at the head of that list, runs it to completion and creates an animal from the child texture.
 * The list is the state shared between the coroutine, the update loop and OnGUI. OnGUI also shows
 * the queue length and how many loaded objects of each kind exist.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BreedingGameController : GameController
{

    /// <summary>
    /// Queue of pending jobs, appended to by Test and consumed from index 0 by PlayGameUpdate. Each
    /// button press starts another Test coroutine that adds to this same queue.
    /// </summary>
    List<Breeding> breedingList = new List<Breeding>();

    protected override string GameTitle
    {
        get { return TextManager.GetText("Breeding!"); }
    }

    protected override string GameDescription
    {
        get { return TextManager.GetText(""); }
    }

    protected override string GameLoadingMessage
    {
        get { return TextManager.GetText("Loading..."); }
    }

    protected override string CreateHerdMessage
    {
        get { return TextManager.GetText("Creating herd..."); }
    }

    protected override string BeforePlayMessage
    {
        get { return TextManager.GetText("Preparing game..."); }
    }

    protected override string PlayStatusMessage
    {
        get { return null; }
    }

    protected override bool RemembersPlayerCameraPreset
    {
        get { return false; }
    }

    protected override string GameOverSummary
    {
        get { return TextManager.GetText("Summary here..."); }
    }

    protected override string GameOverMessage
    {
        get { return TextManager.GetText("Game Over!"); }
    }

    protected override string ScoreText
    {
        get { return null; }
    }

    protected override float DelayBeforePrepareGameSeconds
    {
        get { return 0f; }
    }

    public override bool FoodFieldEnabled
    {
        get { return false; }
    }

    public override List<string> GameAnimals
    {
        get {
            return new List<string>();
        }
    }

    public override List<string> AnimalsWithAmmunition
    {
        get
        {
            return new List<string>();
        }
    }

    public override Dictionary<string, string> AnimalRiderDictionary
    {
        get { return new Dictionary<string, string>(); }
    }

    void Start()
    {
        FPS_Limit = 10;

        base.Start();
    }

    protected override void LoadingGame()
    {
    }

    protected override void PrepareGame()
    {
    }

    protected override void BeforePlayUpdate()
    {
        SetGameState(GameStates.StartGame);
    }

    protected override void StartGame()
    {
    }

    protected override void PlayGameUpdate()
    {
        // Process breeding job if any

        if (breedingList.Count > 0)
        {
            // Only one job is handled per frame, so a queue of N jobs takes at least N frames to
            // drain.
            Breeding breeding = breedingList[0];

            int percentageCompleted;
            // DoProcessing is called until it returns false, so the whole job finishes inside this
            // one frame, and that frame lasts as long as the job takes.
            while (breeding.DoProcessing(out percentageCompleted))
            {
            }

            string animalSourceText = breeding.debugInfo;
            // The child's gender is a coin flip: Random.value above 0.5 gives Female, otherwise
            // Male. The child texture is passed as PNG bytes together with its texture number and
            // the job's debug text as the source description.
            AnimalFactory.CreateAnimal(breeding.AnimalType, breeding.ChildAnimalBreed, (Random.value > 0.5f) ? Gender.Female : Gender.Male, breeding.ChildTexture.EncodeToPNG(), breeding.ChildTextureNumber, animalSourceText, 0.1f);

            // Removing the head lets the next frame pick up the following job.
            breedingList.RemoveAt(0);
        }

    }

    protected override void EndGame()
    {
    }

    protected override void GameOverUpdate()
    {
    }

    public override bool ShowPlayTime
    {
        get { return true; }
    }

    public override void AnimalDidAction(AnimalActionEventArgs args)
    {
    }



    public override void SelectAnimal(string name)
    {
        HerdFactory.SelectAnimalAsync(name, this, false);

        if (GameState == GameStates.BeforePlay)
        {
            SetGameState(GameStates.StartGame);
        }
    }

    public override void ProcessRouteEvent(RouteEventArgs args)
    {
        if (args.type == RouteEventTypes.Started)
        {
            SetGameState(GameStates.StartGame);
        }
        else if (args.type == RouteEventTypes.Finished)
        {
            SetGameState(GameStates.EndGame);
        }
        else if (args.type == RouteEventTypes.Checkpoint)
        {
        }

    }


    public override void OnGUI()
    {
        base.OnGUI();

        if (GUI.Button(new Rect(10f, 60f, 140f, 60f), "Breeding", UIUtils.ButtonStyle))
        {
            StartCoroutine(Test(false));
        }


        if (GUI.Button(new Rect(200f, 60f, 140f, 60f), "Breeding ALL", UIUtils.ButtonStyle))
        {
            StartCoroutine(Test(true));
        }

        GUILayout.Label(" ");
        GUILayout.Label(" ");
        GUILayout.Label(" ");
        GUILayout.Label(" ");
        GUILayout.Label(" ");
        // Each of these labels scans all loaded objects of its type on every OnGUI call.
        GUILayout.Label("All " + Resources.FindObjectsOfTypeAll(typeof(Object)).Length);
        GUILayout.Label("Textures " + Resources.FindObjectsOfTypeAll(typeof(Texture)).Length);
        GUILayout.Label("AudioClips " + Resources.FindObjectsOfTypeAll(typeof(AudioClip)).Length);
        GUILayout.Label("Meshes " + Resources.FindObjectsOfTypeAll(typeof(Mesh)).Length);
        GUILayout.Label("Materials " + Resources.FindObjectsOfTypeAll(typeof(Material)).Length);
        GUILayout.Label("GameObjects " + Resources.FindObjectsOfTypeAll(typeof(GameObject)).Length);
        GUILayout.Label("Components " + Resources.FindObjectsOfTypeAll(typeof(Component)).Length);
        GUILayout.Label(" ");
        GUILayout.Label(" ");

        GUILayout.Label("Breedings left = " + breedingList.Count);
        // With an empty queue CurrentBreeding is null, and the label ends right after the equals
        // sign.
        GUILayout.Label("Current Breeding = " + CurrentBreeding);
    }

    Breeding CurrentBreeding
    {
        get
        {
            return breedingList.Count > 0 ? breedingList[0] : null;
        }
    }

    /// <summary>
    /// Queues 15 jobs for each combination of father breed, father texture 1 to 5, mother breed and
    /// mother texture 1 to 5, all horses. The 15 come from the five primary and three secondary
    /// random values. With testAll false, only Thoroughbred mothers are queued, though texture
    /// paths are still logged for every pair. For example, with 4 horse breeds including
    /// Thoroughbred, testAll queues 4×5×4×5×15 = 6000 jobs, otherwise 4×5×5×15 = 1500.
    /// </summary>
    public IEnumerator Test(bool testAll)
    {
        AnimalTypes type = AnimalTypes.Horse;

        foreach (AnimalBreeds fatherBreed in BuiltInSpritePackages.GetAnimalBreedsOfType(AnimalTypes.Horse))
        {
            for (int fatherTextureNumber = 1; fatherTextureNumber <= 5; fatherTextureNumber++)
            {
                foreach (AnimalBreeds motherBreed in BuiltInSpritePackages.GetAnimalBreedsOfType(AnimalTypes.Horse))
                {
                    for (int motherTextureNumber = 1; motherTextureNumber <= 5; motherTextureNumber++)
                    {
                        // Both parents' texture paths are resolved at the device texture size.
                        int wh = AnimalFactory.DeviceTextureSize;

                        string fatherTexturePath = Paths.BuiltInTexturePath(type, fatherBreed, fatherTextureNumber, wh);
                        string motherTexturePath = Paths.BuiltInTexturePath(type, motherBreed, motherTextureNumber, wh);

                        Debug.Log("fatherTexture = " + fatherTexturePath + " motherTexture = " + motherTexturePath);

                        if (!testAll)
                        {
                            if (motherBreed != AnimalBreeds.Thoroughbred) continue;
                        }

                        int[] randomInts = { 35, 50, 70, 85, 95 };
                        int[] secondaryRandomInts = { 10, 40, 90 };

                        foreach (int randomInt in randomInts)
                        {
                            foreach (int secondaryRandomInt in secondaryRandomInts)
                            {
                                Breeding breeding = Breeding.MateCoupleRandomized(type, fatherBreed, fatherTexturePath, fatherTextureNumber, motherBreed, motherTexturePath, motherTextureNumber, randomInt, secondaryRandomInt);
                                breedingList.Add(breeding);
                            }
                        }
                    }

                    // Yielding after each mother breed, each father texture and each father breed
                    // spreads the queueing over many frames instead of one.
                    yield return null;
                }
                yield return null;
            }
            yield return null;
        }
    }

}
