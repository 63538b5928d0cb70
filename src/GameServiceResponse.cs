/*
 * Base of server replies. The JSON constructor builds basic and request data, then passes the
 * reply's version to the version check.
 */
using System;
using CardBabies.Data;
using DorvaDex.Data;

public abstract class GameServiceResponse
{

    /// <summary>
    /// The parameterless constructor parses nothing and leaves Response and Request null.
    /// </summary>
    public GameServiceResponse()
    {

    }

    public GameServiceResponse(JSONObject json)
    {
        this.Response = new ServiceBasicData(json);
        this.Request = new ServiceRequestData(json);
        // Runs after Response is built, because it reads Response.Version.
        Managers.Initialization.CheckVersion(Response.Version);
    }

    public ServiceBasicData Response { get; set; }
    public ServiceRequestData Request { get; set; }
}
