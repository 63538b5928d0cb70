/*
 * Stops the test server so that an update loses its connection, then checks the lost-connection
 * screen and its retry button. The screen's objects are built by hand once the LostConnection
 * scene is active; a retry while the server is down brings the button back, and one after
 * Server.Start sends a single init and reaches home.
 */
using DorvaDex;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ConnectionTests
{
	[Fact]
	public void LostConnection_ShowsTheScreenAndItsRetryReachesHomeOnceTheServerAnswers()
	{
		GameHost.Boot();
		try
		{
			GameHost.Server.Stop();
			Managers.Initialization.UpdateGame();
			GameHost.RunUntil(() => SceneManager.GetActiveScene().name == "LostConnection", "the lost-connection screen was not loaded");
			ConnectionLostSceneController screen = LoadLostConnectionScene();
			GameHost.Run(2);
			Assert.Equal("Oops... Server Connection Lost", screen.MessageText.text);
			Assert.False(AbstractManagers.IsReady);
			Assert.True(screen.RetryButton.activeSelf);

			screen.OnRetry();
			// The button hides during the retry and, with the server still down, shows again.
			GameHost.RunUntil(() => !screen.RetryButton.activeSelf, "no retry");
			GameHost.RunUntil(() => screen.RetryButton.activeSelf, "the retry button did not come back while the server is down");

			GameHost.Server.Start();
			// Counted before the retry so exactly one further init can be checked.
			int inits = GameHost.Sent("init");
			screen.OnRetry();
			GameHost.RunUntil(() => BootScene.AtHome && AbstractManagers.IsReady, "home not reached after the retry");
			Assert.Equal(inits + 1, GameHost.Sent("init"));
		}
		finally
		{
			// Restarting in finally leaves a running server for later tests even when an assertion
			// fails.
			GameHost.Server.Start();
		}
	}

	// The scene's object as the engine creates it on load; its inspector references are empty objects under it.
	static ConnectionLostSceneController LoadLostConnectionScene()
	{
		GameObject root = new GameObject("ConnectionLost");
		root.SetActive(false);
		ConnectionLostSceneController screen = root.AddComponent<ConnectionLostSceneController>();
		screen.MessageText = Child(root, "MessageText").AddComponent<TextMeshPro>();
		screen.RetryText = Child(root, "RetryText").AddComponent<TextMeshPro>();
		screen.RetryButton = Child(root, "RetryButton");
		screen.RetryButtonTexts = new[] { Child(screen.RetryButton, "Label").AddComponent<TextMeshPro>() };
		root.SetActive(true);
		return screen;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform);
		return child;
	}
}
