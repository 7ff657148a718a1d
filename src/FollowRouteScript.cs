using UnityEngine;

// Follows the given config route
public class FollowRouteScript : MonoBehaviour
{
    public Transform routeTransform;
    public int startWaypointNumber = 1; // Starting waypoint number
    public float waypointReachedDistance = 0.25f; // Distance to a waypoint in to visit it
    public bool loop = true; // Whether to loop
    private Route route;
    protected int currentWaypointNumber = 1;
    private bool initialized;

    // Getters

    public int CurrentWaypointNumber {
        get {
            return currentWaypointNumber;
        }
    }

    public WaypointScript CurrentWaypoint {
        get {
            if (route == null) {
                return null;
            }
            // Waypoint numbers start at 1, so index 0 is waypoint 1.
            return route.Waypoints[currentWaypointNumber - 1];
        }
    }

    // Load the route and start at the configured waypoint
    void Start()
    {
        route = routeTransform.GetComponent<Route>();
        currentWaypointNumber = startWaypointNumber;
    }

    // Move along the route from waypoint to waypoint
    void Update()
    {
        if (route.NumWaypoints == 0)
        {
            return;
        }

        if (!initialized)
        {
            // On the first frame with waypoints, the object snaps to the start waypoint's position
            // and rotation.
            transform.position = CurrentWaypoint.Position; 
            transform.rotation = CurrentWaypoint.transform.rotation;
            initialized = true;
        }

        Vector3 direction = CurrentWaypoint.Position - transform.position;
        float distance = Vector3.Distance(transform.position, CurrentWaypoint.Position);

        // Close to current waypoint
        if (distance <= waypointReachedDistance)
        {
            // Move to the beginning if looping and is at the end
            if (currentWaypointNumber == route.NumWaypoints)
            {
                // Without looping, the target stays on the last waypoint.
                if (loop)
                {
                    currentWaypointNumber = 1;
                }
            }

            // Move to the next
            else
            {
                currentWaypointNumber++;
            }
        }

        // Rotate toward current waypoint
        else
        {
            Quaternion targetRotation = Quaternion.LookRotation(direction);
            // Using deltaTime as the slerp factor turns the object gradually rather than snapping
            // it.
            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime);
        }

        // Move toward the waypoint at the specified speed converted from km to m
        transform.position += direction.normalized * CurrentWaypoint.Speed / 3.6f * Time.deltaTime;
    }
}
