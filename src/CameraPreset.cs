/*
 * Describes a camera placement around a followed target (horizontal and vertical angle, altitude,
 * distance, side offset and follow flags) and fills those values for each named preset type. The
 * typed constructor runs init, which sets fields per type. Auto takes its distance and vertical
 * angle from the selected game type and controls at construction time. Static helpers pick a
 * random jumping preset and a default preset per animal type.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable, XmlInclude(typeof(CameraPresetTypes))]
public class CameraPreset
{
	/// <summary>
	/// These feed the field defaults, which any type init leaves alone keeps: horizontal angle 30,
	/// vertical 12, altitude 1.2, distance 14.
	/// </summary>
	public const float DEFAULT_DISTANCE = 14.0f;
	public const float DEFAULT_ALTITUDE = 1.2f;
	public const float UP_ADDED_ALTITUDE = 1.0f;
	public const float DEFAULT_ANGLE_HORIZONTAL = 30.0f;
	public const float DEFAULT_ANGLE_VERTICAL = 12.0f;
	
	public float angleHorizontal = DEFAULT_ANGLE_HORIZONTAL;
	public float angleVertical = DEFAULT_ANGLE_VERTICAL;
	public float altitude = DEFAULT_ALTITUDE;
	public float distance = DEFAULT_DISTANCE;
	public float horizontalOffset;
	public bool rotateWithTarget;
	public bool riderView;
	public bool keepNextObstacleInView;
	/// <summary>
	/// Which preset this is; Clone and ToString carry it, and CameraGUI compares it to choose its
	/// layouts.
	/// </summary>
	public CameraPresetTypes type;

	/// <summary>
	/// Read from the current game parameters on each call: 8 for Jumping, FreeJumping and
	/// CrossCountry with no, jump, speed-and-jump or advanced jump controls; 18 for any other
	/// combination.
	/// </summary>
	public static float CameraDistanceForAutoMode {
		get {
			if (NavigationController.GameParams.SelectedGameType == GameTypes.Jumping || NavigationController.GameParams.SelectedGameType == GameTypes.FreeJumping || NavigationController.GameParams.SelectedGameType == GameTypes.CrossCountry) {
				switch (NavigationController.GameParams.SelectedGameControlsType) {
					case GameControlsType.NoControls:
					case GameControlsType.JumpControls:
					case GameControlsType.SpeedAndJumpControls:
					case GameControlsType.JumpControlsAdvanced:
						return 8.0f;
				}
			}
			return 18.0f;
		}
	}

	/// <summary>
	/// 12 by default, 18 for the same three game types when one of the four listed control types is
	/// selected.
	/// </summary>
	public static float CameraAngleVerticalForAutoMode {
		get {
			if (NavigationController.GameParams.SelectedGameType == GameTypes.Jumping || NavigationController.GameParams.SelectedGameType == GameTypes.FreeJumping || NavigationController.GameParams.SelectedGameType == GameTypes.CrossCountry) {
				switch (NavigationController.GameParams.SelectedGameControlsType) {
					case GameControlsType.SpeedAndDirectionControls:
					case GameControlsType.SpeedDirectionAndJumpControls:
					case GameControlsType.AllControls:
					case GameControlsType.SpeedControls:
						return 18.0f;
				}
			}
			return DEFAULT_ANGLE_VERTICAL;
		}
	}

	/// <summary>
	/// 20 for the three jumping-style game types with the five listed control types, otherwise 0;
	/// init does not read it.
	/// </summary>
	public static float CameraSideOffsetDegreesForAutoMode {
		get {
			if (NavigationController.GameParams.SelectedGameType == GameTypes.Jumping || NavigationController.GameParams.SelectedGameType == GameTypes.FreeJumping || NavigationController.GameParams.SelectedGameType == GameTypes.CrossCountry) {
				switch (NavigationController.GameParams.SelectedGameControlsType) {
					case GameControlsType.NoControls:
					case GameControlsType.JumpControls:
					case GameControlsType.SpeedAndJumpControls:
					case GameControlsType.JumpControlsAdvanced:
					case GameControlsType.SpeedControls:
						return 20.0f;
				}
			}
			return 0.0f;
		}
	}
	
	/// <summary>
	/// Copies all nine fields into a new preset; all are value types, so the copy changes
	/// independently of the original.
	/// </summary>
	public CameraPreset Clone() {
		var preset = new CameraPreset();
		preset.altitude = this.altitude;
		preset.horizontalOffset = this.horizontalOffset;
		preset.angleHorizontal = this.angleHorizontal;
		preset.angleVertical = this.angleVertical;
		preset.distance = this.distance;
		preset.rotateWithTarget = this.rotateWithTarget;
		preset.type = this.type;
		preset.riderView = this.riderView;
		preset.keepNextObstacleInView = this.keepNextObstacleInView;
		return preset;
	}
	
	/// <summary>
	/// XmlSerializer needs a public parameterless constructor; this one keeps the field defaults
	/// and leaves type at the enum's zero value.
	/// </summary>
	public CameraPreset() {
		
	}
	
	public CameraPreset(CameraPresetTypes type) {
		this.type = type;
		this.init(this.type);
	}
	
	/// <summary>
	/// Overwrites the fields for the given type. Horizontal angle is 100 for side presets, 90 - 190
	/// = -100 for side-right, 160 for front and 10 for back; Up variants raise altitude to 2.2 and
	/// Dn variants drop the vertical angle to 0. Auto values are computed once here, so an existing
	/// Auto preset keeps them after the game type changes.
	/// </summary>
	protected void init(CameraPresetTypes type) {
		switch (type) {
			// Puts the camera at the target itself (zero distance, altitude and angles) and sets
			// riderView, which makes IsRiderHelmetPreset true.
			case CameraPresetTypes.Rider:
				this.angleHorizontal = 0;
				this.angleVertical = 0;
				this.rotateWithTarget = true;
				this.distance = 0;
				this.altitude = 0;
				this.horizontalOffset = 0;
				this.riderView = true;
				this.keepNextObstacleInView = true;
				break;
			case CameraPresetTypes.Game:
				this.angleHorizontal = DEFAULT_ANGLE_HORIZONTAL - 0;
				this.angleVertical = DEFAULT_ANGLE_VERTICAL;
				this.distance = 16.1f;
				this.rotateWithTarget = false;
				this.altitude = DEFAULT_ALTITUDE;
				this.horizontalOffset = 0;
				this.riderView = false;
				this.keepNextObstacleInView = true;
				break;
			case CameraPresetTypes.Auto:
				this.angleHorizontal = DEFAULT_ANGLE_HORIZONTAL;
				this.angleVertical = CameraAngleVerticalForAutoMode;
				this.distance = CameraDistanceForAutoMode;
				this.rotateWithTarget = false;
				this.altitude = DEFAULT_ALTITUDE;
				this.horizontalOffset = 0;
				this.riderView = false;
				this.keepNextObstacleInView = false;
				break;
			case CameraPresetTypes.SideDn:
				this.angleVertical = 0;
				this.angleHorizontal = 90.0f + 10.0f;
				this.rotateWithTarget = true;
				// SideDn sits at distance 14 - 6 = 8, Side and SideUp at 14 - 5 = 9.
				this.distance = DEFAULT_DISTANCE - 6;
				this.altitude = DEFAULT_ALTITUDE;
				this.horizontalOffset = 0;
				this.riderView = false;
				this.keepNextObstacleInView = false;
				break;
			case CameraPresetTypes.Side:
				this.angleHorizontal = 90.0f + 10.0f;
				this.angleVertical = DEFAULT_ANGLE_VERTICAL;
				this.rotateWithTarget = true;
				this.distance = DEFAULT_DISTANCE - 5;
				this.altitude = DEFAULT_ALTITUDE;
				this.horizontalOffset = 0;
				this.riderView = false;
				this.keepNextObstacleInView = false;
				break;
			case CameraPresetTypes.SideUp:
				this.angleHorizontal = 90.0f + 10.0f;
				this.angleVertical = DEFAULT_ANGLE_VERTICAL + 6.0f;
				this.rotateWithTarget = true;
				this.distance = DEFAULT_DISTANCE - 5;
				this.altitude = 2.2f;
				this.horizontalOffset = 0;
				this.riderView = false;
				this.keepNextObstacleInView = false;
				break;
			case CameraPresetTypes.SideRightDn:
				this.angleVertical = 0;
				this.angleHorizontal = 90.0f - 190.0f;
				this.rotateWithTarget = true;
				this.distance = DEFAULT_DISTANCE - 6;
				this.altitude = DEFAULT_ALTITUDE;
				this.horizontalOffset = 0;
				this.riderView = false;
				this.keepNextObstacleInView = false;
				break;
			case CameraPresetTypes.SideRight:
				this.angleHorizontal = 90.0f - 190.0f;
				this.angleVertical = DEFAULT_ANGLE_VERTICAL;
				this.rotateWithTarget = true;
				this.distance = DEFAULT_DISTANCE - 5;
				this.altitude = DEFAULT_ALTITUDE;
				this.horizontalOffset = 0;
				this.riderView = false;
				this.keepNextObstacleInView = false;
				break;
			case CameraPresetTypes.SideRightUp:
				this.angleHorizontal = 90.0f - 190.0f;
				this.angleVertical = DEFAULT_ANGLE_VERTICAL + 6.0f;
				this.rotateWithTarget = true;
				this.distance = DEFAULT_DISTANCE - 5;
				this.altitude = 2.2f;
				this.horizontalOffset = 0;
				this.riderView = false;
				this.keepNextObstacleInView = false;
				break;
			case CameraPresetTypes.FrontDn:
				this.angleHorizontal = 90.0f + 70.0f;
				this.angleVertical = 0;
				this.altitude = 0.7f;
				this.rotateWithTarget = true;
				this.distance = DEFAULT_DISTANCE - 4.5f;
				this.altitude = DEFAULT_ALTITUDE;
				this.horizontalOffset = 0;
				this.riderView = false;
				this.keepNextObstacleInView = false;
				break;
			case CameraPresetTypes.Front:
				this.angleHorizontal = 90.0f + 70.0f;
				this.angleVertical = DEFAULT_ANGLE_VERTICAL;
				this.rotateWithTarget = true;
				this.distance = DEFAULT_ANGLE_VERTICAL;
				this.altitude = DEFAULT_ALTITUDE;
				this.horizontalOffset = 0;
				this.riderView = false;
				this.keepNextObstacleInView = false;
				break;
			case CameraPresetTypes.FrontUp:
				this.angleHorizontal = 90.0f + 70.0f;
				this.angleVertical = DEFAULT_ANGLE_VERTICAL;
				this.rotateWithTarget = true;
				this.distance = DEFAULT_ANGLE_VERTICAL;
				this.altitude = 2.2f;
				this.horizontalOffset = 0;
				this.riderView = false;
				this.keepNextObstacleInView = false;
				break;
			case CameraPresetTypes.BackDn:
				this.angleHorizontal = 90.0f - 80.0f;
				this.angleVertical = 0;
				this.altitude = 1.4f;
				this.rotateWithTarget = true;
				this.distance = DEFAULT_DISTANCE - 5;
				this.altitude = DEFAULT_ALTITUDE;
				this.horizontalOffset = 0;
				this.keepNextObstacleInView = false;
				break;
			case CameraPresetTypes.Back:
				this.angleHorizontal = 90.0f - 80.0f;
				this.angleVertical = 20.0f;
				this.rotateWithTarget = true;
				this.distance = DEFAULT_ANGLE_VERTICAL;
				this.altitude = DEFAULT_ALTITUDE;
				this.horizontalOffset = 0;
				this.riderView = false;
				this.keepNextObstacleInView = false;
				break;
			case CameraPresetTypes.BackUp:
				this.angleHorizontal = 90.0f - 80.0f;
				this.angleVertical = 20.0f + 6.0f;
				this.rotateWithTarget = true;
				this.distance = DEFAULT_ANGLE_VERTICAL;
				this.altitude = 2.2f;
				this.horizontalOffset = 0;
				this.riderView = false;
				this.keepNextObstacleInView = false;
				break;
			// These keep whatever the fields already hold, which after the typed constructor are
			// the declared defaults.
			case CameraPresetTypes.Custom:
			case CameraPresetTypes.Route:
				break;
			default:
				break;
		}
	}
	
	/// <summary>
	/// Random.value lies in [0, 1] inclusive, so r is 0, 1 or 2 with near-equal odds, except a
	/// value of exactly 1.0, which gives 3 and falls through to FrontDn.
	/// </summary>
	public static CameraPresetTypes GetRandomJumpingCameraPreset() {
		var r = (int)(UnityEngine.Random.value * 3);
		var n = r;
		switch (n) {
			case 0:
				return CameraPresetTypes.FrontDn;
			case 1:
				return CameraPresetTypes.Side;
			case 2:
				return CameraPresetTypes.Front;
		}
		return CameraPresetTypes.FrontDn;
	}
	
	/// <summary>
	/// Horse, Wolf and any unlisted type get Auto; only Human gets BackDn.
	/// </summary>
	public static CameraPresetTypes DefaultCameraPresetForAnimalType(AnimalTypes type) {
		switch (type) {
			case AnimalTypes.Horse:
				return CameraPresetTypes.Auto;
			case AnimalTypes.Wolf:
				return CameraPresetTypes.Auto;
			case AnimalTypes.Human:
				return CameraPresetTypes.BackDn;
		}
		return CameraPresetTypes.Auto;
	}

	/// <summary>
	/// True for the Rider type, or for a preset of any type with riderView set.
	/// </summary>
	public bool IsRiderHelmetPreset {
		get {
			return this.type == CameraPresetTypes.Rider || this.riderView;
		}
	}
	
	/// <summary>
	/// Lists type, both angles, altitude and distance; the offset and flags are left out.
	/// </summary>
	public override string ToString()
	{
		return string.Format("[CameraPreset:{0} angleHorizontal={1}, angleVertical={2}, altitude={3}, distance={4}]", this.type.ToString(), this.angleHorizontal, this.angleVertical, this.altitude, this.distance);
	}
}
