/*
 * Configures the barrel racing mode on top of GameController. It sets fixed prompt texts, a single
 * game animal "Jumpy", ammunition for the animal named in the game parameters, and no food field
 * or riders. LoadingGame starts the asynchronous selection of "Jumpy", and PrepareGame then gives
 * the selected animal the "BarrelRacingRoute" route. From there, route events drive play: crossing
 * the start moves the state to StartGame and finishing moves it to EndGame, while the per-frame
 * hooks do nothing. SelectAnimal lets the player swap animals and picks a camera preset for the
 * new one.
 */
using System.Collections.Generic;
using UnityEngine;

public class BarrelRacingGameController : GameController
{

    protected override string GameTitle
    {
        get { return TextManager.GetText("Barrel Racing!"); }
    }

    protected override string GameDescription
    {
        get { return TextManager.GetText("Race around the barrels as fast as you can!"); }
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
        get { return TextManager.GetText("Get ready! Cross the start line!"); }
    }

    protected override string PlayStatusMessage
    {
        get { return null; }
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
        get { return 2f; }
    }

    public override bool FoodFieldEnabled
    {
        get { return false; }
    }

    public override List<string> GameAnimals
    {
        get
        {
            // A new list is built on every read, so a caller that changes the returned list does
            // not affect later reads.
            List<string> collection = new List<string>();
            collection.Add("Jumpy");
            return collection;
        }
    }

    public override List<string> AnimalsWithAmmunition
    {
        get
        {
            List<string> collection = new List<string>();
            // Read from the game parameters on every access, so it follows whichever animal is
            // selected at that moment.
            collection.Add(NavigationController.GameParams.SelectedAnimalName);
            return collection;
        }
    }

    public override Dictionary<string, string> AnimalRiderDictionary
    {
        get { return new Dictionary<string, string>(); }
    }

    protected override void LoadingGame()
    {
        HerdFactory.SelectAnimalAsync("Jumpy", this, false);
    }

    protected override void PrepareGame()
    {
        AssignRoute(HerdFactory.GetSelectedAnimal(), "BarrelRacingRoute");
    }

    protected override void BeforePlayUpdate()
    {
    }

    protected override void StartGame()
    {
    }

    protected override void PlayGameUpdate()
    {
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


    protected override bool RemembersPlayerCameraPreset
    {
        get { return true; }
    }

    public override void SelectAnimal(string name)
    {
        // Starts selecting the named animal asynchronously. If play has not begun yet, it moves
        // straight to StartGame instead of waiting for the start line.
        HerdFactory.SelectAnimalAsync(name, this, false);

        if (GameState == GameStates.BeforePlay)
        {
            SetGameState(GameStates.StartGame);
        }

        // The camera preset comes from the animal type in the named animal's pedigree, looked up
        // right away rather than after the asynchronous selection completes.
        CameraPresetTypes cameraPresetType = CameraPreset.DefaultCameraPresetForAnimalType(SpritePackages.LoadAnimalPedigree(name).animalType);
        ApplyCameraPresetType(cameraPresetType);
    }


    public override void ProcessRouteEvent(RouteEventArgs args)
    {
        // Checkpoint events are matched but change nothing, and any other event type falls through
        // without effect.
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

}
