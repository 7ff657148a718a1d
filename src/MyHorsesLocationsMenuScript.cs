/*
 * Lists one button per name in BuiltInSpritePackages.MyHorsesSceneNames, each vStep below the
 * last, plus a back icon; whichever location is clicked, the same games menu scene is loaded.
 */
using UnityEngine;

public class MyHorsesLocationsMenuScript : MenuScriptBase
{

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
        ShowTitleLabel (TextManager.GetText ("My Horses Locations"));

        float h = hBase;

        foreach (string location in BuiltInSpritePackages.MyHorsesSceneNames) {
            if (ShowMenuButton (h, MenuButtonWidthType.Normal, location)) {
                // The scene name is fixed, so the location on the clicked button does not change
                // what loads.
                string s = "MyHorsesGamesMenu";
                Debug.Log ("Load level " + s);
                UnityEngine.SceneManagement.SceneManager.LoadScene (s);
            }
            h += vStep;
        }

        h += vStep;
        if (ShowBackIconButton ()) {
            DefaultGoBack ();
        }
    }
}
