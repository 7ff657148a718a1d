/// <summary>
/// Jump outcomes: success, a hit, or a hit by front or rear legs.
/// </summary>
public enum JumpObstacleResult {
	Success,
	Hit,
	FrontLegsHit,
	RearLegsHit
}
