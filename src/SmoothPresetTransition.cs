/*
 * Holds the two presets, the allowed duration in seconds and the wall-clock start time of a timed
 * blend between camera presets; it performs no blending itself.
 */
using System;
using UnityEngine;

public class SmoothPresetTransition
{
	public CameraPreset sourcePreset;
	public CameraPreset targetPreset;
	public DateTime startDateTime;
	public float transitionTimeAllowedSeconds;
	
	public SmoothPresetTransition(CameraPreset sourcePreset, CameraPreset targetPreset, float timeSeconds) {
		this.sourcePreset = sourcePreset;
		this.targetPreset = targetPreset;
		this.transitionTimeAllowedSeconds = timeSeconds;
		this.startDateTime = DateTime.Now;
	}
}
