/// <summary>
/// Lists the control schemes. GameControlsUtils turns each scheme into a localized title and into
/// flags saying whether jump, direction and speed input are enabled. Jump comes in two kinds,
/// simple and immediate, which IsJumpControlEnabled merges.
/// </summary>
public enum GameControlsType{
	NoControls, JumpControls, SpeedAndJumpControls, SpeedAndDirectionControls, SpeedDirectionAndJumpControls, JumpControlsAdvanced, AllControls,
	SpeedControls,
	Nothing, Free
}

public class GameControlsUtils {
	public static string GetTitleString(GameControlsType type){
		
		// Nothing and Free match no case, so GetText receives null for them.
		string titleString = null;
		
		switch(type){
		case GameControlsType.NoControls:
			titleString="Auto (No Controls)";
			break;
		case GameControlsType.JumpControls:
			titleString="Jump";
			break;
		case GameControlsType.SpeedAndJumpControls:
			titleString="Speed and Jump";
			break;
		case GameControlsType.SpeedAndDirectionControls:
			titleString="Speed and Direction (Advanced)";
			break;
		case GameControlsType.SpeedDirectionAndJumpControls:
			titleString="Speed, Direction and Jump (Advanced)";
			break;
		case GameControlsType.JumpControlsAdvanced:
			titleString="Jump Immediately (Hard)";
			break;
		case GameControlsType.AllControls:
			titleString="All Controls (Impossible)";
			break;
		case GameControlsType.SpeedControls:
			titleString="Speed";
			break;
		}
        return TextManager.GetText(titleString);
	}
	public static bool IsImmediatelyJumpControls(GameControlsType type){
		return (type == GameControlsType.AllControls || type == GameControlsType.JumpControlsAdvanced);
	}
	public static bool IsSimpleJumpControls(GameControlsType type){
		return (type == GameControlsType.JumpControls || type == GameControlsType.SpeedAndJumpControls || type == GameControlsType.SpeedDirectionAndJumpControls);
	}
	/// <summary>
	/// Worked cases: AllControls enables immediate jump, direction and speed.
	/// SpeedDirectionAndJumpControls enables simple jump, direction and speed. NoControls, Nothing
	/// and Free enable none.
	/// </summary>
	public static bool IsJumpControlEnabled(GameControlsType type){
		return IsSimpleJumpControls(type) || IsImmediatelyJumpControls(type);
	}
	public static bool IsDirectionControlEnabled(GameControlsType type){
		return type == GameControlsType.AllControls || type == GameControlsType.SpeedAndDirectionControls || type == GameControlsType.SpeedDirectionAndJumpControls;
	}
	public static bool IsSpeedControlEnabled(GameControlsType type){
		return type == GameControlsType.AllControls || type == GameControlsType.SpeedAndDirectionControls || type == GameControlsType.SpeedAndJumpControls || type == GameControlsType.SpeedDirectionAndJumpControls || type == GameControlsType.SpeedControls;
	}
}
