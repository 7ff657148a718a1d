/*
 * Gives the human character its control textures and command handling. Movement is forwarded by
 * SendMessage after the speed is lowered. Each of the three upward actions spawns an apple, carrot
 * or pear through the terrain's FoodField and sends it to AttachGameObject, while the point and
 * downward commands do nothing.
 */
using UnityEngine;

public class HumanControlsScript : ControlsScript
{
    public override string CONTROLS_SPEED_TEXTURE_NAME
    {
        get
        {
            return "HumanControlsSpeed";
        }
    }
    public override string CONTROLS_DIRECTION_TEXTURE_NAME
    {
        get
        {
            return "HumanControlsDirection";
        }
    }
    public override string CONTROLS_ACTION_TEXTURE_NAME
    {
        get
        {
            return "HumanControlsAction";
        }
    }

    protected override void OnSpeedAndDirectionCommand(SpeedAndRotation spdRot)
    {
        // SpeedAndRotation is a class, so the caller's object sees this change too.
        spdRot.Speed -= 15; // Humans run faster with 15;
        SendMessage("SetSpeedAndRotation", spdRot);
    }

    protected override void OnPointCommand(Vector3 point)
    {
    }

    protected override void OnUpCommand(ActionParams actionParams)
    {
        // Vector3.zero goes through AddFoodItem's terrain sampling, so the item starts at the
        // terrain height at world x = 0, z = 0 before it is attached.
        GameObject appleGameObject = GetFoodField().AddFoodItem(FoodItemTypes.Apple, Vector3.zero);
        SendMessage("AttachGameObject", appleGameObject);
    }

    protected override void OnUpLeftCommand(ActionParams actionParams)
    {
        GameObject carrotGameObject = GetFoodField().AddFoodItem(FoodItemTypes.Carrot, Vector3.zero);
        SendMessage("AttachGameObject", carrotGameObject);
    }

    protected override void OnUpRightCommand(ActionParams actionParams)
    {
        GameObject pearGameObject = GetFoodField().AddFoodItem(FoodItemTypes.Pear, Vector3.zero);
        SendMessage("AttachGameObject", pearGameObject);
    }

    protected override void OnDownCommand(ActionParams actionParams)
    {
    }

    protected override void OnDownLeftCommand(ActionParams actionParams)
    {
    }

    protected override void OnDownRightCommand(ActionParams actionParams)
    {
    }

    private FoodField GetFoodField()
    {
        // Looked up from the active terrain on each call.
        return Terrain.activeTerrain.GetComponent<FoodField>();
    }
}
