using System;
using UnityEngine;

// dotnet run --project examples/BootLoader: boots the game on the engine stand-in until its home screen.
public static class Program
{
	public static int Main()
	{
		Messenger<string>.AddListener("LOADING_EVENT", text => Console.WriteLine("LOADING_EVENT: " + text));
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("scene loaded: " + scene.name);
		using (GameServer server = BootScene.StartServer())
		{
			BootScene.Load();
			bool home = BootScene.RunUntilHome();
			Console.WriteLine("server calls: " + string.Join(", ", server.Requests));
			Console.WriteLine("exceptions logged: " + UnityEngine.Debug.ExceptionCount);
			Console.WriteLine(home ? "reached the home screen" : "did not reach the home screen");
			return home ? 0 : 1;
		}
	}
}
