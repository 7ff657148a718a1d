/// <summary>
/// Mutable speed and rotation pair handed to the controls' movement handlers.
/// </summary>
public class SpeedAndRotation
{
    public float Speed;
    public float Rotation;
}
