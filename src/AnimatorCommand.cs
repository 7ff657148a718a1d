/// <summary>
/// The value is the animator's "Command" integer; None stops the command.
/// </summary>
public enum AnimatorCommand {
	None,
	Jump,
	JumpingAfterJumping,
	JumpRefuse,
	Fall,
	Kick,
	Rear,
	Roll,
	TurnBack,
	Graze,
	Drink,
	Scratching,
	Dig,
	Shake,
	Look,
	Smile,
	ShowsTeeth,
	Neigh,
	Tail
}
