using System;
using UnityEngine;

/// <summary>
/// Controls settings.
/// </summary>
[Serializable]
public class ControlsSettings : Settings
{
    /// <summary>
    /// Gets or sets a value indicating whether this movement and action controls are switched 
    /// on the primary screen and on the polygon screen. Default is <c>true</c>.
    /// </summary>
    public bool SwitchActionAndDirectionControls;
    
    /// <summary>
    /// Computer key for running up and to the left.
    /// </summary>
    public KeyCode UpLeftKey = KeyCode.W;
    
    /// <summary>
    /// Computer key for running up.
    /// </summary>
    public KeyCode UpKey = KeyCode.E;
    
    /// <summary>
    /// Computer key for running up and to the right.
    /// </summary>
    public KeyCode UpRightKey = KeyCode.R;
    
    /// <summary>
    /// Computer key for running down and to the left.
    /// </summary>
    public KeyCode DownLeftKey = KeyCode.Z;
    
    /// <summary>
    /// Computer key for running down.
    /// </summary>
    public KeyCode DownKey = KeyCode.X;
    
    /// <summary>
    /// Computer key for running down and to the right.
    /// </summary>
    public KeyCode DownRightKey = KeyCode.C;
    
    /// <summary>
    /// Computer key for turning back.
    /// </summary>
    public KeyCode TurnBackKey = KeyCode.B;

    /// <summary>
    /// Computer key for digging (performing a bow).
    /// </summary>
    public KeyCode DigKey = KeyCode.D;
    
    /// <summary>
    /// Computer key for displaying teeth.
    /// </summary>
    public KeyCode ShowTeethKey = KeyCode.T;
    
    /// <summary>
    /// Computer key for smiling.
    /// </summary>
    public KeyCode SmileKey = KeyCode.S;
    
    /// <summary>
    /// Computer key for tail action.
    /// </summary>
    public KeyCode TailKey = KeyCode.A;
    
    /// <summary>
    /// Computer key for drinking.
    /// </summary>
    public KeyCode DrinkKey = KeyCode.K;
    
    /// <summary>
    /// Computer key for scratching.
    /// </summary>
    public KeyCode ScratchingKey = KeyCode.G;

    /// <summary>
    /// Computer key for shaking head.
    /// </summary>
    public KeyCode ShakeKey = KeyCode.H;
    
    /// <summary>
    /// Computer key for lowering speed.
    /// </summary>
    public KeyCode SpeedLeft = KeyCode.LeftArrow;
    
    /// <summary>
    /// Computer key for setting forward speed.
    /// </summary>
    public KeyCode SpeedForward = KeyCode.UpArrow;
    
    /// <summary>
    /// Computer key for increasing speed.
    /// </summary>
    public KeyCode SpeedRight = KeyCode.RightArrow;
    

    /// <summary>
    /// Opacity of control buttons, between zero and one.
    /// </summary>
    public float Opacity = 1f;
    
    /// <summary>
    /// Scale factor for control buttons.
    /// </summary>
    public float Scale = 1.25f;
    
    /// <summary>
    /// Initializes a new instance of the <see cref="ControlsSettings"/> class.
    /// </summary>
    public ControlsSettings()
    {
        // The constructor makes the switched layout the default, so the field's false default is
        // never used on a new instance.
        SwitchActionAndDirectionControls = true;
        // Desktop gets more transparent buttons (0.7) than other device types (0.9); this replaces
        // the field initializer's value of 1.
        Opacity = SystemInfo.deviceType == DeviceType.Desktop ? 0.7f : 0.9f;
    }
}
