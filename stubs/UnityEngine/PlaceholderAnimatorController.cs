// Stand-in for an animal's animator controller (missing art, like the placeholder models): the layers and states the
// Animator stand-in plays. The body layer is in a gait by Speed (km/h); a Command (the game's AnimatorCommand value)
// or the Tail flag puts its layer in the paired state for ActionSeconds, then back. No blend trees, no clips.
namespace UnityEngine
{
	public sealed class PlaceholderAnimatorController : RuntimeAnimatorController
	{
		internal const float CycleSeconds = 1f;
		internal const float ActionSeconds = 1f;

		internal static readonly string[] layers = { "Body&Feet Layer", "Tail Layer", "Neck Layer", "Head Layer" };

		// The body layer's gaits: the first whose speed limit is above Speed (a horse's walk, trot and canter limits; idle
		// below half its idle limit, where the game counts a horse as standing, so a walk held at the idle limit stays one).
		static readonly (float below, string state)[] s_Gaits =
		{
			(0f, "WalkBackLeft"), (1f, "Idle"), (5.5f, "WalkLeft"), (12f, "Trot"), (20f, "Canter"), (float.MaxValue, "GallopLeft")
		};

		// Command value → layer and state (None enters nothing).
		static readonly (int layer, string state)[] s_Commands =
		{
			(0, null), (0, "Jumping"), (0, "JumpingAfterJumping"), (0, "JumpRefuse"), (0, "Fall"), (0, "Kick"), (0, "Rear"),
			(0, "Roll"), (0, "TurnBack"), (0, "Graze"), (0, "Drink"), (0, "Scratching"), (0, "Digging"), (0, "Shake"),
			(2, "Look Around"), (3, "Smile"), (3, "Show Teeth"), (3, "Neigh"), (1, "MoveTail")
		};

		internal static int Gait(float speed)
		{
			int i = 0;
			while (i < s_Gaits.Length - 1 && speed >= s_Gaits[i].below)
				i++;
			return State(0, s_Gaits[i].state);
		}

		// The state a command (or the Tail flag, on the tail layer) puts this layer in; 0 for none.
		internal static int Action(int layer, int command, bool tail)
		{
			if (layer == 1 && tail)
				command = s_Commands.Length - 1;
			return command > 0 && command < s_Commands.Length && s_Commands[command].layer == layer ? State(layer, s_Commands[command].state) : 0;
		}

		internal static bool IsAction(int layer, int stateHash)
		{
			for (int command = 1; command < s_Commands.Length; command++)
				if (stateHash != 0 && Action(layer, command, false) == stateHash)
					return true;
			return false;
		}

		static int State(int layer, string state)
		{
			return Animator.StringToHash(layers[layer] + "." + state);
		}
	}
}
