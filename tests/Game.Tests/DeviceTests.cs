/*
 * Covers analytics events, the reminders scheduled around pause, resume and quit, and asset-bundle
 * loading. Lifecycle messages go through EngineLoop.Broadcast, and scheduled reminders are read
 * back from EtceteraAndroid.ScheduledNotifications. ResearchEndsAt pushes a research task into the
 * game through DispatchAPIResponse and reschedules, and AssertFiresIn compares a reminder's delay
 * with the expected seconds, shifted out of the night when asked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DorvaDex;
using DorvaDex.Data;
using UnityEngine;
using Xunit;

public class DeviceTests
{
	[Fact]
	public void LogCortexEvent_SendsRecordEventWithItsFieldsInBothFormsAndTheCommonFields()
	{
		GameHost.Boot();
		var form = RecordEvent(() => Managers.Analytics.logCortexEvent("tutorial", "0", "5"));
		// Fields given as separate arguments arrive under category, sub_category and item_id.
		Assert.Equal(new[] { "tutorial", "0", "5" }, new[] { form["category"], form["sub_category"], form["item_id"] });
		Assert.Equal(Managers.Authentication.UserID, form["user_id"]);

		form = RecordEvent(() => Managers.Analytics.logCortexEvent("app_event", new Hashtable { { "focus", "1" } }));
		Assert.Equal(new[] { "app_event", "1" }, new[] { form["category"], form["focus"] });
		// each start registers the common fields once more, so a form may carry several copies
		foreach (var f in new[] { form, GameHost.Server.LastForm("init") })
			Assert.Equal(new[] { "1", "Droid" }, new[] { f["client_version"], f["platform"] }.SelectMany(v => v.Split(',')).Distinct());
	}

	[Fact]
	public void PauseSchedulesTheRemindersResumeCancelsThemAndQuitSchedulesThemAgain()
	{
		GameHost.Boot();
		EngineLoop.Broadcast("OnApplicationPause", true);
		// Pause schedules the three reminders in this order; resume cancels them all and quit
		// schedules three again.
		Assert.Equal(new[] { "Research Complete!", "Stamina Recharged!", "Come back, please!" }, EtceteraAndroid.ScheduledNotifications.Select(n => n.title));
		EngineLoop.Broadcast("OnApplicationPause", false);
		Assert.Empty(EtceteraAndroid.ScheduledNotifications);
		EngineLoop.Broadcast("OnApplicationQuit");
		Assert.Equal(3, EtceteraAndroid.ScheduledNotifications.Count);
	}

	[Fact]
	public void ScheduleOnPauseNotifications_FireWhenResearchStaminaAndEnergyAreDone()
	{
		GameHost.Boot();
		Managers.Notification.ScheduleOnPauseNotifications();
		// Expected delays: research in 3000 s, stamina in 600 + 600 × 4 = 3000 s, and the return
		// reminder after a week, 604800 s.
		AssertFiresIn("Research Complete!", 3000);
		AssertFiresIn("Stamina Recharged!", 600 + 600 * 4);
		AssertFiresIn("Come back, please!", 7 * 24 * 3600);

		// research has its own setting: with the energy and stamina reminders off it still comes
		Managers.Player.EnergyNotifSetting = false;
		Managers.Notification.ScheduleOnPauseNotifications();
		AssertFiresIn("Research Complete!", 3000);
		Assert.DoesNotContain(EtceteraAndroid.ScheduledNotifications, n => n.title == "Stamina Recharged!");
		Managers.Player.EnergyNotifSetting = true;

		// without research the energy reminder comes, at least two hours away (20 of 30 energy back at 300 s each is 3000 s)
		Managers.Player.ResearchNotifSetting = false;
		Managers.Notification.ScheduleOnPauseNotifications();
		Assert.DoesNotContain(EtceteraAndroid.ScheduledNotifications, n => n.title == "Research Complete!");
		AssertFiresIn("Energy Recharged!", 7200);
	}

	[Fact]
	public void ScheduleOnPauseNotifications_MovesFireTimesBetween1And6AmTo6Am()
	{
		GameHost.Boot();
		DateTime tomorrow = DateTime.Today.AddDays(1);
		// A research ending at 2:30 tomorrow fires at 6:00 instead, one ending at 6:30 fires at
		// 6:30; night is off because the expected times are already final.
		ResearchEndsAt(tomorrow.AddHours(2.5));
		AssertFiresIn("Research Complete!", (long)(tomorrow.AddHours(6) - DateTime.Now).TotalSeconds, false);
		ResearchEndsAt(tomorrow.AddHours(6.5));
		AssertFiresIn("Research Complete!", (long)(tomorrow.AddHours(6.5) - DateTime.Now).TotalSeconds, false);
	}

	[Fact]
	public void Pause_SchedulesResearchCompleteForAResearchWhoseTaskIndexIsNotItsSlot()
	{
		GameHost.Boot();
		// Task index 12 sits in slot 2; the reminder still fires in an hour and names the
		// research.
		ResearchEndsAt(DateTime.Now.AddHours(1), 12, 2);
		EngineLoop.Broadcast("OnApplicationPause", true);
		AssertFiresIn("Research Complete!", 3600);
		Assert.StartsWith("Your Bramble + Thistle research is complete!", EtceteraAndroid.ScheduledNotifications.Single(n => n.title == "Research Complete!").subtitle);
	}

	[Fact]
	public void AssetBundles_LoadFromTheAssetUrlThroughTheWWWManager()
	{
		GameHost.Boot();
		Synodex.AssetBundleManager assets = Managers.Assets;
		// the device's download cache outlives a launch: a cached bundle is not precached again
		GameHost.RunUntil(() => assets.isBundleCached(1) && assets.isBundleCached(2), "bundles not precached");
		// Precached bundles are cached but not loaded, and bundle 99 is not loaded either.
		Assert.False(assets.isBundleLoaded(2));
		Assert.False(assets.isBundleLoaded(99));

		bool? loadedAtCallback = null;
		// Asking for a sprite from bundle 3 starts a load: WaitForLoading yields while it runs,
		// the callback sees the bundle already loaded, the download is cached under the asset URL
		// at version 1, and afterwards WaitForLoading ends at once.
		Managers.Sprite.LoadSprite("hero", 3, s => loadedAtCallback = assets.isBundleLoaded(3));
		Assert.True(assets.isLoadingInProgress);
		Assert.True(assets.WaitForLoading().MoveNext());
		GameHost.RunUntil(() => loadedAtCallback != null, "no sprite callback");
		Assert.True(loadedAtCallback);
		Assert.True(Caching.IsVersionCached(AppInfo.AssetUrl + "bundle3.unity3d", 1));
		Assert.False(assets.WaitForLoading().MoveNext());
	}

	static Dictionary<string, string> RecordEvent(Action log)
	{
		int sent = GameHost.Sent("recordEvent");
		log();
		GameHost.RunUntil(() => GameHost.Sent("recordEvent") > sent, "no recordEvent");
		return GameHost.Server.LastForm("recordEvent");
	}

	static void ResearchEndsAt(DateTime end, int taskIndex = 1, int slot = 1)
	{
		// end_time is in game seconds: the current game time plus the wall-clock distance to end.
		long endTime = AbstractManagers.GameTime.seconds + (long)(end - DateTime.Now).TotalSeconds;
		AbstractManagers.DispatchAPIResponse(new JSONObject("{\"user_tasks\": [{\"task_type\": 1, \"task_index\": " + taskIndex + ", \"slot_index\": " + slot + ", \"task_id_1\": 3, \"task_id_2\": 4, \"end_time\": " + endTime + "}]}"));
		Managers.Notification.ScheduleOnPauseNotifications();
	}

	// A reminder's delay, moved to 6:00 when it would fire between 1:00 and 6:00 local time (night = true).
	static void AssertFiresIn(string title, long seconds, bool night = true)
	{
		DateTime at = DateTime.Now.AddSeconds(seconds);
		// Example: a delay landing at 3:15 becomes the seconds until 6:00 that day.
		if (night && at.Hour >= 1 && at.Hour < 6) seconds = (long)(at.Date.AddHours(6) - DateTime.Now).TotalSeconds;
		// The window allows a few seconds of drift between scheduling and this check.
		Assert.InRange(EtceteraAndroid.ScheduledNotifications.Single(n => n.title == title).secondsFromNow, seconds - 3, seconds + 1);
	}
}
