/*
 * Draws debug markers for an animal's current goal under one root object named after the animal.
 * Update destroys and recreates the root whenever the goal changes, then redraws. Only obstacle
 * goals are drawn, and only while no jump is in progress. Markers are looked up by name under the
 * root, so each one is created once and then moved on later frames.
 */
using UnityEngine;

public class GoalVisualizer
{
    protected Animal animal;
    protected Goal lastGoal;

    protected GameObject rootGameObject;

    public GoalVisualizer(Animal animal)
    {
        this.animal = animal;
        CreateRootGameObject();
    }

    public Goal CurrentGoal
    {
        get
        {
            return animal.currentGoal;
        }
    }

    public void Update()
    {
        
        // On the first call lastGoal is null, so the root built in the constructor is kept; after
        // that any change of goal object, including to null, discards all old markers.
        if (lastGoal != CurrentGoal && lastGoal != null)
        {
            // Reset
            Cleanup();
            CreateRootGameObject();
        }

        VisualizeCurrentGoal();

        lastGoal = CurrentGoal;
    }

    public void VisualizeCurrentGoal()
    {
        if (CurrentGoal is ObstacleGoal && animal.IsJumpInProgress == false)
        {
            VisualizeObstacleGoal(CurrentGoal as ObstacleGoal);   
        }

    }

    public void VisualizeObstacleGoal(ObstacleGoal obstacleGoal)
    {

        string obstacleCenterName = "ObstacleCenter";
        // Lookup by name lets the marker survive between frames; after a goal change the new root
        // is empty, so the marker is built again.
        Transform centerSphere = rootGameObject.transform.Find(obstacleCenterName);

        if (centerSphere == null)
        {
            GameObject sphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            sphere.name = obstacleCenterName;
            sphere.transform.parent = rootGameObject.transform;
            sphere.transform.localScale *= 0.5f; 
            sphere.GetComponent<Renderer>().material.color = Color.red;

            // Primitives come with a collider; removing it keeps the marker out of physics.
            GameObject.DestroyImmediate(sphere.GetComponent<Collider>());
            centerSphere = sphere.transform;
        }
        centerSphere.position = new Vector3(obstacleGoal.obstacleAhead.transform.position.x
                                                , TerrainSensoryData.SampleHeight(centerSphere.position) + 1
                                                , obstacleGoal.obstacleAhead.transform.position.z);

        // Unit vector from the animal toward the obstacle; the jump marker and step markers are
        // laid out along it.
        Vector3 obstacleToAnimalDir = (obstacleGoal.obstacleAhead.transform.position - animal.GetPosition()).normalized;


        string jumpPositionName = "JumpPosition";
        Transform jumpPosition = rootGameObject.transform.Find(jumpPositionName);
        if (jumpPosition == null)
        {
            GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);
            go.name = jumpPositionName;
            go.transform.parent = rootGameObject.transform;
            go.transform.localScale = new Vector3(2f, 0.075f, 0.075f);
            go.GetComponent<Renderer>().material.color = Color.red;

            GameObject.DestroyImmediate(go.GetComponent<Collider>());
            jumpPosition = go.transform;
        }
        // The jump marker sits currentDistanceToJumpPosition along that line from the animal,
        // dropped to terrain height and turned to face the obstacle.
        Vector3 jumpPos = animal.GetPosition() + obstacleToAnimalDir * obstacleGoal.currentDistanceToJumpPosition;
        jumpPos.y = TerrainSensoryData.SampleHeight(jumpPos);
        jumpPosition.position = jumpPos;
        jumpPosition.LookAt(obstacleGoal.obstacleAhead.transform.position);
        
       

        //Steps
        for (int i=1; i<obstacleGoal.numApproachStepsLeft + 2 ; i++)
        {
            // The loop runs numApproachStepsLeft + 1 times; e.g. 2 steps left draws steps 1, 2 and
            // 3, each i approach-step lengths back from the jump marker toward the animal.
            Transform step = AddApproachStepLine(i);
            Vector3 stepPos = jumpPosition.position - i*obstacleGoal.approachStepLength*obstacleToAnimalDir;
            stepPos.y = TerrainSensoryData.SampleHeight(stepPos);
            step.transform.position = stepPos;
            step.transform.LookAt(obstacleGoal.obstacleAhead.transform.position);
        }

    }

    Transform AddApproachStepLine(int stepIndex)
    {
        string name = "ApproachStepPosition " + stepIndex;
        // Step markers are keyed by index, so the same object is reused for that index each frame.
        Transform step = rootGameObject.transform.Find(name);

        if (step == null)
        {
            GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);
            go.name = name;
            go.transform.parent = rootGameObject.transform;
            go.transform.localScale = new Vector3(2f, 0.05f, 0.05f);
            go.GetComponent<Renderer>().material.color = Color.blue;
            GameObject.DestroyImmediate(go.GetComponent<Collider>());
            step = go.transform;
        }
        return step;
    }

    protected void CreateRootGameObject()
    {
        rootGameObject = new GameObject(animal.Name + " Goal Visualizer");
    }

    protected void Cleanup()
    {
        if (rootGameObject != null) GameObject.DestroyImmediate(rootGameObject);
    }
}
