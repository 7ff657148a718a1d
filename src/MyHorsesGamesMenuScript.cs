/*
 * Draws the title, three game buttons stacked vStep apart from hBase and a back icon, rebuilding
 * the layout on every OnGUI pass; choosing Paint or Barrel Racing only records the animal type in
 * NavigationController.GameParams.
 */
using UnityEngine;

public class MyHorsesGamesMenuScript : MenuScriptBase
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
	
    // Update is called once per frame
    void Update ()
    {

    }

    void OnGUI ()
    {
        ShowTitleLabel (TextManager.GetText ("My Horses Games"));

        // Reset to hBase each pass, since OnGUI runs several times per frame and the field would
        // otherwise keep growing.
        h = hBase;
        if (ShowMenuButton (h, MenuButtonWidthType.Normal, TextManager.GetText ("Paint"))) {
            NavigationController.GameParams.SelectedAnimalTypeForGame = AnimalTypes.Any;
        }

        h += vStep;
        if (ShowMenuButton (h, MenuButtonWidthType.Normal, TextManager.GetText ("Jumping"))) {
        }

        h += vStep;
        if (ShowMenuButton (h, MenuButtonWidthType.Normal, TextManager.GetText ("Barrel Racing"))) {
            NavigationController.GameParams.SelectedAnimalTypeForGame = AnimalTypes.Horse;
        }

        h += vStep;
        if (ShowBackIconButton ()) {
            DefaultGoBack ();
        }
    }
}
