using UnityEngine;

public class WildHorsesLocationsMenuScript : MenuScriptBase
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
        ShowTitleLabel (TextManager.GetText ("Wild Horses Locations"));

        // This menu lists no locations yet, so the back button is the only control.
        if (ShowBackIconButton ()) {
            DefaultGoBack ();
        }
    }
}
