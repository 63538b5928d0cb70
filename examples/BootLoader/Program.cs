using System;
using UnityEngine;

// dotnet run --project examples/BootLoader: boots the game on the engine stand-in until its home screen.
public static class Program
{
	public static int Main()
	{
		using (GameServer server = BootScene.StartServer())
		{
			BootScene.Load();
			bool home = BootScene.RunUntilHome();
			Console.WriteLine("scenes loaded: " + string.Join(", ", EngineLoop.LoadedScenes));
			Console.WriteLine("server calls: " + string.Join(", ", server.Requests));
			Console.WriteLine("exceptions logged: " + UnityEngine.Debug.ExceptionCount);
			Console.WriteLine(home ? "reached the home screen" : "did not reach the home screen");
			return home ? 0 : 1;
		}
	}
}
