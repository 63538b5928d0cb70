/*
 * Shows the current event's name and a countdown, and hides itself once the event has no time
 * left. Start reads the event from Managers.Events and seeds the countdown in whole seconds;
 * Update then ticks it down using frame time. The display shows days when more than one day
 * remains and an HH:MM:SS clock otherwise.
 */
using UnityEngine;

using TMPro;
using System;


using CardBabies.Data;

public class LTEButton : MonoBehaviour
{
    public TextMeshPro EventNameText;
    public TextMeshPro TimeRemainingText;

    private int eventTimeRemaining;
    private float elapsedTime;

    private Action _OnTap;

    private ServiceEventData _event;
    private int _eventCampaignID;

    void Start()
    {

        _event = Managers.Events.CurrentEvent;
        // The name comes from the event's first campaign; with no event or no campaigns, the ID
        // falls back to 0.
        _eventCampaignID = (_event != null && _event.Campaigns.Count > 0) ? _event.Campaigns[0] : 0;

        if (_event && Managers.Events.EventTimeLeft(_event.EventID) > 0)
        {
            gameObject.SetActive(true);

            Campaign eventCampaign = Managers.Mission.GetCampaign(_eventCampaignID);
            if (EventNameText != null && eventCampaign != null)
            {
                EventNameText.text = eventCampaign.Name;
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

    void Update()
    {
        if(eventTimeRemaining > 0)
        {
            elapsedTime += Time.deltaTime;
            if(elapsedTime > 1)
            {
                eventTimeRemaining--;
                // Subtracting one second instead of resetting to zero keeps the leftover fraction,
                // so small frame overruns do not build up into drift.
                elapsedTime--;
                if(eventTimeRemaining > 0)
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
        string timeText = string.Empty;
        // For example, 200000 seconds gives "2 Days Left", while 3725 seconds gives "Time Left:
        // 01:02:05".
        if(eventTimeRemaining > (24*3600))
        {
            int numDays = Mathf.FloorToInt(eventTimeRemaining/(24*3600));
            timeText = string.Format("{0} Day{1} Left", numDays, (numDays==1?string.Empty:"s"));
        }
        else
        {
            TimeSpan t = TimeSpan.FromSeconds(eventTimeRemaining);
            timeText = "Time Left: " + string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);
        }

        TimeRemainingText.text = timeText;
    }

    public void SetOnTap(Action onTap)
    {
        _OnTap = onTap;
    }

    public void OnTap()
    {
        if(_OnTap != null)
        {
            _OnTap();
        }
    }
}
