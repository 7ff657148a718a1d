/*
 * Menu for the jump game, with a back button shown. It adds a LetsJumpGameController to the Game
 * object on start and uses the base class's default enable and disable for the animal, camera and
 * message controls.
 */
using System.Collections;
using UnityEngine;

public class LetsJumpGameMenuScript : GameMenuScript {

    public LetsJumpGameMenuScript()
    {
    }

    public override bool BackButtonEnabled {
        get {
            return true;
        }
    }

    void Start () {
        // base.Start runs first; it finds the Game object and may start the coroutine that enables
        // controls.
        base.Start();
        GameObject.Find("Game").AddComponent<LetsJumpGameController>();
    }

    public override void DoGameOverActions ()
    {
    }

    public override void DisableOtherGameControls () {
        DefaultDisableOtherGameControls();
    }

    public override IEnumerator EnableOtherGameControls ()  {
        yield return null;
        DefaultEnableOtherGameControls();
        yield return null;
    }
}
