/*
 * Moves an animal away from the nearest of a RunAwayGoal's threat objects by starting go-to-point
 * actions toward a point past the animal, opposite the threat. The run speed comes from the threat
 * animal's velocity and is raised to gallop or maximum speed depending on how close the threat is.
 */
using UnityEngine;


public class RunAwayGoalProcessor : GoalProcessor
{

    public RunAwayGoalProcessor(Animal animal)
        : base(animal)
    {
    }

	public override GoalStatus PerformGoalActions (Goal currentGoal)
    {
        RunAwayGoal goal = currentGoal as RunAwayGoal;
        if (goal != null) {
            
			
		    if (animal.currentAction != null)
			{
		        // An action owned by another goal is cancelled when allowed, and the goal waits
		        // either way. Once this goal's own action completes, the animal is left at gallop
		        // speed and the goal succeeds.
		        if (animal.currentAction.goal != goal) {
					//Cancel action if possible 
					if (animal.currentAction.IsCancellable)
						animal.currentAction = null;
		            return GoalStatus.InProgress;
		        } else if((animal.currentAction.goal == currentGoal) && animal.currentAction.IsCompleted) {
		            //Completed current run away action
		            animal.currentAction = null;
					animal.currentSpeed = animal.MAX_GALLOP_SPEED;
		            return GoalStatus.Success;
		        }
			}


            //Find nearest threat

            GameObject nearestThreat = FindNearestThreat(goal);

            // An empty threat list gives no nearest threat, so the goal fails.
            if (nearestThreat == null) {
				Debug.Log("Nothing to run away from");
                return GoalStatus.Failed;
            }
			
            // A new run is planned only when this goal has no go-to-point action running, so the
            // target stays fixed during each run.
            if ( IsRunningGoalActionOfType(currentGoal, typeof(GoToPointAnimalAction)) == false) {
                //Run away to target point

                Vector3 sideVector = Quaternion.AngleAxis(-90, Vector3.up) * animal.Forward;
                Vector3 randomNoise = new Vector3(3 - 6 * Random.value, 0, 3 - 6 * Random.value);

                Vector3 run = (animal.gameObject.transform.position - nearestThreat.transform.position).normalized;
                run.y = 0;
				
				//maintain distance from followed animal

				if (animal.followGoal != null) {
					var follow = (animal.followGoal.gameObject.transform.position - animal.GetPosition()).normalized;
					// The blend is not renormalized, so the run leg gets shorter when the followed
					// object lies behind; minDistance then scales it.
					run = 0.7f*run + 0.3f*follow;
				}


                run *= goal.minDistance;
                
                Vector3 targetPoint = animal.gameObject.transform.position + run + sideVector * animal.runAwayGoal.sideOffset + randomNoise;
                
                GameObject threatRootObject = GameObjectUtils.gameObjectFromChild(nearestThreat.transform);
                // Each threat's root object is expected to carry AnimalBehavior, since that
                // animal's velocity sets the run speed.
                Animal threatAnimal = threatRootObject.GetComponent<AnimalBehavior>().animal;

                
                // Threat speed times 3.6 times a random 0.9 to 1.4; e.g. velocity 5 gives 16.2 to
                // 25.2. This is then raised to at least walk speed and, depending on distance, to
                // maximum or gallop speed.
                float runSpeed = threatAnimal.velocity.magnitude * 3.6f * (0.9f + 0.5f * Random.value);
                if (runSpeed < animal.MAX_WALK_SPEED) 
                    runSpeed = animal.MAX_WALK_SPEED;


                
                //Update current speed according to distance to threat
                //If threat is far move with high speed, for close threats  with maximum speed

                double distanceTothreat = Vector3.Distance(animal.gameObject.transform.position, nearestThreat.transform.position);
                if (distanceTothreat < goal.minDistance) {
					if(runSpeed < animal.MAX_SPEED)
	                    runSpeed = animal.MAX_SPEED;
                } else {
					if (runSpeed < animal.MAX_GALLOP_SPEED) {
	                    runSpeed = animal.MAX_GALLOP_SPEED;
					}
                }
                
                
                GoToPointAnimalAction action = new GoToPointAnimalAction(animal, targetPoint, runSpeed, false);
                StartAction(action, goal);
                goal.NumberOfActionsRun++;
            }
            return GoalStatus.InProgress;
        }
        
        return GoalStatus.Skipped;
    }

    GameObject FindNearestThreat(RunAwayGoal goal)
    {

        GameObject nearestObject = null;
        float distanceToNearest = float.MaxValue;

        // Linear scan; on ties the earlier object is kept because the comparison is strict.
        foreach(GameObject go in goal.gameObjects) {
            float distance = Vector3.Distance(go.transform.position, animal.gameObject.transform.position);
            if (distance < distanceToNearest) {
                distanceToNearest = distance;
                nearestObject = go;
            }
        }
        return nearestObject;
    }

}
