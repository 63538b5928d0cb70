/*
 * Loads the game's initial data from the server at startup, reloads it when it has gone stale, and
 * reports lifecycle and session events to analytics. Every server reply goes through ProcessData,
 * which keeps the last response and the version string. _lastLocalUpdateTime drives the staleness
 * check behind Refresh. _startTime is shared by Refresh, the pause and quit handlers and
 * OnInitialDataLoaded to time loads, sessions and background spells. HandleNewSession counts
 * sessions in PlayerPrefs.
 */
using System;
using UnityEngine;
using System.Collections;

[AddComponentMenu("Tyrant/Managers/Initialization Manager")]
public class InitializationManager : GameManager
{
    protected string _version;

    protected float _lastLocalUpdateTime;
    /// <summary>
    /// Staleness threshold in seconds for NeedsUpdate; Refresh does nothing until more than this
    /// has passed.
    /// </summary>
    public int UpdateSeconds = 3600; // 1 hour

    public InitResponse LastResponse { get; set; }
    public GetVersionResponse LastVersionResponse { get; set; }

    public string Version
    {
        get
        {
            return _version;    
        }
    }

    protected float _startTime = 0.0f;
    public float StartTime
    {
        get
        {
            return _startTime;
        }
    }


    private DateTime _sessionTimestamp;
    private int _sessionInterval = 5;

    public int SecondsSinceLastUpdate
    {
        get
        {
            // Rounds to a whole number: with realtimeSinceStartup 4000.6 and _lastLocalUpdateTime
            // 399.2 this gives 3601, which makes NeedsUpdate true against the default 3600.
            return Convert.ToInt32(Time.realtimeSinceStartup - _lastLocalUpdateTime);
        }
    }

    public bool NeedsUpdate
    {
        get
        {
            return SecondsSinceLastUpdate > UpdateSeconds;
        }
    }

    public override void Startup()
    {
        // Starts the staleness clock at launch; _startTime stays 0, so the first session length
        // counts from app start.
        _lastLocalUpdateTime = Time.realtimeSinceStartup;
        
        Messenger<string>.Broadcast("LOADING_EVENT", "Getting user data...");

        StartCoroutine(Service.InitGame(OnStartupComplete));
    }

    public override void Shutdown()
    {
        _status = TManagerStatus.Shutdown;
    }

    public void Refresh()
    {
        if(NeedsUpdate)
        {
            Debug.Log("Refresh init data");
            // Both clocks are reset before the request so time_to_load in OnInitialDataLoaded
            // measures only this reload.
            _lastLocalUpdateTime = Time.realtimeSinceStartup;
            
            _startTime = Time.realtimeSinceStartup;
            StartCoroutine(Service.UpdateGame(OnInitialDataLoaded));
        }
    }

    /// <summary>
    /// Reloads regardless of staleness; run it as a coroutine to resume after the request ends. It
    /// leaves _startTime as is, so time_to_load counts from the last value Refresh or the pause
    /// handlers set.
    /// </summary>
    public IEnumerator ForceRefresh()
    {
        Debug.Log("Force Refresh init data");
        _lastLocalUpdateTime = Time.realtimeSinceStartup;
        yield return StartCoroutine(Service.UpdateGame(OnInitialDataLoaded));

    }

    public void UpdateGame()
    {
        StartCoroutine(Service.UpdateGame(OnDataUpdated));
    }

    private void OnStartupComplete(InitResponse res)
    {
        // A failed result with a message is shown and returns before ProcessData, so the status
        // stays unstarted and the tutorial event is not logged; a failed result with an empty
        // message is handled as success.
        if (!res.Response.Result && !string.IsNullOrEmpty(res.Response.ResultMessage))
        {
            ScreenManager screen = Managers.Screen;
            screen.Say(res.Response.ResultMessage);
            return;
        }
        else
        {
            ProcessData(res);
            _status = TManagerStatus.Started;

            HandleNewSession();
        }

        Managers.Analytics.logCortexEvent("tutorial", "0", "10");

    }

    private void OnApplicationPause(bool pause)
    {
        Hashtable data = new Hashtable();
        data.Add("focus", "" + (pause ? 0 : 1));

        // _startTime marks each phase boundary: with _startTime 100, pausing at 400 logs
        // session_length 300 and sets it to 400; resuming at 460 logs time_in_background 60 and
        // sets it to 460.
        if(pause)
        {
            data.Add("session_length", (int)(Time.realtimeSinceStartup - _startTime));
            _startTime = Time.realtimeSinceStartup;
            Managers.Notification.ScheduleOnPauseNotifications();
        }
        else
        {
            float unpauseTime = Time.realtimeSinceStartup;
            data.Add("time_in_background", (int)(unpauseTime - _startTime));
            _startTime = unpauseTime;
            // Resuming counts as a new session and also sends the Launch event.
            HandleNewSession(true);

            Managers.Notification.CancelAll();
        }

       

        Managers.Analytics.logCortexEvent("app_event", data);

        logNotifications();
    }

    private void OnApplicationQuit()
    {
        Hashtable data = new Hashtable();
        data.Add("closed", "1");
        data.Add("session_length", (int)(Time.realtimeSinceStartup - _startTime));
        if(Managers.Analytics != null)
            Managers.Analytics.logCortexEvent("app_event", data);

        logNotifications();

        if (Managers.Notification != null)
        {
            Managers.Notification.ScheduleOnPauseNotifications();
        }
    }

    private void OnInitialDataLoaded(InitResponse res)
    {
        ProcessData(res);
        Messenger.Broadcast("INITIAL_DATA_UPDATED");

        Hashtable data = new Hashtable();
        data.Add("init", "1");
        data.Add("time_to_load", (Time.realtimeSinceStartup - _startTime));

        Managers.Analytics.logCortexEvent("app_event", data);
    }

    private void OnDataUpdated(InitResponse res)
    {
        ProcessData(res);
    }

    private void logNotifications()
    {
        if(Managers.Player != null && Managers.Player.EnergyNotificationTime > 0)
        {
            Hashtable data = new Hashtable();
            data.Add("type", "2"); // energy
            data.Add("fire_time", Managers.Player.EnergyNotificationTime);

            Managers.Analytics.logCortexEvent("notification", data);
        }
    }

    private void HandleNewSession(bool notifyAdx = false)
    {
        TimeSpan timespan = DateTime.Now.Subtract(_sessionTimestamp);
        // _sessionTimestamp starts at DateTime.MinValue, so the first call always passes; calls
        // within five seconds of a counted session return early.
        if (timespan.TotalSeconds < _sessionInterval)
            return;

        _sessionTimestamp = DateTime.Now;

        // Stored in PlayerPrefs so the count survives restarts; the second and tenth sessions each
        // send a one-off event.
        int sessionCount = PlayerPrefs.GetInt("session_count", 0);
        Debug.Log("New Session event");

        if(notifyAdx)
            Managers.Analytics.SendSimpleAdXEvent("Launch");

        sessionCount++;
        PlayerPrefs.SetInt("session_count", sessionCount);

        if (sessionCount == 2)
        {
            Managers.Analytics.SendFilteredAdXEvent("session2");
        }
        else if (sessionCount == 10)
        {
            Managers.Analytics.SendFilteredAdXEvent("session10");
        }
    }


    private void ProcessData(InitResponse res)
    {
        LastResponse = res;

        CheckVersion(res.Response.Version);

        int latestClientVersion = res.LatestClientVersion;
        int clientVersion = AppInfo.CLIENT_VERSION;

        // Zero or less means the server sets no minimum; an outdated client is only logged.
        if (latestClientVersion > 0 && latestClientVersion > clientVersion)
        {
            Debug.Log("Client needs an update. " + res.iTunesAppID + " reqVersion=" + latestClientVersion);
        }
    }

    private void registerForNotifications(InitResponse res)
    {
    }

    void onUrbanAirshipSuccess()
    {
        Debug.Log("<***> Urban Airship Success");
    }

    void onUrbanAirshipFail(string pError)
    {
        Debug.Log("<***> Urban Airship Fail: " + pError);
    }

    void onNotificationReceived(System.Collections.IDictionary notification)
    {
        Debug.Log("<***> Notification Received: " + notification);
    }

    void onRegisterNotificationFail(string pError)
    {
        Debug.Log("<***> Remote Register Fail: " + pError);
    }

    void onRegisterNotificationSuccess(string deviceToken)
    {
        Debug.Log("<***> Remote Register S: " + deviceToken);
    }

    public void clearSpecialEvent()
    {
    }

    public void GetVersion()
    {
        StartCoroutine(Service.GetVersionNumber(OnVersionRetrieved));
    }

    private void OnVersionRetrieved(GetVersionResponse response)
    {
        CheckVersion(response.Response.Version);

        LastVersionResponse = response;

        Messenger.Broadcast("VERSION_UPDATED");
    }

    public void CheckVersion(string version)
    {
        Debug.Log("version retrieved: " + version);

        _version = version;
    }

    private void onClickUpdate(string text)
    {
        Application.LoadLevel("ResetScreen");
    }

    private void onRefreshPage()
    {
    }
}
