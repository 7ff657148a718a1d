using System;
using UnityEngine;

/// <summary>
/// The newly requested change to be done in the direction.
/// </summary>
public class DirectionChange
{
	protected Vector3 _sourceDirection;
	protected Vector3 _targetDirection;
	protected float _angleDegrees;

	/// <summary>
	/// Initializes a new instance of the <see cref="DirectionChange"/> class.
	/// </summary>
	/// <param name='sourceDirection'>
	/// Source direction.
	/// </param>
	/// <param name='targetDirection'>
	/// Target direction.
	/// </param>
	/// <param name='angleDegrees'>
	/// Angle in degrees.
	/// </param>
	public DirectionChange(Vector3 sourceDirection, Vector3 targetDirection, float angleDegrees) {

		_sourceDirection = sourceDirection;
		_targetDirection = targetDirection;
		_angleDegrees = angleDegrees;
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="DirectionChange"/> class.
	/// Clockwise: negative angle
	/// Counter-clockwise: positive angle
	/// Always within <180;-180>
	/// Doesnt depend on altitude.
	/// </summary>
	/// <param name='sourceDirection'>
	/// Source direction.
	/// </param>
	/// <param name='targetDirection'>
	/// Target direction.
	/// </param>
	public DirectionChange(Vector3 sourceDirection, Vector3 targetDirection) {

		_sourceDirection = sourceDirection;
		_targetDirection = targetDirection;
	
		// get projection to xz plane (level surface or altitude)
		Vector3 a = sourceDirection;
		a.y = 0;
		// targetDirection is a value copy, so clearing y only changes this local and not the
		// stored target.
		targetDirection.y = 0;
		
		// Vector3.Angle returns 0 to 180, so the result stays within -180 to 180; a zero vector
		// gives 0.
		float angleDegrees = Vector3.Angle(targetDirection, a);
		// The sign comes from the y of the cross product: clockwise turns are negative,
		// counter-clockwise turns positive.
		if (Vector3.Cross(targetDirection, a).y >= 0) {
			// An exact 180-degree reversal has a cross product of zero and so comes out as -180.
			angleDegrees = -angleDegrees;
		}
		_angleDegrees = angleDegrees;
	}

	public Vector3 SourceDirection {
		get
		{
			return _sourceDirection;
		}
	}

	public Vector3 TargetDirection {
		
		get
		{
			return _targetDirection;
		}
	}
	
	public float AngleDegrees {
		
		get
		{
			return _angleDegrees;
		}
	}

	public override string ToString ()
	{
		return String.Format ("[DirectionChange: SourceDirection={0}, TargetDirection={1}, AngleDegrees={2}]",
		                      this.SourceDirection, this.TargetDirection, this.AngleDegrees);
	}



}
