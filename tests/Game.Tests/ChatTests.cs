using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The chat button's private conversations, and the player's profile from the name at the top left: Show Jumping
/// players on the game server stand-in, each in a data folder of its own.
/// </summary>
[Collection("Engine")]
public class ChatTests : IDisposable
{
	readonly Online online = new Online();

	public void Dispose()
	{
		Engine.StopApp();
		online.Dispose();
	}

	/// <summary>Starts Show Jumping with the player's account and opens Competitions → News, a web screen, which
	/// signs in.</summary>
	void SignInAs(string name)
	{
		Engine.StartApp("show-jumping");
		online.Connect();
		Online.SetAccount(name);
		Click("GUI/CompetitionsButton");
		Click("News");
		Assert.True(Online.Shown(name));
	}

	/// <summary>The chat button, and the chat terms, which a player accepts once.</summary>
	static void OpenChats()
	{
		Click("Chats");
		Click("I ACCEPT");
	}

	static void Click(string text)
	{
		Assert.True(Online.Shown(text), text);
		Assert.True(GUIRecorder.ClickNext(text));
		Online.Wait(() => false, 5);
	}

	static void ClickRow(string label)
	{
		Assert.True(Online.Shown(label), label);
		Engine.ClickRow(label);
	}

	static void Send(string message)
	{
		Assert.True(Online.Shown("Send"));
		Engine.Type(Engine.Find("TextField", ""), message);
		Click("Send");
	}

	[Fact]
	public void TwoPlayersTalkInAPrivateConversation()
	{
		SignInAs("Bert");

		SignInAs("Anna");
		OpenChats();
		ClickRow("New Chat");
		ClickRow("Bert");
		Click("Chat");
		Send("Hello Bert");
		Assert.True(Online.Shown("Anna: Hello Bert"));

		SignInAs("Bert");
		OpenChats();
		ClickRow("Hi");
		Assert.True(Online.Shown("Anna: Hello Bert"));
		Send("Hello Anna");
		Assert.True(Online.Shown("Bert: Hello Anna"));
	}

	[Fact]
	public void ThePlayersNameOpensTheProfileWithTheTeamsAndTheirScreens()
	{
		SignInAs("Anna");
		Assert.True(GUIRecorder.ClickNext(GUIRecorder.Controls.ToList().FindIndex(c => c.Kind == "Button" && c.Rect.position == Vector2.zero)));
		Assert.True(Online.Shown("You are not member of any team"));
		Assert.Contains(GUIRecorder.Controls, c => c.Text.StartsWith("Playing since "));
		Click("Create Team");
		foreach (string text in new[] { "Red Riders", "We jump" })
		{
			Engine.Type(Engine.Find("TextField", ""), text);
			Click("Next");
		}
		Click("Create Team!");
		Click("Done");
		Assert.True(Online.Shown("You are owner of Red Riders"));
		Click("Manage (owner)");
		Assert.True(Online.Shown("Change manager (Anna)"));
	}
}
