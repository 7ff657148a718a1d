/*
 * Sets an animal up for longe-line training. On start it enables barn behaviour, gives the player
 * speed-only controls when a route is set or speed and direction controls when none is, and
 * attaches the controls script. With a route, a coroutine assigns the route as a goal after a
 * delay, and the route's Finished event assigns it again, so the animal keeps circling. Update
 * caps the animal's speeds at speedLimit every frame.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Attach to some GameObject
/// </summary>
public class LongeLineTrainingScript : MonoBehaviour
{
    public Route lungingRoute;
    public Animal animal;
    public float speedLimit;

    AnimalBehavior ab;
    AnimalBrain animalBrain;

    private void Start()
    {
        useGUILayout = false;
        ab = animal.gameObject.GetComponent<AnimalBehavior>();
        animalBrain = animal.gameObject.GetComponent<AnimalBrain>();
        animalBrain.RouteEventDelegate += AnimalBrain_RouteEventDelegate;
        animal.barnBehaviourEnabled = true;
        animal.wildlifeBehaviorEnabled = false;
        if (lungingRoute == null)
        {
            NavigationController.GameParams.SelectedGameControlsType = GameControlsType.SpeedAndDirectionControls;
        }
        else
        {
            NavigationController.GameParams.SelectedGameControlsType = GameControlsType.SpeedControls;
        }
        ab.AddControlsScript(false);
        animal.currentSpeedSetByPlayerOnly = true;
        if (lungingRoute != null)
        {
            // With a route, the animal starts at the identity rotation before the route is
            // assigned.
            animal.gameObject.transform.rotation = Quaternion.Euler(0, 0, 0);
        }
        StartCoroutine(assignRoute());
    }

    void AnimalBrain_RouteEventDelegate(RouteEventArgs args)
    {
        Debug.Log(args);
        if (args.type == RouteEventTypes.Finished)
        {
            StartCoroutine(assignRoute());
        }
    }

    private void OnDestroy()
    {
        try
        {
            if (ab != null)
            {
                ab.RemoveControlsScript();
            }
            if (animalBrain != null)
            {
                animalBrain.RouteEventDelegate -= AnimalBrain_RouteEventDelegate;
            }
        }
        catch (Exception exc)
        {
            Debug.Log(exc);
        }
    }

    IEnumerator assignRoute()
    {
        Debug.Log("Assign route " + lungingRoute);
        if (lungingRoute != null)
        {
            // Waits 20 frames before assigning the goal; without a route the coroutine does
            // nothing.
            for (int i = 0; i < 20; i++)
            {
                yield return null;
            }
            ab.AssignRouteGoal(new RouteGoal(lungingRoute));
        }
        yield return null;
    }

    void Update()
    {
        try
        {
            // A speedLimit of 0 or less turns the cap off. With a limit of 3, a speed of 4.2 is
            // set to 3, and both the set speed and the smoothed speed are capped.
            if (animal != null && speedLimit > 0)
            {
                if (animal.currentSpeed > speedLimit)
                {
                    animal.currentSpeed = speedLimit;
                }
                if (animal.smoothedSpeed > speedLimit)
                {
                    animal.smoothedSpeed = speedLimit;
                }
            }
        }
        catch (Exception exc)
        {
            Debug.Log(exc);
        }
    }
}
