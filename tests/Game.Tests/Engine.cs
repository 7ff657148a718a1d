using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The engine stand-in is one static world: each test starts a fresh scene in its own data folder.
/// </summary>
public static class Engine
{
	public static string StartScene(string sceneName)
	{
		string data = Path.Combine(Path.GetTempPath(), "game-tests", System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		Application.persistentDataPath = data;
		UnityEngine.Random.seed = 1;
		PlayerLoop.LoadFirstScene(sceneName);
		return data;
	}
}
