/*
 * Maps stride length to speed using a table in which column 0 holds speed and column 2 holds
 * stride length. Min and Max read the first and last rows, so rows must be sorted ascending by
 * stride.
 */
using System;

[System.Serializable]
public class StrideData
{
	public float[][] data;

	public StrideData ()
	{
	}

	public float MinStride {

		get {
			return data [0] [2];
		}

	}

	public float MaxStride {

		get {
			return data [data.Length - 1] [2];
		}

	}
	
	public float MinSpeed {
		
		get {
			return data [0] [0];
		}
		
	}
	
	public float MaxSpeed {
		
		get {
			return data [data.Length - 1] [0];
		}
		
	}

	public float SpeedForStride (float strideLength)
	{
		// Strides outside the table are clamped to its end speeds.
		if (strideLength < MinStride) {
			return MinSpeed;	
		}
		
		if (strideLength > MaxStride) {
			return MaxSpeed;	
		}

		var result = 16f;
		for (var i = 0; i < data.Length - 1; i++) {
			
			float fromSpeed = data [i] [0];
			float fromStride = data [i] [2];

			float toSpeed = data [i + 1] [0];
			float toStride = data [i + 1] [2];
			
			if (fromStride <= strideLength && strideLength <= toStride) {

				float targetSpeedDifference = toSpeed - fromSpeed;
				float strideLengthDiference = toStride - fromStride;

				// Uses linear interpolation: rows (speed 2, stride 1) and (speed 4, stride 2) with
				// stride 1.5 give 2 + 0.5 × 2 / 1 = 3.
				result = fromSpeed + ((strideLength - fromStride) * targetSpeedDifference / (strideLengthDiference));


				break;
			}
		}

		return result;

	}
}
