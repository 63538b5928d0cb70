/*
 * Shows the current event's first campaign name and a countdown, and hides itself when there is no
 * event or its time runs out. Start reads the remaining seconds once. After that, Update counts
 * them down locally and does not query again.
 */
using UnityEngine;
using System;
using TMPro;
using DorvaDex;

public class EventButton : MonoBehaviour 
{
    public TextMeshProUGUI EventNameText;
    public TextMeshProUGUI TimeRemainingText;

    private int eventTimeRemaining = 0;

    Action _OnTap;

    ServiceEventData _event;
    int _eventCampaignID;

    #region unity
    private void Start()
    {
        _event = Managers.Events.CurrentEvent;
        // Only the first campaign of the event is shown, so an event needs at least one campaign.
        _eventCampaignID = _event != null ? _event.Campaigns[0] : 0;

        if (_event && Managers.Events.EventTimeLeft(_event.EventID) > 0)
        {
            gameObject.SetActive(true);
            CardBabies.Data.Campaign campaign = Managers.Mission.GetCampaign(_eventCampaignID);
			if(EventNameText != null)
			{
				EventNameText.text = campaign.Name;
			}
            eventTimeRemaining = Managers.Events.EventTimeLeft(_event.EventID);
            showTimeRemaining();
        }
        else
        {
            gameObject.SetActive(false);
            eventTimeRemaining = 0;
        }

        elapsedTime = 0;
    }

    private float elapsedTime = 0f;
    private void Update()
    {
        if (eventTimeRemaining > 0)
        {
            elapsedTime += Time.deltaTime;
            // Whole seconds are taken off one at a time. The fraction left over is kept in
            // elapsedTime, so the countdown does not drift.
            if (elapsedTime > 1.0f)
            {
                eventTimeRemaining--;
                elapsedTime--;
                if (eventTimeRemaining > 0)
                {
                    showTimeRemaining();
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
                
        }
    }

    void showTimeRemaining()
    {
        string str = string.Empty;
        // More than a day shows whole days, so 90000 seconds is "1 Day Left". Otherwise the time
        // is shown as a clock, so 3725 is "Time Left: 01:02:05".
        if (eventTimeRemaining > 86400)
        {
            int days = Mathf.FloorToInt(eventTimeRemaining / 86400);
            str = string.Format("{0} Day{1} Left", days, days == 1 ? string.Empty : "s");
        }
        else
        {
            TimeSpan ts = TimeSpan.FromSeconds(eventTimeRemaining);
            str = "Time Left: " + string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
        }
        TimeRemainingText.text = str;
    }
    #endregion

    #region event handlers
    public void SetOnTap(Action onTap)
    {
        _OnTap = onTap;
    }

    public void OnTap()
    {
        if (_OnTap != null)
        {
            _OnTap();
        }
    }
    #endregion
}
