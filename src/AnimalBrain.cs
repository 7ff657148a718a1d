/*
 * Chooses which goal an animal pursues and drives that goal's processor, on a throttled schedule
 * inside FixedUpdate, while tracking the animal's current action. Start builds the decision makers
 * and goal processors, each constructed with ab.animal. Each decision tick, FixedUpdate does the
 * following: it detects stuck motion, manages head pose, advances any route goal, and asks
 * UpdateCurrentGoal for a goal by fixed priority. That priority runs from stuck recovery and
 * obstacles, through correction, player, response, mating and wildlife goals, down to graze, drink
 * and idle. It then reconciles the running action with that goal and dispatches the goal through
 * ProcessCurrentGoal. SaveCurrentGoal and RestorePreviousGoal park an interrupted goal in
 * longTermGoal while stuck-recovery or obstacle goals run.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

//存栏动物行为
[RequireComponent(typeof(AnimalBehavior))]
public class AnimalBrain : MonoBehaviour
{
    /// <summary>
    /// The AnimalBehavior required by the attribute above; all goal, action and timing state is
    /// read and written through ab and ab.animal.
    /// </summary>
    private AnimalBehavior ab;

    StuckConditionsDecisionMaker stuckConditionsDecisionMaker;
    StuckConditionsRecoveryGoalProcessor stuckConditionsRecoveryGoalProcessor;

    ObstacleAheadDecisionMaker obstacleAheadDecisionMaker;
    ObstacleAheadGoalProcessor obstacleAheadGoalProcessor;

    RunAwayDecisionMaker runAwayDecisionMaker;
    RunAwayGoalProcessor runAwayGoalProcessor;

    FollowDecisionMaker followDecisionMaker;
    FollowGoalProcessor followGoalProcessor;

    RouteDecisionMaker routeDecisionMaker;
    RouteGoalProcessor routeGoalProcessor;

    GrazeDecisionMaker grazeDecisionMaker;
    GrazeGoalProcessor grazeGoalProcessor;

    DrinkDecisionMaker drinkDecisionMaker;
    DrinkGoalProcessor drinkGoalProcessor;

    GoToPointGoalProcessor goToPointGoalProcessor;

    HeadTargetActionGoalProcessor headTargetActionGoalProcessor;
    MatingGoalDecisionMaker matingGoalDecisionMaker;

    IdleDecisionMaker idleConditionsDecisionMaker;

    SimpleActionGoalProcessor simpleActionGoalProcessor;

    OtherAnimalActionsResponseDecisionMaker otherAnimalActionsResponceDecisionMaker;
    BehaviorCorrectionDecisionMaker behaviorCorrectionDecisionMaker;
    GoalVisualizer goalVisualizer;

    /// <summary>
    /// Set only on processor ticks in FixedUpdate and kept true across consecutive stuck ticks, so
    /// lastStuckConditionDateTime is stamped only on the first tick of a stuck episode.
    /// </summary>
    bool _stuckConditionDetected;

    /// <summary>
    /// The action seen on the previous call to AddCurrentActionInProgressToHistory, compared by
    /// reference to detect when currentAction changes.
    /// </summary>
    AnimalAction lastAnimalAction;

    /// <summary>
    /// Lets FixedUpdate stamp lastGoalFinishedDateTime on the tick where the animal goes from
    /// having a goal to having none.
    /// </summary>
    bool goalExistedInLastFrame;

    //为了发送事件
    public event RouteEventHandler RouteEventDelegate;
    /// <summary>
    /// Raised with the goal when ProcessCurrentGoal reports Success or Failed, and by
    /// SendGoalFinishedEvent.
    /// </summary>
    public event GoalFinishedEventHandler GoalFinished;

    Texture2D gizmoTexture;

	/// <summary>
	/// Seconds the animal must have been still before an idle goal is tried; UpdateCurrentGoal
	/// re-rolls it each time the idle check passes, and random head moves wait this plus 5 seconds.
	/// </summary>
	public float randomSecondsIdle = 6;
    /// <summary>
    /// When false, UpdateCurrentGoal keeps the current goal unchanged, but FixedUpdate still
    /// processes that goal and its actions.
    /// </summary>
    public bool brainEnabled = true;
    public bool stuckConditionsDecisionMakerEnabled = true;
    public bool obstacleAheadDecisionMakerEnabled = true;

	/// <summary>
	/// Incremented every FixedUpdate; modulo tests on it derive the decision ticks, the processor
	/// ticks and the 1-in-64 graze/drink and idle checks.
	/// </summary>
	long counter = 1;

    // Use this for initialization
	void Start ()
	{
        ab = gameObject.GetComponent<AnimalBehavior>();
        if (ab == null)
        {
            Debug.LogWarning(gameObject.name + " warning: AnimalBehavior is null");
        }

        // Every maker and processor below receives ab.animal, so they all act on the same animal
        // that FixedUpdate reads and changes.
        stuckConditionsDecisionMaker = new StuckConditionsDecisionMaker(ab.animal);
        stuckConditionsRecoveryGoalProcessor = new StuckConditionsRecoveryGoalProcessor(ab.animal);

        obstacleAheadDecisionMaker = new ObstacleAheadDecisionMaker(ab.animal);
        obstacleAheadGoalProcessor = new ObstacleAheadGoalProcessor(ab.animal);

        runAwayDecisionMaker = new RunAwayDecisionMaker(ab.animal);
        runAwayGoalProcessor = new RunAwayGoalProcessor(ab.animal);

        followDecisionMaker = new FollowDecisionMaker(ab.animal);
        followGoalProcessor = new FollowGoalProcessor(ab.animal);

        routeDecisionMaker = new RouteDecisionMaker(ab.animal);
        routeGoalProcessor = new RouteGoalProcessor(ab.animal);
        // Route events from the processor are forwarded through
        // HandleRouteGoalProcessorRouteEventDelegate to the game controller and this component's
        // own subscribers.
        routeGoalProcessor.RouteEventDelegate += HandleRouteGoalProcessorRouteEventDelegate;

        grazeDecisionMaker = new GrazeDecisionMaker(ab.animal);
        grazeGoalProcessor = new GrazeGoalProcessor(ab.animal);

        drinkDecisionMaker = new DrinkDecisionMaker(ab.animal);
        drinkGoalProcessor = new DrinkGoalProcessor(ab.animal);

        goToPointGoalProcessor = new GoToPointGoalProcessor(ab.animal);

        headTargetActionGoalProcessor = new HeadTargetActionGoalProcessor(ab.animal);
        matingGoalDecisionMaker = new MatingGoalDecisionMaker(ab.animal);

        idleConditionsDecisionMaker = IdleDecisionMaker.CreateDecisionMaker(ab.animal);

        simpleActionGoalProcessor = new SimpleActionGoalProcessor(ab.animal);

        otherAnimalActionsResponceDecisionMaker = OtherAnimalActionsResponseDecisionMaker.CreateDecisionMaker(ab.animal);

        behaviorCorrectionDecisionMaker = new BehaviorCorrectionDecisionMaker(ab.animal);

        // goalVisualizer exists only when this setting is on; FixedUpdate checks the same setting
        // before calling its Update.
        if (Settings.AppSettings.ShowObstacleApproachInformation)
        {
            goalVisualizer = new GoalVisualizer(ab.animal);
        }
	}

	void FixedUpdate ()
	{
		// Any exception during a tick is logged and the rest of that tick is skipped; the next
		// FixedUpdate runs normally.
		try
		{
			counter++;

			// An animal held in place while barn or wildlife behaviour is on is serviced less
			// often.
			bool animalStoppedByUser = (ab.animal.barnBehaviourEnabled || ab.animal.wildlifeBehaviorEnabled) && ab.IsStandingInOnePlace;

            //there are more than 60 FixedUpdate() calls per second
            int decisionMakerUpdatePeriod = (animalStoppedByUser ? 8 : 2);
			// Example: a moving animal decides every 2nd tick and runs processor work every 4th; a
			// held animal uses every 8th and 24th. Each processor period is a multiple of its
			// decision period, so processor work always lands on a decision tick, which the nested
			// ifs below rely on.
			int processorUpdatePeriod = (animalStoppedByUser ? 24 : 4);

			bool decisionMakerUpdateTime = counter % decisionMakerUpdatePeriod == 0;
			bool processorUpdateTime = counter % processorUpdatePeriod == 0;

			if (decisionMakerUpdateTime)
			{
				if (processorUpdateTime)
				{
					// True when a canter, gallop or trot state is playing but one animation cycle
					// covers under 0.5 units, so the legs move while the body barely advances.
					bool movingBySlowTrot = Mathf.Abs(ab.animal.timing.OneAnimationCycleDistance) < .5f && (ab.animatorStatus.currentBodyAndFeetLayerState.fullPathHash == AnimatorStates.CanterState
						|| ab.animatorStatus.currentBodyAndFeetLayerState.fullPathHash == AnimatorStates.GallopLeftState
						|| ab.animatorStatus.currentBodyAndFeetLayerState.fullPathHash == AnimatorStates.GallopRightState
						|| ab.animatorStatus.currentBodyAndFeetLayerState.fullPathHash == AnimatorStates.TrotState);

					// The same test for walk and walk-backwards states, with a tighter 0.2 unit
					// limit.
					bool movingBySlowRunningBackwards = Mathf.Abs(ab.animal.timing.OneAnimationCycleDistance) < .2f && (ab.animatorStatus.currentBodyAndFeetLayerState.fullPathHash == AnimatorStates.WalkBackwardsLeftState
						|| ab.animatorStatus.currentBodyAndFeetLayerState.fullPathHash == AnimatorStates.WalkBackwardsRightState
						|| ab.animatorStatus.currentBodyAndFeetLayerState.fullPathHash == AnimatorStates.WalkStateLeft
						|| ab.animatorStatus.currentBodyAndFeetLayerState.fullPathHash == AnimatorStates.WalkStateRight);


					//detect stuck condition
					if (ab.animal.acceleration < 1				
						&& ab.animatorStatus.currentBodyAndFeetLayerState.fullPathHash != AnimatorStates.IdleState
						&& (Mathf.Abs(ab.animal.smoothedSpeed) > ab.animal.IDLE_SPEED_THRESHOLD * 1.2f && ab.animal.velocity.magnitude < 0.05f * Mathf.Abs(ab.animal.smoothedSpeed))
						|| movingBySlowTrot || movingBySlowRunningBackwards)
					{
						// Reached when acceleration is under 1, the state is not idle, and
						// smoothed speed exceeds 1.2 times the idle threshold while real velocity
						// is under 5 percent of it. Either slow-motion flag alone also reaches
						// here, since && binds before ||. Example: smoothedSpeed 2 counts as stuck
						// once velocity falls below 0.1.
						if (_stuckConditionDetected == false)
						{
							ab.animal.timing.lastStuckConditionDateTime = DateTime.Now;
						}
						_stuckConditionDetected = true;
					}
					else
					{
						// Cleared on the first processor tick that no longer matches, so the stuck
						// goal is requested only while the pattern persists.
						_stuckConditionDetected = false;
					}

					//Random look down during idle goal.
					if (ab.animal.wildlifeBehaviorEnabled || ab.animal.currentGoal is HeadTargetActionGoal)
					{
						// With a HeadTargetActionGoal active, currentGoal is not null and the else
						// branch skips it, so the head is left to that goal.
						if (ab.animal.currentAction == null
						   && ab.animal.currentGoal == null
						   && ab.animal.smoothedSpeed < ab.animal.MAX_WALK_SPEED * 1.2f)
						{
							//lastHeadUpDownMoveTime
							if (ab.animal.timing.SecondsSinceLastHeadUpDownMove > randomSecondsIdle + 5)
							{
								// Two times in three the head drops to a random height in [0.8,
								// 1); the timestamp resets either way, so with the default 6 the
								// next try waits another 11 seconds.
								if (UnityEngine.Random.value > 0.33f)
								{
									ab.animal.headPosition = 0.8f + UnityEngine.Random.value * (1f - 0.8f);
								}
								ab.animal.timing.lastHeadUpDownMoveTime = DateTime.Now;
							}
						}
						else
						{
							if (!(ab.animal.currentGoal is HeadTargetActionGoal))
							{
								// A busy animal without a head-target goal gets its head level and
								// facing forward.
								ab.animal.headPosition = 1f;
								ab.animal.lookAngleDegrees = 0;

								ab.animal.timing.lastHeadUpDownMoveTime = DateTime.Now;
							}
						}
					}
					else
					{
						// Without wildlife behaviour and without a head-target goal, the head is
						// forced to neutral on every processor tick.
						ab.animal.headPosition = 1f;
						ab.animal.lookAngleDegrees = 0;
					}
				}

				//разбираемся с маршрутами
				if (ab.animal.routeGoal != null)
				{
					// A route goal is advanced on every decision tick in follow-only mode even
					// when it is not currentGoal; ProcessCurrentGoal switches this mode off when
					// the route is the current goal.
					routeGoalProcessor.followOnlyMode = true;
					GoalStatus status = routeGoalProcessor.PerformGoalActions(ab.animal.routeGoal);
					if (status == GoalStatus.Success)
					{
						if (ab.animal.routeGoal != null && ab.animal.routeGoal.routeToFollow.temporary)
						{
							// A temporary route object is destroyed 5 seconds after the route
							// succeeds.
							Destroy(ab.animal.routeGoal.routeToFollow.gameObject, 5f);
						}

						ab.animal.routeGoal = null;

						if (ab.animal.currentGoal is RouteGoal)
						{
							// currentGoal is cleared only if it is a route goal, so any other goal
							// survives the route finishing.
							ab.animal.currentGoal = null;
						}
					}
				}

				//разбираемся с текущей целью
				if (ab.animal.currentGoal != null)
				{
					// A timed-out goal is dropped, and then the pending-user check below sees null
					// and does nothing.
					if (ab.animal.currentGoal.Timeout)
					{
						ab.animal.currentGoal = null;
					}
					if (ab.pendingUserGoal != null)
					{
						// Only graze, drink and simple-action goals are cancelled for a waiting
						// player goal; other goals are left for UpdateCurrentGoal to weigh.
						if (ab.animal.currentGoal is GrazeGoal
							|| ab.animal.currentGoal is DrinkGoal
							|| ab.animal.currentGoal is SimpleActionGoal)
						{
							ab.CancelCurrentGoal();
						}
					}
				}

				if (goalExistedInLastFrame && ab.animal.currentGoal == null)
				{
					// Marks the first decision tick with no goal, which the idle check uses to
					// wait at least 1 second after a goal ends.
					ab.animal.timing.lastGoalFinishedDateTime = DateTime.Now;
				}
				goalExistedInLastFrame = ab.animal.currentGoal != null;

				//update goal
				if (processorUpdateTime || ab.pendingUserGoal != null || ab.animal.currentGoal == null || StuckConditionDetected)
				{
					// The goal is re-chosen on processor ticks, or at once when a player goal
					// waits, there is no goal, or the animal is stuck.
					Goal newGoal = UpdateCurrentGoal();

					// When a non-null goal differs from the stored previousGoal, the outgoing
					// currentGoal is recorded as previousGoal before being replaced.
					if (newGoal != null && newGoal != ab.animal.previousGoal)
					{
						ab.animal.previousGoal = ab.animal.currentGoal;
					}

					ab.animal.currentGoal = newGoal;
				}

				//update action
				UpdateCurrentActionInProgress();

				//add action
				AddCurrentActionInProgressToHistory();

				//execute the goal
				if (ab.animal.currentAction != null && ab.animal.currentAction.goal != ab.animal.currentGoal)
				{
					// An action left over from a different goal is cancelled only if cancellable;
					// a non-cancellable one keeps running until it completes.
					if (ab.animal.currentAction.IsCancellable)
					{
						if (ab.animal.currentAction.IsCancelled)
						{
							//if action has not been started yet
							if (ab.animal.currentAction.MaxAnimatonIndex < 0)
							{
								ab.animal.currentAction = null;
							}

							if (ab.animal.timing.SecondsSinceActionCancelled > 3)
							{
								ab.animal.currentAction = null;
							}
						}
						else
						{
							// The first tick only requests cancellation; the action is dropped on
							// later ticks by the branch above.
							ab.CancelCurrentAction();
						}

						if (ab.animal.currentAction != null)
						{
							SimpleActionGoal simpleActionGoal = ab.animal.currentGoal as SimpleActionGoal;
							if (simpleActionGoal != null)
							{
								// If the surviving action is the same type as the current
								// simple-action goal and is in its Ending stage with repeats
								// allowed, it is dropped. The goal then restarts from Running at
								// magnitude 1, so the action loops without replaying its
								// beginning.
								if (ab.animal.currentAction.Type == simpleActionGoal.ActionType)
								{
									if (ab.animal.currentAction.RepeatRunningStageAllowed && ab.animal.currentAction.Stage == ActionStages.Ending)
									{
										ab.animal.currentAction = null;
										simpleActionGoal.ActionStageToStartFrom = ActionStages.Running;
										simpleActionGoal.actionParams.magnitude = 1f;
									}
								}
							}
						}
					}
				}

				if (ab.animal.currentGoal != null)
				{
					// Both Success and Failed end the goal; other statuses keep it for the next
					// tick.
					GoalStatus status = ProcessCurrentGoal();
					if (status == GoalStatus.Success || status == GoalStatus.Failed)
					{
						if (GoalFinished != null)
						{
							GoalFinished(ab.animal.currentGoal);
						}

						if (ab.animal.currentGoal is StuckConditionRecoveryGoal || ab.animal.currentGoal is ObstacleGoal)
						{
							// Interrupting goals hand control back to the goal parked by
							// SaveCurrentGoal, which may be null.
							ab.animal.currentGoal = RestorePreviousGoal();
						}
						else if (ab.animal.currentGoal is RouteGoal)
						{
							// The route goal is also cleared so the route block at the top of the
							// tick does not advance it again.
							ab.animal.currentGoal = null;
							//destroy go 5 seconds later
							if (ab.animal.routeGoal != null && ab.animal.routeGoal.routeToFollow.temporary)
							{
								Destroy(ab.animal.routeGoal.routeToFollow.gameObject, 5f);
							}

							ab.animal.routeGoal = null;
						}
						else
						{
							ab.animal.currentGoal = null;
						}
					}
				}

				// A completed action is released here; AddCurrentActionInProgressToHistory reports
				// the change on the next decision tick.
				if (ab.animal.currentAction != null && ab.animal.currentAction.IsCompleted)
				{
					ab.animal.currentAction = null;
				}

				// The circle-motion check runs only on processor ticks.
				if (processorUpdateTime)
				{
					//check circle condition
					behaviorCorrectionDecisionMaker.CheckForCircleMotion();
				}

				if (Settings.AppSettings.ShowObstacleApproachInformation)
				{
					goalVisualizer.Update();
				}
			}
		}
		catch (Exception exc)
		{
			Debug.Log(exc);
		}
	}

    /// <summary>
    /// Treats two objects as the same obstacle when their X and Z offsets sum to under 1, ignoring
    /// height. Example: offsets of 0.4 and 0.5 give 0.9, so they match. A null on either side never
    /// matches.
    /// </summary>
    Boolean IsSameObstacle(GameObject gameObject, GameObject obstacleAhead)
    {
        if (gameObject == null)
        {
            return false;
        }

        if (obstacleAhead == null)
        {
            return false;
        }


        Vector3 position1 = gameObject.transform.position;
        return (Mathf.Abs(position1.x - obstacleAhead.transform.position.x)
                + Mathf.Abs(gameObject.transform.position.z - obstacleAhead.transform.position.z)) < 1.0;
    }

    /// <summary>
    /// Returns the goal to pursue; earlier checks take priority, and returning the current goal
    /// keeps it. Side effects: it consumes pendingUserGoal and pending other-animal events, saves
    /// the current goal before a stuck or obstacle goal, re-rolls randomSecondsIdle and stamps
    /// timing fields.
    /// </summary>
    Goal UpdateCurrentGoal()
    {
        Goal goal = ab.animal.currentGoal;

        if (!brainEnabled)
        {
            return goal;
        }

        //no mandatory barn position is set
        bool mainBrainMandatoryMode = (ab.animal.barnMandatoryPosition == Vector3.zero);

        //disable wilflife behaviour while moving animal
        if (!mainBrainMandatoryMode)
        {
            // A non-zero barn mandatory position switches wildlife behaviour off, and every branch
            // guarded by mainBrainMandatoryMode is skipped; a position exactly at the world origin
            // counts as unset.
            ab.animal.wildlifeBehaviorEnabled = false;
        }

        if (stuckConditionsDecisionMakerEnabled)
        {
            if (mainBrainMandatoryMode && ab.animal.autoBehaviourCorrectionEnabled)
            {
                if (goal is StuckConditionRecoveryGoal)
                {
                    // An active recovery goal is never replaced by any later branch while stuck
                    // handling is enabled.
                    return goal;
                }

                //highest priority: stuck check
                if (StuckConditionDetected)
                {
                    //highest priority goal: stuck case
                    SaveCurrentGoal();
                    // The current goal is parked first so RestorePreviousGoal can resume it after
                    // recovery.
                    goal = stuckConditionsDecisionMaker.CreateGoal();
                    return goal;
                }
            }
        }

        //detecting obstacle penetration
        if (obstacleAheadDecisionMakerEnabled)
        {
            if (mainBrainMandatoryMode)
            {
                ObstacleCheckInfo obstacleInfo = null;
                bool obstacleAheadDetected = ObstacleAheadDetected(out obstacleInfo);

                // The animator gets the real distance only for hits beyond 1.8; nearer hits and no
                // hit both report 1000.
                if (obstacleAheadDetected && obstacleInfo != null && obstacleInfo.hit.distance > 1.8f)
                {
                    ab.animator.SetFloat("DistanceToObstacle",
                        obstacleInfo.hit.distance);
                }
                else
                {
                    ab.animator.SetFloat("DistanceToObstacle", 1000);
                }

                //keep the obstacle goal while it handles the same obstacle
                if (goal is ObstacleGoal)
                {
                    ObstacleGoal obstacleGoal = goal as ObstacleGoal;
                    // An obstacle goal is kept while the sensor still reports an obstacle within 1
                    // unit of the original, or while one of this goal's actions runs; obstacleInfo
                    // is filled even when detection returned false.
                    if ((obstacleInfo != null && IsSameObstacle(obstacleInfo.gameObject, obstacleGoal.obstacleAhead))
                        || (ab.animal.currentAction != null && ab.animal.currentAction.goal == goal))
                    {
                        return goal;
                    }
                }

                //animal must be moving
                if (ab.animal.smoothedSpeed > ab.animal.IDLE_SPEED_THRESHOLD / 4)
                {
                    // Obstacle goals are created only while moving faster than a quarter of the
                    // idle threshold.
                    if (obstacleAheadDetected)
                    {
                        ObstacleGoal obstacleOvercomeGoal = (ObstacleGoal)obstacleAheadDecisionMaker.CreateGoal();
                        // An Ignore verdict leaves goal as it was; in that case a non-null current
                        // goal is returned below, skipping every lower-priority branch.
                        if (obstacleOvercomeGoal != null && obstacleOvercomeGoal.obstacleAheadOvercome != ObstacleOvercomeType.Ignore)
                        {
                            //save current goal
                            SaveCurrentGoal();
                            goal = obstacleOvercomeGoal;
                        }

                        if (goal != null)
                        {
                            return goal;
                        }
                    }
                }
            }
        }


        if (ab.animal.autoBehaviourCorrectionEnabled)
        {
            //if current goal is a correction goal
            if (goal != null && goal.IsCorrectionGoal)
            {
                // An active correction goal outranks player goals and everything below.
                return goal;
            }

            // Corrections apply to background animals, or after idleSecondsAfterPlayerAction
            // seconds without player input, and at most once every 5 seconds.
            if (ab.animal.backgroundAnimal || ((ab.animal.timing.SecondsSinceLastPlayerAction > ab.animal.idleSecondsAfterPlayerAction)))
            {
                if (ab.animal.timing.SecondsSinceLastBehaviorCorrectionTime > 5)
                {
                    Goal correctionGoal = behaviorCorrectionDecisionMaker.CreateGoal();

					if (correctionGoal != null)
					{
						ab.animal.timing.lastBehaviorCorrectionTime = DateTime.Now;
						return correctionGoal;
					}
				}
	        }
        }

        //current goal is a player goal and it is not achieved
        if (goal != null && goal.IsPlayerGoal && ab.pendingUserGoal == null)
        {
            // An unfinished player goal is kept until the player queues another.
            return goal;
        }

        if (ab.pendingUserGoal != null)
        {
            // The queued player goal is consumed: marked as a player goal, cleared from the queue,
            // and timestamped, which delays autonomous goals below by 5 seconds.
            ab.animal.timing.lastPlayerActionTime = DateTime.Now;
            goal = ab.pendingUserGoal;
            goal.IsPlayerGoal = true;
            ab.pendingUserGoal = null;
            return goal;
        }

        if (ab.pendingOtherAnimalActionEventArgs != null && mainBrainMandatoryMode)
        {
            // The pending event is consumed even when no response is used; a response replaces the
            // goal only with wildlife behaviour on, and a non-null goal then returns.
            Goal responseGoal = otherAnimalActionsResponceDecisionMaker.CreateResponseGoal(ab.pendingOtherAnimalActionEventArgs);
            if (responseGoal != null && ab.animal.wildlifeBehaviorEnabled)
            {
                goal = responseGoal;
                ab.animal.timing.lastRespondToOtherAnimalActionTime = DateTime.Now;
            }
            ab.pendingOtherAnimalActionEventArgs = null;
            if (goal != null)
            {
                return goal;
            }
        }

        if (ab.animal.matingGoal != null && mainBrainMandatoryMode)
        {
            // A sub-goal of the mating goal is kept; otherwise the maker's result is returned even
            // if null, so no lower branch runs while a mating goal exists.
            if (ab.animal.currentGoal != null && ab.animal.currentGoal.parentGoal == ab.animal.matingGoal)
            {
                return ab.animal.currentGoal;
            }

            Goal newGoal = matingGoalDecisionMaker.CreateGoal();
            return newGoal;
        }

        // Autonomous goals wait 5 seconds after player input unless a route goal exists, and 5
        // seconds after responding to another animal.
        if (ab.animal.timing.SecondsSinceLastPlayerAction > 5 || ab.animal.routeGoal != null)
        {
            //zero priority goals that can be interrupted by zero priority system goals
            if (ab.animal.timing.SecondsSinceLastRespondToOtherAnimalAction > 5)
            {
                Goal newGoal = null;

                if (mainBrainMandatoryMode)
                {
                    // A run-away goal is kept until it finishes; wildlife behaviour must be on for
                    // new run-away or follow goals.
                    if (goal is RunAwayGoal)
                    {
                        return goal;
                    }

                    if (ab.animal.wildlifeBehaviorEnabled)
                    {
                        newGoal = runAwayDecisionMaker.CreateGoal();
                        if (newGoal != null)
                        {
                            return newGoal;
                        }
                    }

                    // A follow goal younger than 1 second is kept; after that the follow maker may
                    // replace it.
                    if (goal is FollowGoal && goal.SecondsElapsed < 1)
                    {
                        return goal;
                    }

                    if (ab.animal.wildlifeBehaviorEnabled)
                    {
                        newGoal = followDecisionMaker.CreateGoal();
                        if (newGoal != null)
                        {
                            return newGoal;
                        }
                    }

                    //continue route
                    if (goal is RouteGoal)
                    {
                        return goal;
                    }

                    // The route maker is asked whether or not wildlife behaviour is on.
                    newGoal = routeDecisionMaker.CreateGoal();
                    if (newGoal != null)
                    {
                        return newGoal;
                    }
                }

                //query all other decision makers
                
                if (goal is GrazeGoal)
                {
                    // Running graze and drink goals are kept until they end.
                    return goal;
                }

                if (goal is DrinkGoal)
                {
                    return goal;
                }

                //this is the lowest priority goal: graze or drink
				if (counter % 64 == 0 && ab.animal.Type != AnimalTypes.Human
                    && Random.value > 0.7f)
                {
                    // Checked on 1 tick in 64 and then only 30 percent of the time, for non-human
                    // animals. A thirsty animal with a drink object within 20 units skips grazing,
                    // so the drink maker gets its turn.
                    bool nearDrinkObject = false;
                    var drinkObject = ab.animal.sensoryInput.FindNearestDrinkGameObject(ab.animal.gameObject.transform.position, 20);
                    if (drinkObject != null && ab.animal.IsThirsty)
                    {
                        nearDrinkObject = true;
                    }

                    if (ab.animal.CanEat && !nearDrinkObject)
                    {
                        newGoal = grazeDecisionMaker.CreateGoal();
                        if (newGoal != null)
                        {
                            return newGoal;
                        }
                    }

                    if (ab.animal.CanDrink)
                    {
                        newGoal = drinkDecisionMaker.CreateGoal();
                        if (newGoal != null)
                        {
                            return newGoal;
                        }
                    }
                }
            }
        }

        //check idle goal
        if (counter % 64 == 0
            && goal == null
            && ab.animal.currentAction == null
            //if idle goal has not been executed or idle goal has not been processed successfuly
            && ab.animal.timing.SecondsSinceLastMove > randomSecondsIdle
            && ab.animal.timing.SecondsSinceLastPlayerAction > ab.animal.idleSecondsAfterPlayerAction
            && ab.animal.timing.SecondsSinceLastGoalFinished > 1)
            
        {

			//background animals use a different randomSecondsIdle
			if (ab.animal.backgroundAnimal == false)
			{
				// Example with Random.value 0.5 and activityCoefficient 1: 15 seconds for a normal
				// animal, 10 for a background one, doubled to 30 or 20 without wildlife behaviour;
				// a larger coefficient shortens the wait.
				randomSecondsIdle = (10 + Random.value * 10) / ab.animal.activityCoefficient;
			}
			else
			{
				randomSecondsIdle = (4 + Random.value * 12) / ab.animal.activityCoefficient;
			}

			if (ab.animal.wildlifeBehaviorEnabled == false)
			{
				randomSecondsIdle *= 2f;
			}

			// randomSecondsIdle is already re-rolled here, so the new threshold applies to the
			// next idle check even if this returns null.
			Goal newGoal = idleConditionsDecisionMaker.CreateGoal();
            if (newGoal != null)
            {
                return newGoal;
            }
        }

        // No branch chose a new goal, so the current goal, possibly null, is kept.
        return goal;
    }

    /// <summary>
    /// Dispatches the current goal to the processor matching its runtime type; unmatched types stay
    /// Skipped. FixedUpdate calls this only with a non-null goal.
    /// </summary>
    GoalStatus ProcessCurrentGoal()
    {
        GoalStatus status = GoalStatus.Skipped;

        Goal goal = ab.animal.currentGoal;
        
        //define the task for processor
        if (goal is FollowGoal)
        {
            status = followGoalProcessor.PerformGoalActions(goal);
        }
        else if (goal is GoToPointGoal)
        {
            status = goToPointGoalProcessor.PerformGoalActions(goal);
        }
        else if (goal is HeadTargetActionGoal)
        {
            status = headTargetActionGoalProcessor.PerformGoalActions(goal);
        }
        else if (goal is GrazeGoal)
        {
            status = grazeGoalProcessor.PerformGoalActions(goal);
        }
        else if (goal is DrinkGoal)
        {
            status = drinkGoalProcessor.PerformGoalActions(goal);
        }
        else if (goal is StuckConditionRecoveryGoal)
        {
            status = stuckConditionsRecoveryGoalProcessor.PerformGoalActions(goal);
        }
        else if (goal is ObstacleGoal)
        {
            status = obstacleAheadGoalProcessor.PerformGoalActions(goal);
        }
        else if (goal is RunAwayGoal)
        {
            status = runAwayGoalProcessor.PerformGoalActions(goal);
        }
        else if (goal is RouteGoal)
        {
            // When the route is the current goal it runs in full mode, not the follow-only mode
            // used at the top of FixedUpdate.
            routeGoalProcessor.followOnlyMode = false;
            status = routeGoalProcessor.PerformGoalActions(goal);
        }
        else if (goal is SimpleActionGoal)
        {
            status = simpleActionGoalProcessor.PerformGoalActions(goal);
        }

        //check the number of actions
        if (goal.NumberOfActionsRun > goal.MaximumNumberOfActionsAllowed)
        {
            status = GoalStatus.Failed;
        }
        return status;
    }

    /// <summary>
    /// Public way to raise GoalFinished for a goal that finished outside ProcessCurrentGoal.
    /// </summary>
    public void SendGoalFinishedEvent(Goal finishedGoal)
    {
        if (GoalFinished != null)
        {
            GoalFinished(finishedGoal);
        }
    }

    /// <summary>
    /// Draws gizmoTexture, when set, in the object's local space so it moves, turns and scales with
    /// the object.
    /// </summary>
    void OnDrawGizmos()
    {

        if (gizmoTexture != null)
        {
            //transform the gizmo using
            //rotation, position and scale of the game object
            Matrix4x4 t =
            Matrix4x4.TRS(transform.position, transform.rotation,
            transform.lossyScale);
            Gizmos.matrix = t;
            Gizmos.DrawGUITexture(
            new Rect(0, 0, 32, -6.4f),
            gizmoTexture
            );
        }
    }

    /// <summary>
    /// Syncs the current action with the animator: sets normalizedTime by stage, lets the action
    /// update, enforces its timeout and advances its stage when the animator is ahead.
    /// </summary>
    void UpdateCurrentActionInProgress()
    {
        if (ab.animal.currentAction != null)
        {
            AnimatorStateInfo animatorStateInfo = ab.animator.GetCurrentAnimatorStateInfo(ab.animal.currentAction.AnimationLayerIndex);

            switch (ab.animal.currentAction.Stage)
            {
                case ActionStages.NotStarted:
                case ActionStages.Begining:
                    ab.animal.currentAction.normalizedTime = 0;
                    break;

                case ActionStages.Running:
                case ActionStages.Ending:
                    // Only the fractional part of the animator's looping time is kept; example:
                    // 2.3 becomes 0.3.
                    ab.animal.currentAction.normalizedTime = animatorStateInfo.normalizedTime
                        - Mathf.FloorToInt(animatorStateInfo.normalizedTime);
                    break;

                case ActionStages.Completed:
                default:
                    ab.animal.currentAction.normalizedTime = 1;
                    break;
            }

            ab.animal.currentAction.Update();

            // An action that forbids movement zeroes both speeds on every tick it runs.
            if (!ab.animal.currentAction.MovingAllowed)
            {
                ab.animal.currentSpeed = 0;
                ab.animal.smoothedSpeed = 0;
            }

            //process timeout
            if (ab.animal.currentAction.SecondsSinceActionStarted > ab.animal.currentAction.TimeoutSeconds)
            {
                //complete the action
                for (int i = 0; i < 5; i++)
                {
                    // Past the timeout, up to five NextStage calls push the action through its
                    // stages to Completed, stopping once Completed is reached.
                    if (ab.animal.currentAction.Stage < ActionStages.Completed)
                    {
                        ab.animal.currentAction.NextStage();
                    }
                }
            }
            ActionStages animatorStage = ab.GetAnimalActionStageFromAnimator(ab.animal.currentAction);
            // When the animator reports a later stage, the action advances one stage per tick
            // rather than jumping.
            if (animatorStage > ab.animal.currentAction.Stage)
            {
                ab.animal.currentAction.NextStage();

                // TimeCompleted keeps its first stamp; DateTime.MinValue marks it as unset.
                if (ab.animal.currentAction.Stage == ActionStages.Completed && ab.animal.currentAction.TimeCompleted == DateTime.MinValue)
                {
                    ab.animal.currentAction.TimeCompleted = DateTime.Now;
                }
            }
        }
    }

    void AddCurrentActionInProgressToHistory()
    {
        // Runs on each change of currentAction, including to or from null.
        if (ab.animal.currentAction != lastAnimalAction)
        {
            if (lastAnimalAction != null)
            {
                // The outgoing action is stamped completed and recorded in history only if it got
                // past its beginning stage.
                lastAnimalAction.TimeCompleted = DateTime.Now;

                if (lastAnimalAction.Stage > ActionStages.Begining)
                {
                    ab.animal.history.AddAction(lastAnimalAction);
                }
            }

            if (lastAnimalAction != null)
            {
                // The finished event for the old action fires before the pending event for the new
                // one.
                ab.OnAnimalActionFinished(lastAnimalAction);
            }

            if (ab.animal.currentAction != null)
            {
                ab.OnAnimalActionPending(ab.animal.currentAction);
            }

            lastAnimalAction = ab.animal.currentAction;
        }
    }

    /// <summary>
    /// Parks the current goal in longTermGoal for RestorePreviousGoal, clearing any older parked
    /// goal first. Obstacle, stuck-recovery and route goals are never parked, and each save raises
    /// timesSaved, so a goal saved MAX_TIMES_SAVED times is dropped instead.
    /// </summary>
    public void SaveCurrentGoal()
    {
        ab.animal.longTermGoal = null;

        if (ab.animal.currentGoal != null)
        {
            ab.animal.currentGoal.timesSaved++;
            if (ab.animal.currentGoal.timesSaved < Goal.MAX_TIMES_SAVED
                && !(ab.animal.currentGoal is ObstacleGoal)
                && !(ab.animal.currentGoal is StuckConditionRecoveryGoal)
                && !(ab.animal.currentGoal is RouteGoal)
                )
            {
                ab.animal.longTermGoal = ab.animal.currentGoal;
            }
        }
    }

    /// <summary>
    /// One-shot: the parked goal is cleared as it is returned.
    /// </summary>
    public Goal RestorePreviousGoal()
    {
        Goal goal = ab.animal.longTermGoal;
        ab.animal.longTermGoal = null;
        return goal;
    }

    public Boolean StuckConditionDetected
    {
        get { return _stuckConditionDetected; }
    }

    /// <summary>
    /// The look-ahead shrinks with speed. Example for a non-jumper's 12: under 0.6 of walk speed
    /// gives 2.4, under 0.8 gives 4, under walk speed 6, under 1.5 times walk speed 8, faster 12;
    /// jumpers start from 16.
    /// </summary>
    public bool ObstacleAheadDetected(out ObstacleCheckInfo obstacleInfo)
    {
        float distanceToObstacle = ab.animal.crossCountryJumps ? 16f : 12f;

        if (ab.animal.smoothedSpeed < ab.animal.MAX_WALK_SPEED * .6f)
        {
            distanceToObstacle /= 5;
        }
        else if (ab.animal.smoothedSpeed < ab.animal.MAX_WALK_SPEED * .8f)
        {
            distanceToObstacle /= 3;
        }
        else if (ab.animal.smoothedSpeed < ab.animal.MAX_WALK_SPEED)
        {
            distanceToObstacle /= 2;
        }
        else if (ab.animal.smoothedSpeed < ab.animal.MAX_WALK_SPEED * 1.5)
        {
            distanceToObstacle /= 1.5f;
        }

        obstacleInfo = ab.animal.sensoryInput.CheckForObstacleAhead(0,
            distanceToObstacle, false);

        if (obstacleInfo != null)
        {
            if (ab.animal.currentGoal is RouteGoal)
            {
                RouteGoal routeGoal = ab.animal.currentGoal as RouteGoal;
                // While following a route, an obstacle tied to a waypoint more than one number
                // from the current one is ignored; example: current 5 ignores waypoint 7 but
                // counts 6.
                if (obstacleInfo.ParentWaypoint != null &&
                    Math.Abs(routeGoal.CurrentWaypoint.Number - obstacleInfo.ParentWaypoint.Number) > 1)
                {
                    return false;
                }
            }
        }
        return obstacleInfo != null;
    }


    /// <summary>
    /// Forwards a route event to the main game controller if one exists, then to this component's
    /// own subscribers.
    /// </summary>
    void HandleRouteGoalProcessorRouteEventDelegate(RouteEventArgs args)
    {
        if (GameController.mainGameController != null)
        {
            GameController.mainGameController.ProcessRouteEvent(args);
        }

        if (RouteEventDelegate != null)
        {
            RouteEventDelegate(args);
        }
    }



}
