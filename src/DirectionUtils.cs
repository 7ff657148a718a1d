/*
 * Signed horizontal angles in degrees, with the sign from the y component of a cross product. With
 * forward along +z, a target towards +x gives a positive angle, one towards -x a negative angle,
 * straight ahead gives 0 and straight behind -180.
 */
using UnityEngine;

public class DirectionUtils {

	public static float DirectionAngleDegrees(Animal animal, Vector3 targetPoint)
	{
		Vector3 forward = animal.gameObject.transform.TransformDirection(Vector3.forward);
		Vector3 toOther = targetPoint - animal.GetGrazePosition();
		forward.y = 0;
		toOther.y = 0;
		float result = Vector3.Angle(toOther, forward);
		if(Vector3.Cross(toOther,forward).y >= 0)
			result = -result;
		return result;
	}
	
	public static float Angle(Vector3 fromPosition, Vector3 toPosition)
	{
		fromPosition.y = 0f;
		toPosition.y = 0f;
		Vector3 toOther = toPosition - fromPosition;
		float result = Vector3.Angle(toOther, Vector3.forward);
		if(Vector3.Cross(toOther, Vector3.forward).y >= 0f)
			result = -result;
		
		return result;
	}
	
	/// <summary>
	/// Heights are not zeroed here, so only the y component of the cross product sets the sign.
	/// </summary>
	public static float AngleBetweenDirections(Vector3 fromDirection, Vector3 toDirection)
	{
		float result = Vector3.Angle(toDirection, fromDirection);
		if(Vector3.Cross(toDirection, fromDirection).y >= 0f)
			result = -result;
		return result;
	}
}
