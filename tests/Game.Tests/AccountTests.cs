using System;
using DorvaDex;
using DorvaDex.Data;
using UnityEngine;
using Xunit;
using static TestPrefabs;

// The account jobs after the start: refresh, options, name and age, reset, profile and version.
public partial class AccountTests
{
	[Fact]
	public void Refresh_ForceRefreshAndUpdateGameSendUpdateAndPlayerRefreshSendsGetUserData()
	{
		GameHost.Boot();
		int updated = 0;
		Callback counter = () => updated++;
		Messenger.AddListener("INITIAL_DATA_UPDATED", counter);
		try
		{
			// Kept so the test can show that ForceRefresh replaced the init reply with a new
			// object rather than editing the old one.
			InitResponse boot = Managers.Initialization.LastResponse;
			Managers.Player.StartCoroutine(Managers.Initialization.ForceRefresh());
			GameHost.RunUntil(() => updated == 1, "INITIAL_DATA_UPDATED not broadcast");
			Assert.NotSame(boot, Managers.Initialization.LastResponse);
			Managers.Initialization.UpdateGame();
			// The target of 2 counts every update sent since boot. The Refresh test below shows
			// that boot sends none, so both ForceRefresh and UpdateGame have to contribute.
			GameHost.RunUntil(() => GameHost.Sent("update") == 2, "update not sent");
			// The reference is compared, not the contents, so the check passes only when Refresh
			// installs a new user data object.
			ServiceUserData before = Managers.Player.UserData;
			Managers.Player.Refresh();
			GameHost.RunUntil(() => Managers.Player.UserData != before, "user data not refreshed");
			Assert.Equal(1, GameHost.Sent("getUserData"));
		}
		finally { Messenger.RemoveListener("INITIAL_DATA_UPDATED", counter); }
	}

	[Fact]
	public void Refresh_SendsUpdateOnlyOnceMoreThanUpdateSecondsHavePassed()
	{
		GameHost.Boot();
		InitializationManager init = Managers.Initialization;
		// Right after boot, less than UpdateSeconds has passed, so this Refresh must send nothing
		// in the next five frames.
		init.Refresh();
		GameHost.Run(5);
		Assert.Equal(0, GameHost.Sent("update"));
		// Moves the clock to exactly UpdateSeconds since the last update, which the next assert
		// confirms.
		Wait(init.UpdateSeconds - init.SecondsSinceLastUpdate);
		Assert.Equal(init.UpdateSeconds, init.SecondsSinceLastUpdate);
		// Reaching exactly the limit is not enough: the elapsed time must be strictly greater
		// before update is sent.
		init.Refresh();
		GameHost.Run(5);
		Assert.Equal(0, GameHost.Sent("update"));
		// One more second takes the elapsed time past the limit.
		Wait(1);
		init.Refresh();
		// Two calls in the same frame must produce a single update; the five extra frames below
		// rule out a late second one.
		init.Refresh();
		GameHost.RunUntil(() => GameHost.Sent("update") == 1, "update not sent");
		GameHost.Run(5);
		Assert.Equal(1, GameHost.Sent("update"));
	}

	[Fact]
	public void Options_EachSettingSendsItsFlagAndReadsBack()
	{
		GameHost.Boot();
		OptionsPopup popup = OpenOptions();
		// Turning a setting off sends 0 and turning one on sends 1, sent as the string form of the
		// number.
		Flag(() => popup.MusicButton.IsOn = false, "music", 0);
		Flag(() => popup.SoundButton.IsOn = false, "sound", 0);
		Flag(() => popup.VfxButton.IsOn = false, "high_quality_vfx", 0);
		Flag(() => popup.AutoPlayButton.IsOn = true, "autopilot", 1);
		Flag(() => popup.AutoComboButton.IsOn = true, "autocombo", 1);
		Flag(() => popup.AutoDeckButton.IsOn = true, "autodeck", 1);
		// Selecting index 2 of the speed group is expected to send speed 4, not the index itself.
		Flag(() => popup.BattleSpeedGroup.SelectedIndex = 2, "speed", 4);
		// Reads each setting back from the player manager to show that the popup changed local
		// state as well as sending flags.
		PlayerManager p = Managers.Player;
		Assert.Equal(new object[] { false, false, false, true, true, true, 4 },
			new object[] { p.MusicSetting, p.SoundSetting, p.VfxSetting, p.AutoPilotSetting, p.AutoComboSetting, p.AutoDeckSetting, p.CombatSpeedSetting });
	}

	[Fact]
	public void Options_ShowTheVfxFlagTheUserDataCarries()
	{
		GameHost.Boot();
		// As a later session's reply brings the flag a player turned off before.
		AbstractManagers.DispatchAPIResponse(new JSONObject("{\"user_data\": {\"user_id\": 1, \"flags\": {\"high_quality_vfx\": 0}}}"));
		Assert.False(OpenOptions().VfxButton.IsOn);
	}

	[Fact]
	public void Options_ReopenedPopupShowsTheSavedSettingsAndSendsNoFlag()
	{
		GameHost.Boot();
		OptionsPopup popup = OpenOptions();
		Flag(() => popup.MusicButton.IsOn = false, "music", 0);
		Flag(() => popup.BattleSpeedGroup.SelectedIndex = 2, "speed", 4);
		// Taken after both changes, so any flag the hide/show cycle sends would raise the count.
		int sent = GameHost.Sent("setUserFlag");
		popup.Hide();
		GameHost.RunUntil(() => popup.State == Popup.TState.Hidden, "options not hidden");
		popup.Show();
		GameHost.RunUntil(() => popup.State == Popup.TState.Visible, "options not shown again");
		Assert.False(popup.MusicButton.IsOn);
		Assert.Equal(2, popup.BattleSpeedGroup.SelectedIndex);
		// The reopened popup shows the saved values without sending them again.
		Assert.Equal(sent, GameHost.Sent("setUserFlag"));
	}

	[Fact]
	public void PlayerNameAndAge_SendSetUserNameAndSetAgeAndKeepBoth()
	{
		GameHost.Boot();
		Managers.Player.PlayerName = "Hazel Nut";
		GameHost.RunUntil(() => GameHost.Sent("setUserName") == 1, "setUserName not sent");
		Assert.Equal("Hazel Nut", GameHost.Server.LastForm("setUserName")["name"]);
		Assert.Equal("Hazel Nut", Managers.Player.PlayerName);
		// The prefab needs an age input field before Init, because OnAcceptAction reads the age
		// from it.
		COPPACompliancePopup coppa = Managers.Popup.Load<COPPACompliancePopup>(Prefab<COPPACompliancePopup>(p => p.AgeInputField = Part<tk2dUITextInput>(p, "Age"))).Init();
		coppa.Show();
		GameHost.RunUntil(() => coppa.State == Popup.TState.Visible, "age popup not shown");
		coppa.AgeInputField.Text = "30";
		coppa.OnAcceptAction();
		GameHost.RunUntil(() => GameHost.Sent("setAge") == 1, "setAge not sent");
		Assert.Equal("30", GameHost.Server.LastForm("setAge")["age"]);
		// GetInt's default of 0 makes the check fail if the key was never written, and 30 is
		// stored as an int although it was sent as a string.
		Assert.Equal(30, PlayerPrefs.GetInt("user_age", 0));
	}

	[Fact]
	public void ResetCredentials_TheRestartedGameCreatesANewAccount()
	{
		GameHost.Boot();
		string user = Managers.Authentication.UserID;
		Managers.Authentication.ResetCredentials();
		Startup.RestartGame();
		// Waits first for the shutdown to clear IsReady, so the next wait cannot pass on the state
		// left from the first boot.
		GameHost.RunUntil(() => !AbstractManagers.IsReady, "not restarted");
		GameHost.RunUntil(() => BootScene.AtHome && AbstractManagers.IsReady, "home not reached again");
		// The restarted game asks for an account with an empty user id, which is how a new account
		// is requested after the reset.
		Assert.Equal("", GameHost.Server.LastForm("getUserAccount")["user_id"]);
		Assert.NotEqual(user, Managers.Authentication.UserID);
		Assert.NotEqual("", Managers.Authentication.UserID);
		Assert.Equal(Managers.Authentication.UserID, GameHost.Server.LastForm("init")["user_id"]);
		// The new id is a numeric string, and the player manager holds the same number as an int.
		Assert.Equal(int.Parse(Managers.Authentication.UserID), Managers.Player.UserID);
	}

	[Fact]
	public void GetPlayerProfile_ParsesTheProfileAskedFor()
	{
		GameHost.Boot();
		int me = Managers.Player.UserID;
		GetUserProfileResponse r = GameHost.Call<GetUserProfileResponse>(cb => Managers.Player.GetPlayerProfile(2001, cb));
		Assert.Equal("2001", GameHost.Server.LastForm("getUserProfile")["target_user_id"]);
		Assert.Equal(2001, r.UserData.UserID);
		Assert.Equal("Rival Rita", r.UserData.Name);
		Assert.Equal(12, r.PVPData.WinCount);
		Assert.Equal(1002, r.CommanderData.CardID);
		Assert.Null(r.GuildData);
		// Loading another user's profile must not overwrite the local player's id.
		Assert.Equal(me, Managers.Player.UserID);
	}

	[Fact]
	public void GetVersion_StoresTheVersionBeforeBroadcastingVersionUpdated()
	{
		GameHost.Boot();
		string seen = null;
		// Reads Version while the broadcast is being handled, so a value of "2" shows that the
		// version was stored before the broadcast went out.
		Callback listener = () => seen = Managers.Initialization.Version;
		Messenger.AddListener("VERSION_UPDATED", listener);
		try
		{
			Managers.Initialization.GetVersion();
			GameHost.RunUntil(() => seen != null, "VERSION_UPDATED not broadcast");
		}
		finally { Messenger.RemoveListener("VERSION_UPDATED", listener); }
		Assert.Equal(1, GameHost.Sent("getVersionNumber"));
		Assert.Equal("2", seen);
	}

	// Advances the frame clock by whole seconds in one frame.
	static void Wait(float seconds)
	{
		float step = EngineLoop.Step;
		EngineLoop.Step = seconds;
		// The finally restores the usual step even if Run throws, so later frames are not
		// stretched.
		try { GameHost.Run(1); } finally { EngineLoop.Step = step; }
	}

	// Runs a change and checks the setUserFlag it sends.
	static void Flag(Action change, string flag, int value)
	{
		// Counting before the change lets the wait require exactly one new setUserFlag.
		int sent = GameHost.Sent("setUserFlag");
		change();
		GameHost.RunUntil(() => GameHost.Sent("setUserFlag") == sent + 1, flag + " not sent");
		Assert.Equal(flag, GameHost.Server.LastForm("setUserFlag")["flag"]);
		Assert.Equal(value.ToString(), GameHost.Server.LastForm("setUserFlag")["value"]);
	}

	// The options popup as the home screen opens it, from a prefab with the popup's inspector references.
	static OptionsPopup OpenOptions()
	{
		GameObject prefab = Prefab<OptionsPopup>(p =>
		{
			p.MusicButton = Part<tk2dUIToggleButton>(p, "Music"); p.SoundButton = Part<tk2dUIToggleButton>(p, "Sound");
			p.VfxButton = Part<tk2dUIToggleButton>(p, "Vfx"); p.AutoPlayButton = Part<tk2dUIToggleButton>(p, "AutoPlay");
			p.AutoComboButton = Part<tk2dUIToggleButton>(p, "AutoCombo"); p.AutoDeckButton = Part<tk2dUIToggleButton>(p, "AutoDeck");
			p.ResearchNotif = Part<tk2dUIToggleButton>(p, "ResearchNotif"); p.EnergyNotif = Part<tk2dUIToggleButton>(p, "EnergyNotif");
			p.BattleSpeedGroup = Part<tk2dUIToggleButtonGroup>(p, "BattleSpeed");
			p.BattleSpeedButtons = new[] { Part<tk2dUIItem>(p, "Slow"), Part<tk2dUIItem>(p, "Normal"), Part<tk2dUIItem>(p, "Fast") };
			p.DebugPanel = Part<Transform>(p, "DebugPanel").gameObject;
		});
		// DontDestroyOnHide keeps the object after Hide, which the reopen test depends on.
		OptionsPopup popup = Managers.Popup.Load<OptionsPopup>(prefab).Init(false);
		popup.DontDestroyOnHide = true;
		popup.Show();
		GameHost.RunUntil(() => popup.State == Popup.TState.Visible, "options not shown");
		return popup;
	}
}
