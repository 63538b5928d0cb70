/*
 * Tests the game's framework on a booted game. An update reply must reach the player, item and
 * deck managers before INITIAL_DATA_UPDATED is broadcast, and a failed reply must still reach its
 * callback and show its message. A restart must start managers after those they need and signal
 * readiness once. Navigation must refuse a second request while a screen loads, and a lost
 * connection must shut every manager down. JSON parsing must fill defaults, turn keyed objects
 * into lists and read numeric strings.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaDex;
using UnityEngine;
using Xunit;

// The game's own framework: the manager registry, the service plumbing and the JSON data classes.
public class FrameworkTests
{
	[Fact]
	public void UpdateReply_ReachesTheManagersBeforeItsCallbackGetsTheParsedResponse()
	{
		GameHost.Boot();
		InitResponse last = Managers.Initialization.LastResponse;
		ServiceUserData userData = Managers.Player.UserData;
		var items = Managers.Items.UserItems;
		var inventory = Managers.Deck.Inventory;
		bool managersHadIt = false;
		// Compares against references captured before the refresh, so this is true only if every
		// manager had already swapped in new data when the broadcast fired.
		Callback onUpdated = () => managersHadIt = Managers.Player.UserData != userData && Managers.Items.UserItems != items && Managers.Deck.Inventory != inventory;
		Messenger.AddListener("INITIAL_DATA_UPDATED", onUpdated);
		// As PlayerManager asks for a refresh.
		Managers.Player.StartCoroutine(Managers.Initialization.ForceRefresh());
		// A changed LastResponse marks the update reply as handled. The listener is removed right
		// after, so later boots don't trigger it.
		GameHost.RunUntil(() => Managers.Initialization.LastResponse != last, "no update reply");
		Messenger.RemoveListener("INITIAL_DATA_UPDATED", onUpdated);
		Assert.True(managersHadIt);
		Assert.Equal(5, Managers.Initialization.LastResponse.StoreItems.Count);
		// The player's numeric user id must match the authentication manager's string id.
		Assert.Equal(Managers.Authentication.UserID, Managers.Player.UserData.UserID.ToString());
	}

	[Fact]
	public void FailedReply_StillReachesTheCallbackWithItsMessage()
	{
		GameHost.Boot();
		// The test server does not know user 999, so the reply carries Result false and an error
		// message.
		GetUserProfileResponse r = GameHost.Call<GetUserProfileResponse>(cb => Managers.Player.GetPlayerProfile(999, cb));
		Assert.False(r.Response.Result);
		Assert.Equal("Unknown target_user_id: 999", r.Response.ResultMessage);
		Assert.Null(r.UserData);
		// The failure must show a message popup with the same text and log no exception on the
		// way.
		Assert.Contains(Object.FindObjectsOfType<MessagePopup>(), p => p.Message.text == r.Response.ResultMessage);
		Assert.Equal(0, UnityEngine.Debug.ExceptionCount);
	}

	[Fact]
	public void Start_StartsEachManagerAfterWhatItNeedsAndBroadcastsReadyOnce()
	{
		GameHost.Boot();
		string oldUser = Managers.Authentication.UserID;
		int ready = 0;
		// What each manager that announces its Startup found started at that moment.
		var dataAt = new Dictionary<string, TManagerStatus>();
		var authenticationAt = new Dictionary<string, TManagerStatus>();
		Callback onReady = () => ready++;
		_MessengerCallbacks.Callback<string> onLoading = e => { dataAt[e] = AbstractManagers.Data.Status; authenticationAt[e] = Managers.Authentication.Status; };
		Messenger.AddListener("MANAGERS_BECAME_READY", onReady);
		Messenger<string>.AddListener("LOADING_EVENT", onLoading);
		// Dropping the credentials before the restart forces a new account, which the last two
		// asserts check through the changed user id and the init form.
		Managers.Authentication.ResetCredentials();
		Startup.RestartGame();
		GameHost.RunUntil(() => BootScene.AtHome && AbstractManagers.IsReady, "home not reached again");
		// The extra frames give a second MANAGERS_BECAME_READY time to fire, so a count of one
		// means it was sent once.
		GameHost.Run(20);
		Messenger.RemoveListener("MANAGERS_BECAME_READY", onReady);
		Messenger<string>.RemoveListener("LOADING_EVENT", onLoading);
		Assert.Equal(1, ready);
		Assert.Equal(TManagerStatus.Started, dataAt["Loading cards..."]);
		Assert.Equal(TManagerStatus.Started, dataAt["Loading combo data..."]);
		Assert.Equal(TManagerStatus.Started, authenticationAt["Getting user data..."]);
		Assert.NotEqual(oldUser, Managers.Authentication.UserID);
		Assert.Equal(Managers.Authentication.UserID, GameHost.Server.LastForm("init")["user_id"]);
	}

	[Fact]
	public void NavigateTo_ARequestRefusedWhileAScreenLoadsLeavesThatScreenCurrent()
	{
		GameHost.Boot();
		Assert.True(Managers.Screen.NavigateTo(TScreen.Shop));
		// Refused because the Shop screen is still loading, and the refused request must not
		// replace it.
		Assert.False(Managers.Screen.NavigateTo(TScreen.Research));
		GameHost.RunUntil(() => Managers.Screen.CurrentScreen != TScreen.Home, "no screen change");
		Assert.Equal(TScreen.Shop, Managers.Screen.CurrentScreen);
		// The last loaded scene is the shop's, so the refused Research load never ran.
		Assert.Equal("ShopScreen", EngineLoop.LoadedScenes.Last());
	}

	[Fact]
	public void LostConnection_ShowsItsScreenAndForceShutdownStopsEveryManager()
	{
		GameHost.Boot();
		// With the server stopped the refresh fails, which brings up the LostConnection scene.
		GameHost.Server.Stop();
		Managers.Player.Refresh();
		GameHost.RunUntil(() => EngineLoop.LoadedScenes.Last() == "LostConnection", "lost connection screen not shown");
		int shutdowns = 0;
		Callback onShutdown = () => shutdowns++;
		Messenger.AddListener("MANAGERS_SHUTDOWN", onShutdown);
		// As the lost connection screen does when it starts.
		AbstractManagers.ForceShutdown();
		Messenger.RemoveListener("MANAGERS_SHUTDOWN", onShutdown);
		Assert.Equal(1, shutdowns);
		Assert.False(AbstractManagers.IsReady);
		// Every MonoBehaviour that is a manager must be in the Shutdown state afterwards.
		Assert.All(Object.FindObjectsOfType<MonoBehaviour>().OfType<IManager>(), m => Assert.Equal(TManagerStatus.Shutdown, m.Status));
	}

	[Fact]
	public void PlayerProfile_MissingKeysTakeTheirDefaults()
	{
		GameHost.Boot();
		GetUserProfileResponse r = GameHost.Call<GetUserProfileResponse>(cb => Managers.Player.GetPlayerProfile(3001, cb));
		// Pins the values read for user 3001, including those the data classes supply when the
		// reply leaves a key out.
		Assert.Equal(3001, r.UserData.UserID);
		Assert.Equal(20, r.UserData.Level);
		Assert.Equal(1, r.UserData.ArenaLevel);
		Assert.Equal(60, r.UserData.EnergyRechargeTime);
		Assert.Equal(0, r.PVPData.NextLevelPoints);
	}

	[Fact]
	public void InitReply_KeyedObjectsBecomeListsKeyedByTheirNames()
	{
		GameHost.Boot();
		// card_recycle_values {"3": {..., "4": 12}} and player_levels {"3": {"xp": 100}}: keyed by rarity and level.
		Assert.Equal(12, Managers.Card.GetCardRecycleValue(3, 4));
		Assert.Equal(100, Managers.Player.LevelBaseXP(3));
	}

	[Fact]
	public void ResearchReply_TaskIndexSentAsTextIsReadAsANumber()
	{
		GameHost.Boot();
		// researchCombo's new task carries "task_index": "12".
		GameHost.Call<ResearchComboResponse>(cb => Managers.Combo.StartResearch(1, 2, 2, cb));
		// The text "12" must arrive as the integer 12 on the task in slot 2.
		Assert.Equal(12, Managers.Player.taskData.Single(t => t.Slot == 2).Index);
	}
}
