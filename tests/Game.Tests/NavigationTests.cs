using UnityEngine;
using Xunit;

[Collection("Engine")]
public class NavigationTests
{
	[Fact]
	public void MenuObjectAddsTheCurrentNodesMenuScriptToGame()
	{
		Engine.StartScene("MainMenu");
		new GameObject("Game");
		new GameObject("Menu").AddComponent<NavigationControllerScript>();

		PlayerLoop.RunFrames(3);

		GameObject game = GameObject.Find("Game");
		System.Type menuType = MenuNavigationPath.NavigationPath.currentNode.Value.menuScriptType;
		Assert.Equal(typeof(ShowJumpingMainMenuScript), menuType);
		Assert.NotNull(game.GetComponent(menuType));
	}
}
