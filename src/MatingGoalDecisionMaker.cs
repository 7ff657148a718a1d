/*
 * Builds the next short-term goal for an animal pursuing a mating goal. It returns null unless the
 * animal is breeding mature and within 100 units of its partner with a direct path, or when a
 * sex-specific check rejects mating. Males and females follow separate scripts driven by counters
 * on animal.matingGoal: turn toward the partner, display or approach from afar, follow a named
 * breeding route in step with the partner, groom, and finally MakePregnant. Each returned goal
 * gets the mating goal as its parent.
 */
using UnityEngine;
using System;

public class MatingGoalDecisionMaker : DecisionMaker
{
    public MatingGoalDecisionMaker(Animal animal) : base(animal)
    {
    }

    public override Goal CreateGoal()
    {
        Goal goal = null;
        
        if (animal.IsBreedingMature)
        {
            Animal matingPartner = animal.matingGoal.matingPartner;
            float distanceToPartner = Vector3.Distance(animal.GetPosition(), matingPartner.GetPosition());
            // Both conditions must hold; otherwise no sub-goal is made and null is returned.
            if (distanceToPartner < 100 && animal.sensoryInput.CanGoDirectlyToPoint(matingPartner.GetPosition()))
            {
                if (animal.GetPedigree().gender == Gender.Male)
                {
                    goal = createStallionGoal();
                }
                else
                {
                    goal = createMareGoal();
                }
            }
        }
		if (goal != null) {
			// After MakePregnant has run, animal.matingGoal is already null, so the idle goal
			// returned in that case gets a null parent.
			goal.parentGoal = animal.matingGoal;
		}
        return goal;
    }

    #region Stallion

    private Goal createStallionGoal()
    {
		// With speedUp set, the whole courtship is skipped: it mates at once and then returns an
		// idle goal.
		if (animal.matingGoal.speedUp) {
			MakePregnant ();
		} else {
			UnityEngine.Debug.Log("createStallionGoal");

			Animal stallion = animal.matingGoal.matingPartner;
			// Here stallion holds the partner; mating stops with null if the partner already has a
			// pregnancy.
			if (stallion.GetPedigree().pregnancy != null) {
				UnityEngine.Debug.Log("Mare is pregnant");
				return null;
			}

			// Mating is refused when this animal's mother has the partner's guid.
			if (animal.GetPedigree().motherPedigree != null &&  Equals(animal.GetPedigree().motherPedigree.guid, stallion.GetPedigree().guid)) {
				UnityEngine.Debug.Log("Cannot mate parent/child");
				return null;
			}


			// Facing the partner takes priority over every later step.
			if (!IsTurnedTowardsMatingPartner()) {

				return createTurnTowardsMatingPartnerGoal();
			}

			// When the partner is on the mare breeding route and this animal is not on a route, it
			// joins the stallion route in step. This counts as one of the first two near actions.
			if (!(animal.currentGoal is RouteGoal)) {
				RouteGoal rg = animal.matingGoal.matingPartner.currentGoal as RouteGoal;
				if (rg != null && rg.routeToFollow.Name.Contains("BreedingRouteInBreedingPaddockMare") && animal.matingGoal.numberOfNearActionsDone < 2) {
					animal.matingGoal.numberOfNearActionsDone++;

					UnityEngine.Debug.Log("Create stallion route goal");
					Route route = GetRoute ("Routes/BreedingRouteInBreedingPaddockStallion");
					if (route != null) {

						return new RouteGoal (route);
					} else {
						UnityEngine.Debug.Log("Stallion mating route does not exits");
					}
				}
			}
				

			float distance = Vector3.Distance(animal.GetPosition(), stallion.GetPosition());
			UnityEngine.Debug.Log ("MatingGoalDecisionMaker createStallionGoal distance = " + distance + ", animal.matingGoal.numberOfFarActionsDone = " + animal.matingGoal.numberOfFarActionsDone);
			if (distance > 10) {
				
				// For far-action counts 0–2 the roll picks neigh, rear or show teeth (0–2); from
				// count 3 on, walk (3) is added. After more than five far actions it always walks;
				// e.g. at count 6 the roll is forced to 3.
				int randomValue = UnityEngine.Mathf.FloorToInt (UnityEngine.Random.value * (animal.matingGoal.numberOfFarActionsDone <= 2 ? 3 : 4));
				if (animal.matingGoal.numberOfFarActionsDone > 5 || randomValue > 3) {
					randomValue = 3;
				}
				animal.matingGoal.numberOfFarActionsDone++;
				switch (randomValue) {
				case 0:
					return createNeighAtMatingPartnerGoal();
				case 1:
					return createRearGoal();
				case 2:
					return createShowsTeethGoal();
				case 3:
					return createWalkTowardsPartnerGoal();
				}
			} else {
				
				// The first two near actions follow the route; if the route is missing, the count
				// is still spent and the animal idles. Actions 2–5 groom half the time (counted),
				// walk closer a quarter of the time, or idle. After six, it mates.
				if (animal.matingGoal.numberOfNearActionsDone < 2) {
					animal.matingGoal.numberOfNearActionsDone++;
					Route route = GetRoute ("Routes/BreedingRouteInBreedingPaddockStallion");
					if (route != null) {
						return new RouteGoal (route);
					} else {
						UnityEngine.Debug.Log("Stallion mating route does not exits");
					}
				} else if (animal.matingGoal.numberOfNearActionsDone < 6) {
					float randomValue = UnityEngine.Random.value;
					if (randomValue > 0.5) {
						animal.matingGoal.numberOfNearActionsDone++;
						int groomingBodyPartIndex = UnityEngine.Mathf.FloorToInt (UnityEngine.Random.value * animal.GroomingBodyPartNames.Count);
						return createTouchBodyPartGoal (groomingBodyPartIndex);
					} else if (randomValue > 0.25) {
						return createWalkTowardsPartnerGoal ();
					}
				} else  {
					MakePregnant ();
				}
			}
		}

		return createIdleGoal ();
    }

	private void MakePregnant() {

			UnityEngine.Debug.Log("MakePregnant");
			// This animal goes first in the call and the partner second.
			AnimalFactory.MakeMarePregnant(animal, animal.matingGoal.matingPartner);
		// The goal is captured first because animal.matingGoal is nulled below, while the finished
		// event still needs it. The partner's fields are cleared first, since they are reached
		// through animal.matingGoal.
		MatingGoal matingGoal = animal.matingGoal;
		animal.matingGoal.matingPartner.matingGoal = null;
		animal.matingGoal.matingPartner.previousGoal = null;
		animal.matingGoal.matingPartner.longTermGoal = null;
		animal.matingGoal.matingPartner.currentGoal = null;
			animal.matingGoal = null;
			animal.previousGoal = null;
			animal.longTermGoal = null;
			animal.currentGoal = null;
		
		animal.gameObject.GetComponent<AnimalBrain>().SendGoalFinishedEvent(matingGoal);
			UnityEngine.Debug.Log ("Mating finished");
	}

    #endregion


    #region Mare

    private Goal createMareGoal()
    {
		// A pregnant mare returns null, ending the sub-goal chain.
		if (animal.IsPregnant) {
			UnityEngine.Debug.Log("Mare is already pregnant");
			return null;
		}

		// Idles for the first 4 seconds of the mating goal. After that it turns toward the partner
		// when off by 60 degrees or more, at most once per 5 seconds.
		if (animal.matingGoal.SecondsElapsed < 4) {
			return createIdleGoal();
		} else if ((System.DateTime.Now - animal.matingGoal.lastTurnDateTime).TotalSeconds > 5  && !IsTurnedTowardsMatingPartner()) {
			animal.matingGoal.lastTurnDateTime = System.DateTime.Now;
			return createTurnTowardsMatingPartnerGoal ();
		}


		// Mirrors the stallion: it joins the mare route while the partner follows the stallion
		// route, within the first two near actions.
		if (!(animal.currentGoal is RouteGoal)) {
			RouteGoal rg = animal.matingGoal.matingPartner.currentGoal as RouteGoal;
			if (rg != null && rg.routeToFollow.Name.Contains("BreedingRouteInBreedingPaddockStallion") && animal.matingGoal.numberOfNearActionsDone < 2) {
				
				animal.matingGoal.numberOfNearActionsDone++;
				Route route = GetRoute ("Routes/BreedingRouteInBreedingPaddockMare");
				if (route != null) {
					return new RouteGoal (route);
				} else {
					UnityEngine.Debug.Log("Mare mating route does not exits");
				}
			}
		}

		float distance = Vector3.Distance(animal.GetPosition(), animal.matingGoal.matingPartner.GetPosition());
		if (distance > 10) {
			// The roll spans 0–3, with 3 capping a possible 4: a quarter neigh, half look and a
			// quarter idle.
			int randomValue = UnityEngine.Mathf.FloorToInt (UnityEngine.Random.value * 4);
			if (randomValue > 3) {
				randomValue = 3;
			}
			switch (randomValue) {
				case 0:
					return createNeighAtMatingPartnerGoal();
				case 1:
				case 2:
					return createLookAtMatingPartnerGoal();
				case 3:
					return createIdleGoal ();
			}
		} else {
			
			// The first two near actions follow the route. After that it looks at the partner half
			// the time and otherwise idles.
			if (animal.matingGoal.numberOfNearActionsDone < 2) {
				animal.matingGoal.numberOfNearActionsDone++;
				UnityEngine.Debug.Log("Create mare route goal");
				Route route = GetRoute ("Routes/BreedingRouteInBreedingPaddockMare");
				if (route != null) {
					return new RouteGoal (route);
				} else {
					UnityEngine.Debug.Log("Mare mating route does not exits");
				}
			}

			if (UnityEngine.Random.value > 0.5) {
				return createLookAtMatingPartnerGoal();
			}

		}

		return createIdleGoal ();
    }



    #endregion

    private Goal createNeighAtMatingPartnerGoal() {
        
        // The head tracks the partner from any distance without moving. The neigh starts 4–6 s
        // after the goal starts and lasts at most 10 s.
        HeadTargetActionGoal neigh = new HeadTargetActionGoal();
        neigh.headTarget = animal.matingGoal.matingPartner.gameObject.transform;
        neigh.actionType = ActionTypes.Neigh;
        neigh.startLookAtTargetDistance = float.MaxValue;
        neigh.goToTarget = false;
        neigh.startActionSecondsAfterGoalStart = 2 * UnityEngine.Random.value + 4;
        neigh.maximumDurationSeconds = 10;

        return neigh;

    }

    private Goal createRearGoal() {
        return new SimpleActionGoal(ActionTypes.Rear, ActionParams.RandomActionParams);
    }

    private Goal createShowsTeethGoal() {

        HeadTargetActionGoal showsTeeth = new HeadTargetActionGoal();
        // Aims at the partner's Uho_L part. The head stays at least at 1.15, turns at most 30
        // degrees, starts after 1–2 s and lasts at most 8 s.
        showsTeeth.headTarget = animal.matingGoal.matingPartner.GetGroomingBodyPart("Uho_L");
        showsTeeth.actionType = ActionTypes.ShowsTeeth;
        showsTeeth.actionParams = new ActionParams(0.25f, 1);
        showsTeeth.startLookAtTargetDistance = float.MaxValue;
        showsTeeth.minimumHeadPosition = 1.15f;
        showsTeeth.maximumHeadTurnAngle = 30f;
        showsTeeth.startAdjustHeadVerticalPositionToTargetDistance = float.MaxValue;
        showsTeeth.goToTarget = false;
        showsTeeth.startActionSecondsAfterGoalStart = 1 * UnityEngine.Random.value + 1;
        showsTeeth.maximumDurationSeconds = 8;
        return showsTeeth;
    }

    private Goal createWalkTowardsPartnerGoal() {
        
        Vector3 v = animal.matingGoal.matingPartner.GetGroomingBodyPart("G_Chelust").transform.position - animal.GetPosition();
        v.y = 0;
        Vector3 nv = v.normalized;
        float d = v.magnitude;
        // The distance is a random share of up to half the horizontal gap d, clamped to [4, d−2].
        // E.g. d=20 with random 0.3 gives 3, which is raised to 4. The speed is 7–9.
        float distanceToMove = UnityEngine.Mathf.Clamp(d * UnityEngine.Random.value * 0.5f, 4.0f, d - 2);
        GoToPointGoal walk = new GoToPointGoal(animal.GetPosition() + distanceToMove * nv, 7 + 2 * UnityEngine.Random.value, true);
        return walk;
    }

    private Goal createTurnTowardsMatingPartnerGoal() {
		// The turn speed is IDLE_SPEED_THRESHOLD plus up to 4, aimed at the partner's G_Chelust
		// part and capped at 2 s.
		TurnAnimalActionParams p = new TurnAnimalActionParams (animal.IDLE_SPEED_THRESHOLD + UnityEngine.Random.value * 4, new DirectionChange (animal.Forward, animal.matingGoal.matingPartner.GetGroomingBodyPart ("G_Chelust").transform.position - animal.GetPosition ()));
		p.maxDurationSeconds = 2.0f;
        SimpleActionGoal goal = new SimpleActionGoal(ActionTypes.Turn, p);
        return goal;
    }

    private bool IsTurnedTowardsMatingPartner() {
        DirectionChange dirChange = new DirectionChange(animal.Forward, animal.matingGoal.matingPartner.GetGroomingBodyPart("G_Chelust").transform.position - animal.GetPosition());
        if (dirChange == null) {
            return false;
        }
		// A heading within 60 degrees of the partner's G_Chelust counts as facing.
		return UnityEngine.Mathf.Abs(dirChange.AngleDegrees) < 60;
    }

    private Goal createLookAtMatingPartnerGoal() {
        // Looks at the partner for 5–10 seconds.
        LookAtTargetGoal lookAtTarget = new LookAtTargetGoal(animal.matingGoal.matingPartner.gameObject.transform, 5 + UnityEngine.Random.value * 5);
        return lookAtTarget;

    }

    private Goal createIdleGoal() {
        return new SimpleActionGoal(ActionTypes.Idle, ActionParams.RandomActionParams);
    }

    private Goal createTouchBodyPartGoal(int groomingBodyPartIndex) {

        // Moves the head to within 1.5 units of the partner part for 6–14 s, with no action
        // attached.
        HeadTargetActionGoal gotoBodyPart = new HeadTargetActionGoal();
		gotoBodyPart.maximumDurationSeconds = UnityEngine.Random.value * 8 + 6;
        Animal matingPartner = animal.matingGoal.matingPartner;
        gotoBodyPart.headTarget = matingPartner.GetGroomingBodyPart(matingPartner.GroomingBodyPartNames[groomingBodyPartIndex]);
        gotoBodyPart.targetReachedDistance = 1.5f;
        gotoBodyPart.actionType = ActionTypes.None;
        return gotoBodyPart;
    }

    /// <summary>
    /// Finds the route object by name through GameObject.Find. It logs and returns null if the
    /// object or its Route component is missing, so callers fall through to their later steps.
    /// </summary>
    protected Route GetRoute(string routeName)
    {

        GameObject routeObject = UnityEngine.GameObject.Find(routeName);
        if (routeObject == null)
        {
            UnityEngine.Debug.Log("AssignRoute: No such route " + routeName);
            return null;
        }

        Route route = routeObject.GetComponent<Route>();
        if (route == null)
        {
            UnityEngine.Debug.Log("AssignRoute: No route component for route named " + routeName);
            return null;
        }

        return route;
    }
}
