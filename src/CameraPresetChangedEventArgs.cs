/*
 * Event arguments that carry a single camera preset to handlers.
 */
using System;

public class CameraPresetChangedEventArgs : EventArgs
{
	public CameraPreset cameraPreset;
	
	public CameraPresetChangedEventArgs(CameraPreset cameraPreset)
	{
		this.cameraPreset = cameraPreset;
	}
}
