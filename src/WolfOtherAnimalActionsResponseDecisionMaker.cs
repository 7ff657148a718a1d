/*
 * Chooses a wolf's reaction to another animal's action event; only horse events produce anything,
 * while wolf, human and other-type events return null. A nearby acting horse hurts the wolf and
 * sends it fleeing.
 */
using System;
using UnityEngine;

public class WolfOtherAnimalActionsResponseDecisionMaker:OtherAnimalActionsResponseDecisionMaker {
    public WolfOtherAnimalActionsResponseDecisionMaker (Animal animal): base(animal) {
    }
    public override Goal CreateResponseGoal (AnimalActionEventArgs otherAnimalActionEventArgs) {
        if (otherAnimalActionEventArgs==null) {
            return null;
        }
        if (otherAnimalActionEventArgs.animal.Type == AnimalTypes.Wolf) {
            return WolfRespondToWolfAction(otherAnimalActionEventArgs);
        }
        if (otherAnimalActionEventArgs.animal.Type == AnimalTypes.Human) {
            return WolfRespondToHumanAction(otherAnimalActionEventArgs);
        }
        if (otherAnimalActionEventArgs.animal.Type == AnimalTypes.Horse) {
            return WolfRespondToHorseAction(otherAnimalActionEventArgs);
        }
        return null;
    }

    private Goal WolfRespondToHorseAction(AnimalActionEventArgs horseActionEventArgs) {
        double distance = UnityEngine.Vector3.Distance(horseActionEventArgs.animal.GetPosition(), animal.GetPosition());
        // Each event within 9 units adds 9 minus the truncated distance to damage, so a horse 3.7
        // away adds 6 and one at 8.9 adds 1.
        if (distance < 9)
        {
            animal.damage += 9 - (int)distance;
        }
        // Within 18 units, the wolf flees 8 to 23 units straight away from the horse on the
        // horizontal plane at MAX_SPEED.
        if (distance < 18)
        {
            UnityEngine.Vector3 directionToCommoveThat = animal.GetPosition() - horseActionEventArgs.animal.GetPosition();
            directionToCommoveThat.y = 0;
            directionToCommoveThat = directionToCommoveThat.normalized;
            return new GoToPointGoal(animal.GetPosition() + directionToCommoveThat * (8 + UnityEngine.Random.value * 15), animal.MAX_SPEED, false);
        }
        return null;
    }

    private Goal WolfRespondToWolfAction(AnimalActionEventArgs otherWolfActionEventArgs) {
        return null;
    }

    private Goal WolfRespondToHumanAction(AnimalActionEventArgs humanActionEventArgs) {
        return null;
    }
}
