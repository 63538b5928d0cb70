using System;
using System.Collections.Generic;
using UnityEngine;
using DorvaDex;
using static DorvaDex.AbstractManagers;
using CardBabies.Data;

/// Manager for handling application notifications, such as power up recharges
[AddComponentMenu("Tyrant/Managers/Notification Manager")]
public class NotificationManager : GameManager
{
	/// Method to startup the notification management, cancelling and resetting any existing persistant notifications
	public override void Startup()
	{
		// clear out any outstanding notifications
		CancelAll();

		// CancelAll runs before the status flips to Started, so reminders left from a previous run
		// are cleared before any new ones can be scheduled.
		_status = TManagerStatus.Started;
	}

	/// Method to shutddown this notification management
	public override void Shutdown()
	{
		_status = TManagerStatus.Shutdown;
	}

	/// Method that takes a time for a notification and adjusts it so that it will not fire between the hours of 1am and 6am local
	private long AdjustNotificationTime(long notifTime)
	{
		if(notifTime > 0)  //only need to adjust if there's time until the notification...
		{
			// notifTime is a delay in seconds from now, so the fire time is rebuilt as a local
			// DateTime to test its hour.
			var date = DateTime.Now.AddSeconds(notifTime);
			if(date.Hour >= 1 && date.Hour < 6)  //Don't ding people between 1am and 6am
			{
				// The fire time moves to 6:00 on that same calendar day; for example a 2:30 fire
				// time becomes 6:00, three and a half hours later.
				date = new DateTime(date.Year, date.Month, date.Day, 6, 0, 0);
				// The shifted time is converted back into a delay measured from now, since the
				// scheduler takes seconds.
				notifTime = (long)(date - DateTime.Now).TotalSeconds;
			}
		}
		return notifTime;
	}

	///Schedule all notifications that should happen on app close
	public void ScheduleOnPauseNotifications()
	{
		//Cancel any notifications we've set previously. (don't want to see MULTIPLE notifications for the same event)
		CancelAll();

		if(Managers.Player.Status == TManagerStatus.Offline) // Don't do anything if we're offline (in-dev)
		{
			return;
		}

		long delayTime = 0;
		string key = null;
		string title = null; 
		string message = null;
				
		// delayTime is always 0 here, so only the research setting decides whether this block
		// runs.
		if(delayTime == 0 && Managers.Player.ResearchNotifSetting)
		{
			Dictionary<int, Combo> researched = Managers.Combo.GetResearchedCombos();
			foreach(int slot in researched.Keys)
			{
				int timeLeft = Managers.Combo.GetResearchTimeLeft(slot);
				// A timeLeft below the current delayTime is skipped, so the longest remaining
				// research sets the notification and its card names.
				if(timeLeft < delayTime)
				{
					continue;
				}
				key = "Research";
				delayTime = timeLeft;
				title = "Research Complete!";
				message = string.Format("Your {0} + {1} research is complete! Come back now to see what you've discovered!",Managers.Card.getCardName(researched[slot].comboCard1ID), Managers.Card.getCardName(researched[slot].comboCard2ID));
			}
		}

		// Energy is considered only when no research delay was found, so at most one of research
		// or energy is scheduled under this key.
		if(delayTime == 0 && Managers.Player.Energy < Managers.Player.MaxEnergy)
		{
			key = "Energy";
			// The current unit's remaining time plus one full recharge per further missing unit;
			// with 3 of 5 energy, 100s left and 600s per unit this is 100 + 600 * 1 = 700s.
			delayTime = Managers.Player.EnergyRechargeTimeLeft + (Managers.Player.EnergyRechargeTime * (Managers.Player.MaxEnergy - Managers.Player.Energy - 1));
			title = "Energy Recharged!";
			message = "Your energy is fully recharged. Come back to battle!";

			//space out the energy notifications
			if(delayTime < 7200) //7200s = 2 hours
			{
				delayTime = 7200;					
			}
		}
		
		// A research delay is already gated by its own setting, so only an energy delay also
		// needs the energy setting on here.
		if(delayTime > 0 && (key == "Research" || Managers.Player.EnergyNotifSetting))  //if > 0, we've found a result... set the notification!!!
		{
			delayTime = AdjustNotificationTime(delayTime);
			ScheduleNotification(key, delayTime, title, message);
		}
				
		// Stamina is gated by the energy setting and is scheduled independently of the research or
		// energy notification above.
		if(Managers.Player.Stamina < Managers.Player.MaxStamina && Managers.Player.EnergyNotifSetting)
		{
			key = "Stamina";
			delayTime = Managers.Player.StaminaRechargeTimeLeft + (Managers.Player.StaminaRechargeTime * (Managers.Player.MaxStamina - Managers.Player.Stamina - 1));
			title = "Stamina Recharged!";
			message = string.Format("Your stamina has recharged, {0}. Battle now to prove yourself in Arena!", Managers.Player.PlayerName);

			delayTime = AdjustNotificationTime(delayTime);
			ScheduleNotification(key, delayTime, title, message);
		}
					
		// user still not playing? give'm a nudge in a week
		key = "ComeBack";
		// 604800 seconds, which is seven days.
		delayTime = 7 * 24 * 60 * 60;
		title = "Come back, please!";
		message = string.Format("Hey {0}, come back and save the day!", Managers.Player.PlayerName);
		delayTime = AdjustNotificationTime(delayTime);
		ScheduleNotification(key, delayTime, title, message);
	}
	
	/// Cancel all scheduled notifications
	public void CancelAll()
    {
		// The index is a comma-terminated list of keys, so splitting leaves a trailing empty
		// entry, which is passed to CancelNotification like any other key.
		var notifications = PlayerPrefs.GetString("notifications", string.Empty).Split(new char[] {','});
		foreach (var key in notifications)
        {
            CancelNotification(key);
        }
		
		/* Tell the plugin to clear out notifications */
		EtceteraAndroid.cancelAllNotifications();
	}

	/// Cancel this particular notification
	public void CancelNotification(string key)
	{
		string storageKey = "notification." + key;
		if(PlayerPrefs.HasKey(storageKey))
		{
			int notificationID = PlayerPrefs.GetInt(storageKey);
			PlayerPrefs.DeleteKey(storageKey);

			string notifications = PlayerPrefs.GetString("notifications", string.Empty);
			// Removing key plus its comma keeps the list in the same comma-terminated form that
			// ScheduleNotification appends.
			notifications = notifications.Replace(key + ",", string.Empty);
			PlayerPrefs.SetString("notifications", notifications);
			/* Tell the plugin to cancel the notification */
			EtceteraAndroid.cancelNotification(notificationID);
		}
	}

	/// Schedule a notification with an identifier of key to arrive in secondsTime seconds with these message
	public void ScheduleNotification(string key, long triggerTime, string title, string message)
	{
		// A negative delay schedules nothing and leaves any earlier notification with this key in
		// place; a zero delay is still scheduled.
		if(triggerTime < 0)
		{
			return;
		}

		// Cancelling first replaces an existing notification with the same key and keeps the key
		// from appearing twice in the index.
		CancelNotification(key);
		
		/* Store the key so we can find it later */
		string storageKey = "notification." + key;

		/* Tell the plugin to schedule the notification */
		int id = EtceteraAndroid.scheduleNotification(
			triggerTime, title, message, null, null, "small_status", "large_status", -1
		);

		/* If it was scheduled we will get a valid id (> 0) - store it */
		if(id > 0)
		{
			// The key is recorded only when the plugin returns a positive id, so a failed schedule
			// is never cancelled later by key.
			PlayerPrefs.SetInt(storageKey, id);
			string notifications = PlayerPrefs.GetString("notifications", string.Empty);
			notifications = notifications + key + ",";
			PlayerPrefs.SetString("notifications", notifications);
		}
		
		updateBadgeNumbers();
	}

	private void updateBadgeNumbers()
	{
	}
}
