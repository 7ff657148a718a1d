extern alias server;

using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

/// <summary>
/// The game server stand-in on a free loopback port, for the tests of online screens: each test makes one and disposes it.
/// </summary>
public sealed class Online : IDisposable
{
	readonly server::GameServer.Server gameServer;

	public Online()
	{
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		gameServer = server::GameServer.Server.Start(port);
	}

	public void Dispose()
	{
		gameServer.Stop();
	}

	/// <summary>Points the game at the server, signed out.</summary>
	public void Connect()
	{
		ApiClient.ServerUrl = gameServer.Url;
		ApiClient.Token = null;
	}

	/// <summary>Leaves the player's account in Settings, as Settings → Create Account (CreateAccountScript) does.</summary>
	public static void SetAccount(string name)
	{
		Settings.AppSettings.Win8PlayerDisplayName = name;
		Settings.AppSettings.Win8PlayerEmail = name.ToLowerInvariant() + "@example.com";
		Settings.AppSettings.Win8PlayerPinCode = "1234";
	}

	/// <summary>Runs frames until the condition holds, giving the server a moment each frame.</summary>
	public static bool Wait(Func<bool> condition, int maxFrames = 3000)
	{
		return Engine.RunUntilInRealTime(condition, maxFrames);
	}

	public static bool Shown(string text)
	{
		return Wait(() => Engine.Shows(text));
	}
}
