using System;
using System.Linq;
using DorvaDex;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Boots the game through the start's own code, once per test, on a clean engine stand-in.
public static class GameHost
{
	public static GameServer Server { get { return BootScene.Server; } }

	public static void Boot(bool newAccount = true)
	{
		if (newAccount && Managers.Authentication) Managers.Authentication.ResetCredentials();
		Shutdown();
		if (newAccount) PlayerPrefs.DeleteAll();
		BootScene.StartServer();
		_from = Server.Requests.Count;
		BootScene.Load();
		Assert.True(EngineLoop.RunUntil(() => BootScene.AtHome && AbstractManagers.IsReady, 3000), "the home screen was not reached");
		Run(20);
	}

	public static void Shutdown()
	{
		foreach (Managers m in Resources.FindObjectsOfTypeAll<Managers>()) m.DestroyAllManagers();
		EngineLoop.Reset();
	}

	public static void Run(int frames)
	{
		for (int i = 0; i < frames; i++) EngineLoop.Frame();
	}

	public static void RunUntil(Func<bool> condition, string what)
	{
		Assert.True(EngineLoop.RunUntil(condition, 600), what);
	}

	// Runs a manager call that answers through a callback and returns the response.
	public static T Call<T>(Action<Action<T>> call) where T : class
	{
		T response = null;
		bool done = false;
		call(r => { response = r; done = true; });
		RunUntil(() => done, "no reply");
		return response;
	}

	static int _from;

	// How often the message was sent since this test's boot.
	public static int Sent(string message)
	{
		return Server.Requests.Skip(_from).Count(m => m == message);
	}
}
