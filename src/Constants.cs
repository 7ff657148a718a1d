/*
 * Holds shared string keys, folder names, message display times in seconds and lists of praise
 * messages used elsewhere. All are public static fields without readonly, so any code can reassign
 * them.
 */
using UnityEngine;
using System.Collections.Generic;

public class Constants {

	public static string SELECTED_HORSE_NAME_KEY = "SelectedHorseName";
	public static string HERD_LEADER_NAME_KEY = "HerdLeader";
	public static string ANIMAL_GROWTH_COEFFICIENT_KEY = "GrowthCoefficient";

	public static string ANIMALS_FOLDER = "Animals";
	public static string ANIMAL_NAMES_KEY = "AnimalNames";
	public static string DEFAULT_ANIMALS_CREATED = "DefaultAnimalsCreated";

	public static float STATUS_MSG_TIME_SECONDS = 3f;
	public static float HINT_SHOW_TIME_SECONDS = 7f;

	public static List<string> BestGreetingMessages = new List<string>() { "Awesome!", "Wow!", "Excellent!", "Amazing!", "Fantastic!"};
	public static List<string> GreetingMessages = new List<string>() { "Great!", "Good!", "Nice!", "Cool!"};

}
