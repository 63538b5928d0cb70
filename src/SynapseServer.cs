/*
 * Builds and sends API requests. The URL carries the message and, with credentials, the user id. A
 * WWWForm carries the password, the social user, the Unity version, the last call timing, queued
 * client errors, registered callback fields and the caller's arguments. SendAPI waits on the
 * request, broadcasts an error for failed or empty responses, and otherwise parses, dispatches and
 * calls back. Each constructor stores itself as the static instance, so the latest one wins.
 */
using System;
using System.Collections;
using System.Text;

using UnityEngine;

using DorvaDex;
using DorvaDex.Data;

public class SynapseServer
{
	public const string SERVER_URL = "{0}api.php?message={1}&user_id={2}";
	public const string SERVER_URL_NO_CREDENTIALS = "{0}api.php?message={1}";
	
	protected string _url;
	protected string _userID;
	protected string _password;
	
	private static Action<WWWForm> AddCommonFormFields = null;

    public SynapseServer (string url)
	{
		SynapseServer.instance = this;
		_url = url;
	}

	public SynapseServer (string url, string userID, string password) : this(url)
	{
		SynapseServer.instance = this;
        SetCredentials(userID, password);
	}

    private static SynapseServer instance = null;

    private string UnityVersion
    {
        get
        {
            var version = Application.unityVersion.Replace('.', '_');
            // Cuts from the last 'b' or 'f' on, e.g. 1.2.3f4 becomes 1_2_3f4 and then Unity1_2_3;
            // a version with neither letter is kept whole.
            var f = version.LastIndexOfAny("bf".ToCharArray());
            if (f >= 0)
            {
                version = version.Remove(f);
            }
            return "Unity" + version;
        }
    }

    public void SetCredentials(string userID, string password)
    {
        _userID = userID;
        _password = password;
    }

    public string FormatMessage(string message, bool includeCredentials = true)
    {
        var url = includeCredentials ? string.Format(SERVER_URL, _url, message, _userID)
            : string.Format(SERVER_URL_NO_CREDENTIALS, _url, message);
		Debug.Log("server api: " + url);
		return url;
	}

	public static void RegisterCommonAPIFields(Action<WWWForm> callback)
	{
		// Removing first keeps a callback registered twice from running twice per form.
		AddCommonFormFields -= callback;
		AddCommonFormFields += callback;
	}

	public WWWForm CreateForm(Hashtable args, bool includeCredentials)
	{
		var form = new WWWForm();
		if (includeCredentials && !string.IsNullOrEmpty(_password))
		{
			form.AddField("password", _password);
		}
		if (Social.localUser != null && !string.IsNullOrEmpty(Social.localUser.id)
			&& (Social.localUser.id != "0"))
		{
			form.AddField("gc_id",Social.localUser.id);
			form.AddField("gc_name",Social.localUser.userName);
		}
		form.AddField("unity", this.UnityVersion);
        // Stats are cleared once added, so each timing goes out with one form only.
        if (DorvaDex.AbstractManagers.WWW.IsRecentCallValid)
        {
            form.AddField("api_stat_name", DorvaDex.AbstractManagers.WWW.MostRecentCallName);
            form.AddField("api_stat_time", DorvaDex.AbstractManagers.WWW.MostRecentCallMilliseconds.ToString());
            DorvaDex.AbstractManagers.WWW.ClearRecentCallStats();
        }

        // JSONString leaves the error queue intact, so queued errors go into every form until
        // PopErrors empties it.
        if (ErrorReporting.HasErrors)
        {
			string errors = ErrorReporting.JSONString();
			form.AddField("client_errors", errors);
        }

		if (AddCommonFormFields != null)
		{
			AddCommonFormFields(form);
		}

        if (args == null)
        {
            form.AddField("dummy", "data");
        }
        else
        {
            foreach (DictionaryEntry pair in args)
            {
                // Keys and values are sent through ToString, so a null value throws.
                form.AddField(pair.Key.ToString(), pair.Value.ToString());
            }
        }

		if (AppInfo.DevMode)
		{
            string requestParams = System.Text.Encoding.ASCII.GetString(form.data);
            if (!string.IsNullOrEmpty(_password))
            {
                // The password sits URL-escaped in the body, so the escaped form is what gets
                // masked in the log.
                requestParams = requestParams.Replace(UnityEngine.WWW.EscapeURL(_password), "***");
            }
            Debug.Log("request params: " + requestParams);
		}
		return form;
	}

    public WWW CallAPI(string message, Hashtable args, bool includeCredentials = true)
    {
        if (string.IsNullOrEmpty(_userID)) // if we haven't set credentials, use the most recent ones
        {
            // Credentials are pulled from the authentication manager only while no user id is set.
            SetCredentials(Managers.Authentication.UserID, Managers.Authentication.Password);
        }
        return DorvaDex.AbstractManagers.WWW.Begin(FormatMessage(message, includeCredentials),
            CreateForm(args, includeCredentials));
    }

    public IEnumerator SendAPI(string message, Hashtable args, bool includeCredentials = true, Action<JSONObject> callback = null)
    {
        WWW www = CallAPI(message, args, includeCredentials);
        yield return www;

        if (!IsResponseValid(www)){
            yield break;
        }

        JSONObject json = ReadResponse(www.text);
        DorvaDex.AbstractManagers.DispatchAPIResponse(json);
        if (callback != null)
        {
            callback(json);
        }
    }

    public JSONObject ReadResponse(string text)
    {
        JSONObject json = new JSONObject(text);
        return json;
    }

    /// <summary>
    ///	Catch WWW Request / Response errors
    /// </summary>
    /// <returns></returns>
    private static bool IsResponseValid(WWW www)
    {
        // A transport error is checked before empty text, so only one message is broadcast per
        // failed response.
        if(www.error != null) {
            Messenger<string>.Broadcast("CONNECTION_WWW_ERROR", www.error);
            return false;
        }

        if(String.IsNullOrEmpty(www.text)) {
            Messenger<string>.Broadcast("CONNECTION_BAD_RESPONSE", www.text);
            return false;
        }
        return true;
    }
}
