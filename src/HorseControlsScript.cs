/*
 * Maps the shared control inputs onto horse actions and names the horse control textures. Speed
 * and direction go straight to ab.SetSpeedAndRotation. The point command and the six directional
 * action commands are sent by SendMessage to same-named methods on this GameObject's scripts.
 */
using UnityEngine;

public class HorseControlsScript : ControlsScript
{
    public override string CONTROLS_SPEED_TEXTURE_NAME
    {
        get
        {
            return "HorseControlsSpeed";
        }
    }
    public override string CONTROLS_DIRECTION_TEXTURE_NAME
    {
        get
        {
            return "HorseControlsDirection";
        }
    }
    public override string CONTROLS_ACTION_TEXTURE_NAME
    {
        get
        {
            return "HorseControlsAction";
        }
    }

    protected override void OnSpeedAndDirectionCommand(SpeedAndRotation spdRot)
    {
        ab.SetSpeedAndRotation(spdRot);
    }

    protected override void OnPointCommand(Vector3 point)
    {
        // SendMessage calls GoToPoint on every script of this GameObject that defines it, and by
        // default logs an error if none does.
        SendMessage("GoToPoint", point);
    }

    protected override void OnUpCommand(ActionParams actionParams)
    {
        SendMessage("Jump", actionParams);
    }

    protected override void OnUpLeftCommand(ActionParams actionParams)
    {
        SendMessage("Rear", actionParams);
    }

    protected override void OnUpRightCommand(ActionParams actionParams)
    {
        SendMessage("Kick", actionParams);
    }

    protected override void OnDownCommand(ActionParams actionParams)
    {
        SendMessage("Roll", actionParams);
    }

    protected override void OnDownLeftCommand(ActionParams actionParams)
    {
        SendMessage("Graze", actionParams);
    }

    protected override void OnDownRightCommand(ActionParams actionParams)
    {
        SendMessage("Look", actionParams);
    }
}
