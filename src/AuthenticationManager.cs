/*
 * Stores a user ID and password in PlayerPrefs and runs the startup sign-in handshake with the
 * server. In dev mode the keys get a "_debug" suffix. Startup registers a hook that adds a no_sync
 * field to common API forms, then requests the user account. The reply is kept in _response. If
 * the server reports a new user while a local ID exists, the player is asked through
 * ConfirmSyncPopup whether to switch, unless the no_sync flag is set, in which case the decline
 * path runs. Every path ends in FinishAuthentication, so OnConfirmYes and OnConfirmNo depend on
 * OnUserAccount having set _response first.
 */
using UnityEngine;

[AddComponentMenu("Tyrant/Managers/Authentication Manager")]
public class AuthenticationManager : GameManager
{
    public string UserID
    {
        get
        {
            // The dev-mode suffix keeps debug and release credentials apart on one device; a
            // missing key yields an empty string rather than a stored value.
            string key = "user_id" + (AppInfo.DevMode ? "_debug" : string.Empty);
            if (PlayerPrefs.HasKey(key))
            {
                return PlayerPrefs.GetString(key);
            }
            else
            {
                return string.Empty;
            }
        }
        set
        {
            string key = "user_id" + (AppInfo.DevMode ? "_debug" : string.Empty);
            PlayerPrefs.SetString(key, value);
        }
    }

    public string Password
    {
        get
        {
            string key = "password" + (AppInfo.DevMode ? "_debug" : string.Empty);

            if (PlayerPrefs.HasKey(key))
            {
                return PlayerPrefs.GetString(key);
            }
            else
            {
                return string.Empty;
            }
        }
        set
        {
            string key = "password" + (AppInfo.DevMode ? "_debug" : string.Empty);
            PlayerPrefs.SetString(key, value);
        }
    }


    public bool HasCredentials
    {
        // Only the user ID is checked, so an ID with an empty password still counts as having
        // credentials.
        get { return !string.IsNullOrEmpty(UserID); }
    }

    public bool NoSync
    {
        // Only the presence of the key matters; StopSync writes 1, but any stored value would
        // enable it.
        get { return PlayerPrefs.HasKey("no_sync"); }
    }

    private const string CONF_MSG = "We've found an existing Havoc profile linked to your {0} account.  Would you like to use this Havoc profile?";
    private GetUserAccountResponse _response;

    public override void Startup()
    {
        if (HasCredentials)
        {
            Debug.Log("authentication has credentials: " + UserID);
            // Broadcast before the server replies, so listeners can use the stored ID while the
            // account request is in flight.
            Messenger.Broadcast("CREDENTIALS_UPDATED");
        }

        // APIFields is handed to the server layer and runs against common request forms to add the
        // no_sync flag.
        SynapseServer.RegisterCommonAPIFields(APIFields);

        Messenger<string>.Broadcast("LOADING_EVENT", "Authenticating user...");
        GetUserAccount();
    }

    public override void Shutdown()
    {
        _status = TManagerStatus.Shutdown;
    }

    private void APIFields(WWWForm form)
    {
        if (NoSync)
        {
            form.AddField("no_sync", "no_sync");
        }
    }

    public void ResetCredentials()
    {
        UserID = string.Empty;
        Password = string.Empty;
        // DeleteAll wipes every PlayerPrefs key, including no_sync and any non-credential
        // settings, not just the two keys cleared above.
        PlayerPrefs.DeleteAll();

        Messenger.Broadcast("CREDENTIALS_UPDATED");
    }

    public void GetUserAccount()
    {
        StartCoroutine(Service.GetUserAccount(OnUserAccount));
    }

    private void OnUserAccount(GetUserAccountResponse response)
    {
        Debug.Log("user account received result: " + response.Response.Result);

        _response = response;

        Managers.Analytics.logCortexEvent("tutorial", "0", "1");

        // A non-empty NewUser means the server issued a different account; with no local ID it is
        // adopted silently in FinishAuthentication.
        if (_response.NewUser.Length > 0 && HasCredentials)
        {
            // if this is a new user but we have user credentials locally, show sync confirmation popup
            // unless the device has previously indicated to bypass sync
            if (NoSync)
            {
                OnConfirmNo();
            }
            else
            {
                Managers.Popup.Load<ConfirmSyncPopup>().Init(_response).Show();
            }

        }
        else
        {
            FinishAuthentication();
        }
    }

    public void OnConfirmYes()
    {
        FinishAuthentication();
    }

    public void OnConfirmNo()
    {
        // Clearing NewUser makes FinishAuthentication keep the local credentials and skip the
        // tutorial setting, and StopSync makes later launches take this path without asking.
        _response.NewUser = string.Empty;
        StopSync();
        FinishAuthentication();
    }

    public void StopSync()
    {
        PlayerPrefs.SetInt("no_sync", 1);
    }

    public void ResetSync()
    {
        PlayerPrefs.DeleteKey("no_sync");
    }

    public void FinishAuthentication()
    {
        // NewUser is read through Length, so the response must carry a non-null string here.
        if (_response.NewUser.Length > 0)
        {
            UserID = _response.NewUser;
            Password = _response.NewPassword;
            Debug.Log("new user id: " + UserID);
        }

        if (_response.UseStaging)
        {
            AppInfo.EnableStagingMode(true);
        }

        Messenger.Broadcast("CREDENTIALS_UPDATED");

        // The manager reports Started only here, so it stays pending while the sync popup waits
        // for an answer.
        _status = TManagerStatus.Started;

        // set local tutorial setting for existing users
        if (_response.NewUser.Length > 0 && !_response.IsNewInstall)
        {
            Managers.Player.TutorialSetting = 1;
        }

        Managers.Analytics.logCortexEvent("tutorial", "0", "5");
    }
}
