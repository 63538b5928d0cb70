/*
 * Boots the game to the home scene and checks startup end to end. It then restarts the game to
 * show that a returning player reuses the stored credentials.
 */
using System.Linq;
using DorvaDex;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void Start_ReachesHomeWithEveryManagerStarted()
	{
		GameHost.Boot();
		Assert.Equal("HomeScreen", EngineLoop.LoadedScenes.Last());
		Assert.Equal(0, UnityEngine.Debug.ExceptionCount);
		// Every MonoBehaviour implementing IManager must report Started.
		Assert.All(Object.FindObjectsOfType<MonoBehaviour>().OfType<IManager>(), m => Assert.Equal(TManagerStatus.Started, m.Status));
		Assert.Contains("init", GameHost.Server.Requests);
	}

	[Fact]
	public void SecondStart_SendsStoredCredentialsAndGetsNoNewAccount()
	{
		GameHost.Boot();
		string user = Managers.Authentication.UserID;
		string password = Managers.Authentication.Password;
		int accounts = GameHost.Sent("getUserAccount");
		Startup.RestartGame();
		// The restart is awaited in two phases, leaving ready and then reaching home; waiting only
		// for ready could pass before the restart began.
		GameHost.RunUntil(() => !AbstractManagers.IsReady, "not restarted");
		GameHost.RunUntil(() => BootScene.AtHome && AbstractManagers.IsReady, "home not reached again");
		Assert.Equal(user, Managers.Authentication.UserID);
		Assert.Equal(password, Managers.Authentication.Password);
		Assert.Equal(user, GameHost.Server.LastForm("init")["user_id"]);
		Assert.Equal(password, GameHost.Server.LastForm("init")["password"]);
		// Exactly one more getUserAccount, sent with the same user id, shows the existing account
		// was fetched rather than a new one made.
		Assert.Equal(accounts + 1, GameHost.Sent("getUserAccount"));
		Assert.Equal(user, GameHost.Server.LastForm("getUserAccount")["user_id"]);
	}
}
