/*
 * Applies app-wide startup settings and builds the shared fields that APIFields adds to request
 * forms. Startup registers APIFields, fixes the frame rate and may lower the screen resolution.
 * Once all managers report ready, it logs the load time as an analytics event.
 */
using UnityEngine;
using System;
using System.Collections;
using DorvaDex.Data;


[AddComponentMenu("Tyrant/Managers/App Manager")]
public class AppManager : GameManager
{

    public const string PREMIUM_CURRENCY_ICON = "icon_currency_hard";
    public const string SOFT_CURRENCY_ICON = "icon_currency_soft";
    public bool ResetButtonActive = false;

    [SerializeField]
    public int NAME_TEST;
    [SerializeField]
    public bool FORCE_TRANSITION = false;

    string android_id = null;

    public String ANDROID_BUNDLE = "com.example.mobile.havoc.google";

    public static bool IsKongWebBuild {
        get {
            return KongJSGameObject.IsKongAvailable;
        }
    }

    public string AndroidID {
        get {
            android_id = String.Empty;// If we ever want Android Device id. This is not set in stone for new androids. Only pre gingerbread.

            return android_id;
        }
    }

    public string ImageUrl {
        get {
            return "https://cdn.havoc-images.example/havoc/images/";
        }
    }


    public override void Startup()
    {
        Messenger.AddListener("MANAGERS_BECAME_READY", OnManagersBecameReady);
        // APIFields is passed as the callback that adds client version, platform and account
        // fields to a form.
        SynapseServer.RegisterCommonAPIFields(APIFields);
        
        _status = TManagerStatus.Started;

        int nativeHeight = 1080;
        int nativeWidth = 1080;
        // Keeps the screen's aspect ratio at a 1080 pixel height, and multiplying before dividing
        // keeps integer precision. Example: a 2560x1440 display gives 1080*2560/1440 = 1920.
        int total_window_width = (nativeWidth * Screen.currentResolution.width) / Screen.currentResolution.height;

        // VSync is turned off because Unity ignores targetFrameRate while vSyncCount is set.
        QualitySettings.vSyncCount = 0;
        // use a fixed target framerate
        Application.targetFrameRate = 50;

        // Only taller displays are scaled down; at 1080 or below, the resolution is left alone.
        if (Screen.currentResolution.height > nativeHeight)
            Screen.SetResolution(total_window_width, nativeHeight, true);



    }
    
    public override void Shutdown()
    {
        Messenger.RemoveListener("MANAGERS_BECAME_READY", OnManagersBecameReady);
        _status = TManagerStatus.Shutdown;
    }

    void APIFields(WWWForm form)
    {
        form.AddField("client_version", AppInfo.CLIENT_VERSION);
        form.AddField("platform", getPlatformKey());
        form.AddField("name_test", NAME_TEST);

        KongregateAPI api = KongregateAPI.GetAPI();
        
        // Account fields are added only for a signed-in, non-guest user, while kong_vars needs
        // just a ready API.
        if (api != null && api.IsReady() && !api.Services.IsGuest())
        {
            form.AddField("kong_id", "" + api.Services.GetUserId());
            form.AddField("kong_token", ""+ api.Services.GetGameAuthToken());
            form.AddField("kong_name", "" + api.Services.GetUsername());
        }

        if (api != null && api.IsReady()) {
            form.AddField("kong_vars", ""+api.Analytics.GetAutoPropertiesJSON());
        }
    }

    protected void OnManagersBecameReady() {
        //Log how long it took to be ready
        Hashtable args = new Hashtable();
        args.Add("init", "1");
        // Converts the seconds since initialization started into whole milliseconds, so 2.3456
        // seconds is logged as 2345.
        args.Add("time_to_load", (int)(1000f * (Time.time - Managers.Initialization.StartTime)));
		args.Add("startup", "1");
        Managers.Analytics.logCortexEvent("app_event", args);
    }

    public static string getPlatformKey() {
            // Every build other than the Amazon one reports Droid.
            if (AppInfo.IsAmazonBuild)
                return "Amazon";
            else
                return "Droid";
    }
}
