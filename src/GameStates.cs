/// <summary>
/// States of a game controller, in the order they are reached; a state is applied only when it
/// orders after the last one. Loading is 1 so that the first SetGameState(Loading) also orders
/// after the default.
/// </summary>
public enum GameStates {
	Loading = 1,
	Loaded,
	CreateHerd,
	BeforePrepareGame,
	PrepareGame,
	BeforePlay,
	StartGame,
	Play,
	EndGame,
	GameIsOver,
	GameControllerDestroyed
}
