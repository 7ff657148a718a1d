/*
 * Keeps a capped, newest-first record of an animal's actions and answers queries on it: the latest
 * action of a kind, the seconds since it completed, and the actions or goals of a kind within a
 * time window. AddAction inserts at the front and trims the tail. Every query therefore scans from
 * newest to oldest, and each can stop at its first match.
 */
using System;
using System.Collections.Generic;

public class ActionHistory {

	#region Private Member Variables
	/// <summary>
	/// Cap on stored actions; adding a 31st drops the oldest.
	/// </summary>
	private const int LIMIT_NUM_ACTIONS = 30;
	#endregion

	/// <summary>
	/// Index 0 holds the newest action; the early exits in the queries depend on this order.
	/// </summary>
	protected List<AnimalAction> previousActions = new List<AnimalAction>();

	#region Constructors
	public ActionHistory () {
	}
	#endregion

	public void AddAction(AnimalAction action) {
		previousActions.Insert(0, action);
		RemoveActionsOffLimit();
	}

	private void RemoveActionsOffLimit() {
		while (previousActions.Count > LIMIT_NUM_ACTIONS) {
			previousActions.RemoveAt(previousActions.Count - 1);
		}
	}

	public AnimalAction LastActionThatSendsEvent {
		get {
			foreach (AnimalAction action in previousActions) {
				if (action.SendsEventWhenCompleted) {
					return action;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Returns double.MaxValue when no such action is stored, so a test like "more than N seconds
	/// ago" passes when it never happened.
	/// </summary>
	public double SecondsSinceLastActionThatSendsEventCompleted {
		get {
			AnimalAction action = LastActionThatSendsEvent;
			if (action != null) {
				return action.SecondsSinceActionCompleted;
			}
			else {
				return double.MaxValue;
			}
		}
	}

	public AnimalAction LastActionOfType(ActionTypes type) {
		foreach (AnimalAction action in previousActions) {
			if (action.Type == type) {
				return action;
			}
		}
		return null;
	}

	public double SecondsSinceLastActionOfTypeCompleted(ActionTypes type) {
		AnimalAction action = LastActionOfType(type);
		if (action != null) { 
			return action.SecondsSinceActionCompleted;
		}
		else {
			return double.MaxValue;
		}
	}

	public List<AnimalAction> GetActionsOfType(ActionTypes type, float maxSecondsAgo) {
		List<AnimalAction> results = new List<AnimalAction>();
		foreach (AnimalAction action in previousActions) {
			if (action.Type == type) {
				// Entries run newest first, so the first matching action at or beyond
				// maxSecondsAgo ends the scan. An action that has not completed yet reports a very
				// large elapsed time and so also ends it.
				if (action.SecondsSinceActionCompleted < maxSecondsAgo) {
					results.Add(action);
				}
				else {
					// No need to retrieve further
					break;
				}
			}
		}
		return results;
	}

	public List<Goal> GetGoalsOfType(Type goalType, float maxSecondsAgo) {
		List<Goal> results = new List<Goal>();
		foreach (AnimalAction action in previousActions) {
			// The goal's runtime type must equal goalType exactly; a goal of a derived type does
			// not match.
			if (action.goal != null && action.goal.GetType() == goalType) {
				if (action.SecondsSinceActionCompleted < maxSecondsAgo) {
					results.Add(action.goal);
				}
				else {
					// No need to retrieve further
					break;
				}
			}
		}
		return results;
	}

	public int NumberOfActionsOfType(ActionTypes type, float maxSecondsAgo) {
		return GetActionsOfType(type, maxSecondsAgo).Count;
	}

	public override string ToString ()
	{
		string strValue = string.Empty;
		foreach (AnimalAction action in previousActions) {
			strValue += action.SecondsSinceActionCompleted + " " +
				((ActionTypes)action.Type) + "\t";
		}
		return string.Format ("[ActionHistory: {0}]", strValue);
	}
}
