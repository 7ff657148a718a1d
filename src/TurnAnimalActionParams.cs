/// <summary>
/// Bundles a turn's direction change, a 0.4-second duration, speed and repeat count 1.
/// </summary>
public class TurnAnimalActionParams : ActionParams
{
	public DirectionChange directionChange;

	public float maxDurationSeconds = 0.4f;

	public TurnAnimalActionParams(float speed, DirectionChange directionChange) : base(speed, 1)
	{
		this.directionChange = directionChange;
	}
}
