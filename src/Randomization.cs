using UnityEngine;

/// <summary>
/// Random coefficients for animal movement. The water depth coefficient is randomized once in the constructor
/// and used without randomization after that; the action speed coefficient is randomized on every request.
/// </summary>
public class Randomization {

	const float actionSpeedDeviation = 0.25f;
	const float waterDepthDeviation = 0.05f;
	float _randomWaterDepthCoefficient;

	public Randomization() {
		_randomWaterDepthCoefficient = GetRandom0Based(waterDepthDeviation);
	}

	float GetRandom1Based(float deviation) {
		// The result lies between 1 - deviation and 1 + deviation, e.g. 0.75 to 1.25 for action
		// speed.
		return 1 + (Random.value - 0.5f) * deviation * 2;
	}

	float GetRandom0Based(float deviation) {
		// This is centred on zero, e.g. -0.05 to 0.05 for water depth.
		return (Random.value - 0.5f) * deviation * 2;
	}
	
	public float GetRandomActionSpeedChangeCoefficient() {
		return GetRandom1Based(actionSpeedDeviation);
	}

	public float RandomWaterDepthCoefficient {
		get {
			return _randomWaterDepthCoefficient;
		}
	}
}
