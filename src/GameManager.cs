/*
 * Base class for managers. It tracks a lifecycle status that subclasses set in Startup and
 * Shutdown, and one static service client shared by every subclass and created by the first
 * PreInit. From Awake to OnDestroy, each instance listens for CREDENTIALS_UPDATED and passes the
 * authentication manager's user ID and password to that client.
 */
using UnityEngine;

using DorvaDex.Data;
using static DorvaDex.AbstractManagers;

public abstract class GameManager : MonoBehaviour, IManager
{
    public string DisplayName = "Manager";

    protected TManagerStatus _status;

    /// <summary>
    /// Static, so one client serves all managers, and later PreInit calls reuse it.
    /// </summary>
    static TyrantMobileService _service = null;
    protected static TyrantMobileService Service
    {
        get
        {
            return _service;
        }
    }

    public TManagerStatus Status
    {
        get { return _status; }
    }

    public GameManager()
    {
        _status = TManagerStatus.Uninitialized;
    }

    public virtual void PreInit()
    {
        if (_service == null)
        {
            _service = new TyrantMobileService(AppInfo.SynapseServerUrl);
        }
    }

    public abstract void Startup();

    public abstract void Shutdown();

    public virtual void OnAPIResponse(JSONObject json)
    {
    }

    protected virtual void Awake()
    {
        Messenger.AddListener("CREDENTIALS_UPDATED", OnCredentialsUpdated);
    }

    protected virtual void OnDestroy()
    {
        Messenger.RemoveListener("CREDENTIALS_UPDATED", OnCredentialsUpdated);
    }

    protected virtual void OnCredentialsUpdated()
    {
        if (Service == null)
        {
            PreInit();
        }
        Service.SetCredentials(Managers.Authentication.UserID, Managers.Authentication.Password);
    }
}
