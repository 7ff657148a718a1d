/*
 * Draws the title, four wild-horse game buttons spaced vStep apart from hBase and a back icon.
 * Each game button stores two choices in the shared NavigationController.GameParams: the animal
 * the player controls and the game controller type. The buttons do not open a scene themselves, so
 * later code must read those values.
 */
using UnityEngine;

public class WildHorsesGamesMenuScript : MenuScriptBase
{

    float h = 0;

    public override TextAnchor TitleAlignment {
        get {
            return TextAnchor.MiddleCenter;
        }
    }

    // Use this for initialization
    void Start ()
    {
        base.Start ();
    }

    void OnGUI ()
    {
        ShowTitleLabel (TextManager.GetText ("Wild Horses Games"));

        // h is a field, so it is set back to hBase at the start of every pass to keep the buttons
        // from drifting down across repaints.
        h = hBase;
        if (ShowMenuButton (h, MenuButtonWidthType.Normal, TextManager.GetText ("Feed the Horses (Play Human)"))) {
            NavigationController.GameParams.SelectedAnimalTypeForGame = AnimalTypes.Human;
            // The controller is stored as a Type rather than an instance, so no controller object
            // is created by this menu.
            NavigationController.GameParams.SelectedGameControllerType = typeof(FeedWildHorsesGameController);
        }

        h += vStep;
        if (ShowMenuButton (h, MenuButtonWidthType.Normal, TextManager.GetText ("Herd Leader  (Play Horse)"))) {
            NavigationController.GameParams.SelectedAnimalTypeForGame = AnimalTypes.Horse;
            NavigationController.GameParams.SelectedGameControllerType = typeof(HerdLeaderGameController);
        }

        h += vStep;
        if (ShowMenuButton (h, MenuButtonWidthType.Normal, TextManager.GetText ("Let's Graze  (Play Horse)"))) {
            NavigationController.GameParams.SelectedAnimalTypeForGame = AnimalTypes.Horse;
            NavigationController.GameParams.SelectedGameControllerType = typeof(LetsGrazeGameController);
        }

        h += vStep;
        if (ShowMenuButton (h, MenuButtonWidthType.Normal, TextManager.GetText ("Scare the Horses  (Play Wolf)"))) {
            NavigationController.GameParams.SelectedAnimalTypeForGame = AnimalTypes.Wolf;
            NavigationController.GameParams.SelectedGameControllerType = typeof(ScareTheHorsesGameController);
        }

        h += vStep;
        if (ShowBackIconButton ()) {
            DefaultGoBack ();
        }
    }
}
