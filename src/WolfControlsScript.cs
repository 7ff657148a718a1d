/*
 * Gives the wolf its control textures and forwards movement and point commands by SendMessage to
 * SetSpeedAndRotation and GoToPoint. Of the six action commands only down-right does anything,
 * sending Look; the others have empty bodies.
 */
using UnityEngine;

public class WolfControlsScript : ControlsScript
{
    public override string CONTROLS_SPEED_TEXTURE_NAME
    {
        get
        {
            return "WolfControlsSpeed";
        }
    }
    public override string CONTROLS_DIRECTION_TEXTURE_NAME
    {
        get
        {
            return "WolfControlsDirection";
        }
    }
    public override string CONTROLS_ACTION_TEXTURE_NAME
    {
        get
        {
            return "WolfControlsAction";
        }
    }

    protected override void OnSpeedAndDirectionCommand(SpeedAndRotation spdRot)
    {
        SendMessage("SetSpeedAndRotation", spdRot);
    }

    protected override void OnPointCommand(Vector3 point)
    {
        SendMessage("GoToPoint", point);
    }

    protected override void OnUpCommand(ActionParams actionParams)
    {
    }

    protected override void OnUpLeftCommand(ActionParams actionParams)
    {
    }

    protected override void OnUpRightCommand(ActionParams actionParams)
    {
    }

    protected override void OnDownCommand(ActionParams actionParams)
    {
    }

    protected override void OnDownLeftCommand(ActionParams actionParams)
    {
    }

    protected override void OnDownRightCommand(ActionParams actionParams)
    {
        SendMessage("Look", actionParams);
    }
}
