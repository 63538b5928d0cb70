/*
 * Holds per-build configuration as serialized fields on one ScriptableObject asset and exposes it
 * through static getters. OnEnable stores the enabled asset in a static slot, and every getter
 * that reads instance depends on that having happened first; otherwise it dereferences null. Most
 * settings come in Dev/Live pairs chosen by DevMode, and the server URL also checks StagingMode,
 * which callers toggle at runtime through EnableStagingMode. Build metadata is read lazily from a
 * JSON resource, parsed once and cached, with placeholder values when the resource is absent.
 */
using UnityEngine;
using System.Collections;

public class AppInfo : ScriptableObject
{
    /// <summary>
    /// Returns false unconditionally, so AppBundle never takes its amazonBundle branch;
    /// GetAppBundle lets a caller pick that bundle explicitly.
    /// </summary>
    public static bool IsAmazonBuild { get { return false; } }

    [SerializeField] private DorvaDex.SynDebug.LocalPref_bool debug_DevMode = new DorvaDex.SynDebug.LocalPref_bool("debug_DevMode", true);
    /// <summary>
    /// Fixed at false, so every Dev/Live ternary in this class resolves to its Live field,
    /// AdjustLogLevel gives "info" and AdjustEnvironment gives "production".
    /// </summary>
    public static bool DevMode { get { return false; } }

    /// <summary>
    /// Not serialized, so it is false whenever the asset loads and changes only through
    /// EnableStagingMode.
    /// </summary>
    private bool stagingMode = false;
    public static bool StagingMode { get { return instance.stagingMode; } }

    /// <summary>
    /// Takes effect on the next read of SynapseServerUrl; strings callers built from the old URL
    /// keep it.
    /// </summary>
    public static void EnableStagingMode(bool enable) { instance.stagingMode = enable; }

    [SerializeField] private int client_version;
    public static int CLIENT_VERSION { get { return instance.client_version; } }

    [SerializeField] private string assetUrl;
	public static string AssetUrl { get { return instance.assetUrl; } }
    public static string ImageUrl { get { return "https://images.example/havoc/images/"; } }

	[SerializeField] private string devUrl;
    private static string DevUrl { get { return instance.devUrl; } }
	
	[SerializeField] private string liveUrl;
	/// <summary>
	/// An instance property, unlike its static siblings, so SynapseServerUrl reaches it through
	/// instance.LiveUrl.
	/// </summary>
	private string LiveUrl { get { return liveUrl; } }

	[SerializeField] private string stagingUrl;
	private static string StagingUrl { get { return instance.stagingUrl; } }

    [SerializeField] private string iapAndroidPublicKeyDev;
    [SerializeField] private string iapAndroidPublicKey;
    public static string IAPAndroidPublicKey { get { return DevMode ? instance.iapAndroidPublicKeyDev : instance.iapAndroidPublicKey; } }

    [SerializeField] private string appleIdKeyDev;
    [SerializeField] private string appleIdKeyLive;
    public static string AppleIDKey{ get{ return DevMode ? _instance.appleIdKeyDev : _instance.appleIdKeyLive; } }
    
    [SerializeField] private string _clientID;
	public static string ClientID { get { return instance._clientID; } }

    [SerializeField] private string keenWriteKeyDev;
    [SerializeField] private string keenWriteKeyLive;
    public static string KeenKey { get { return DevMode ? instance.keenWriteKeyDev : instance.keenWriteKeyLive; } }

    [SerializeField] private string keenProductIdDev;
    [SerializeField] private string keenProductIdLive;
    public static string KeenId { get { return DevMode ? instance.keenProductIdDev : instance.keenProductIdLive; } }

    [SerializeField] private int swrveIdAndroidDev;
    [SerializeField] private int swrveIdAndroidLive;
    public static int SwrveId { get { return DevMode ? instance.swrveIdAndroidDev : instance.swrveIdAndroidLive; } }

    [SerializeField] private int swrveIdIosDev;
    [SerializeField] private int swrveIdIosLive;

    [SerializeField] private string swrveKeyAndroidDev;
    [SerializeField] private string swrveKeyAndroidLive;
    public static string SwrveKey { get { return DevMode ? instance.swrveKeyAndroidDev : instance.swrveKeyAndroidLive; } }

    [SerializeField] private string swrveKeyIosDev;
    [SerializeField] private string swrveKeyIosLive;

    [SerializeField] private string swrveSenderID;
    /// <summary>
    /// Typed as object although the backing field is a string, so callers must cast back to string
    /// to use string members.
    /// </summary>
    public static object SwrveSenderID { get { return instance.swrveSenderID; } }

    [SerializeField] private int kongAppIdDev;
    [SerializeField] private int kongAppIdLive;
	public static int KongAppID { get { return DevMode ? instance.kongAppIdDev : instance.kongAppIdLive; } }

    [SerializeField] private string kongApiKeyDev;
    [SerializeField] private string kongApiKeyLive;
	public static string KongApiKey { get { return DevMode ? instance.kongApiKeyDev : instance.kongApiKeyLive; } }

    [SerializeField] private string hockeyAppAndroidDev;
    [SerializeField] private string hockeyAppAndroidLive;
    /// <summary>
    /// Both keys are exposed and neither is chosen by DevMode, so the caller decides which one to
    /// use.
    /// </summary>
    public static string HockeyAppKeyLive { get { return instance.hockeyAppAndroidLive; } }
    public static string HockeyAppKeyDev { get { return instance.hockeyAppAndroidDev; } }

    [SerializeField] private string hockeyAppIosDev;
    [SerializeField] private string hockeyAppIosLive;

    [SerializeField] private string adjustGoogleAppToken;
    [SerializeField] private string adjustGoogleSaleToken;
    [SerializeField] private string adjustGoogleSession;
    [SerializeField] private string adjustGoogleInstall;
	/// <summary>
	/// These getters return only the Google-named fields, and none of them switches on DevMode.
	/// </summary>
	public static string AdjustAppToken { get { return instance.adjustGoogleAppToken; } }
	public static string AdjustSession { get { return instance.adjustGoogleSession; } }
	public static string AdjustInstall { get { return instance.adjustGoogleInstall; } }
	public static string AdjustSaleToken { get { return instance.adjustGoogleSaleToken; } }
    public static string AdjustLogLevel { get { return DevMode == true ? "verbose" : "info"; } }
    public static string AdjustEnvironment { get { return DevMode == true ? "sandbox" : "production"; } }

    [SerializeField] private string adjustIosAppToken;
    [SerializeField] private string adjustIosSaleToken;
    [SerializeField] private string adjustIosSession;
    [SerializeField] private string adjustIosInstall;

    [SerializeField]
    public string iosDevBundle;
    [SerializeField]
    public string iosLiveBundle;
    [SerializeField]
    public string kongBundle;

    [SerializeField]
    public string googleDevBundle;
    [SerializeField]
    public string googleBundle;

    [SerializeField]
    public string amazonBundle;
	
    [SerializeField]
    public string webBundle;

    [SerializeField] private string adxDev;
    [SerializeField] private string adxLive;

    [SerializeField]
    public string appName;

    [SerializeField] private string keyName;
    public static string KeyName { get { return instance.keyName; } }

    [SerializeField] public string packetZoomAppID;
    public static string PacketZoomAppID { get { return instance.packetZoomAppID; } }

    [SerializeField] public string packetZoomApiKey;
    public static string PacketZoomApiKey { get { return instance.packetZoomApiKey; } }

    /***************************************************************************/
    private static AppInfo _instance = null;

    /// <summary>
    /// Null until some AppInfo asset's OnEnable has run; if several are enabled, the most recently
    /// enabled one wins.
    /// </summary>
    private static AppInfo instance
    {
        get
        {
            return _instance;
        }
    }

	private void OnEnable()
	{
        _instance = this;
	}
    /***************************************************************************/


    public static string AppBundle
    {
        get
        {
            // The Amazon check comes before the Dev/Live choice; with both flags fixed at false
            // the result is googleBundle.
            if (IsAmazonBuild)
                return instance.amazonBundle;
            return DevMode ? instance.googleDevBundle : instance.googleBundle;
        }
    }
    /// <summary>
    /// Same choice as AppBundle but driven by the arguments: GetAppBundle(true, false) gives
    /// googleDevBundle, and isamazon true overrides isdev.
    /// </summary>
    public static string GetAppBundle(bool isdev, bool isamazon)
    {
        if (isamazon) return instance.amazonBundle;
        return isdev ? instance.googleDevBundle : instance.googleBundle;
    }


    /// <summary>
    /// Dev selects iosDevBundle and live selects kongBundle; GetAdxBundle makes the same choice
    /// from its argument.
    /// </summary>
    public static string AdxBundle { get { return DevMode ? instance.iosDevBundle : instance.kongBundle; } }
    public static string GetAdxBundle(bool isdev) { return isdev ? instance.iosDevBundle : instance.kongBundle; }
    public static string AdxID { get { return DevMode ? instance.adxDev : instance.adxLive; } }
    public static string GetAdxID(bool isdev) { return isdev ? instance.adxDev : instance.adxLive; }
    public static string ProductName { get { return instance.appName; } }
    /// <summary>
    /// With appName "Foo", GetProductName(true) returns "Foo Dev"; ProductName never adds the
    /// suffix.
    /// </summary>
    public static string GetProductName(bool isdev) { return isdev ? instance.appName + " Dev" : instance.appName; }



    public static string SynapseServerUrl
	{
		get
		{
			// Staging is checked first, so it overrides DevMode. After EnableStagingMode(true)
			// this returns stagingUrl until staging is disabled; with neither flag set it returns
			// the live URL.
			if (AppInfo.StagingMode == true)
				return AppInfo.StagingUrl;
			else if (AppInfo.DevMode == true)
				return AppInfo.DevUrl;
			return instance.LiveUrl;
		}
	}

    private static System.Collections.Hashtable _UCBmanifest = null;
    private static System.Collections.Hashtable UCBmanifest
    {
        get
        {
            // Loaded on first access and kept in _UCBmanifest for later reads.
            if (_UCBmanifest == null)
            {
                //normally we load from UnityCloudBuildManifest.json. BUT if the app has been installed twice, in the game view, this causes an exception so, instead,
                //we copy the resource file into the assests directory
                TextAsset manifest = Resources.Load("UnityCloudBuildManifest.json") as TextAsset;
                if (manifest != null)
                {
                    // If the text does not decode to a Hashtable, the as-cast leaves _UCBmanifest
                    // null, so the next access tries the load again.
                    _UCBmanifest = MiniJSON.jsonDecode(manifest.text) as System.Collections.Hashtable;
                }
                else
                {
                    //default as place holder
                    _UCBmanifest = new System.Collections.Hashtable();
                    // The placeholder keys match the keys read by the getters below, so each
                    // getter returns "???" instead of null when the resource is missing.
                    _UCBmanifest.Add("scmCommitId", "???");
                    _UCBmanifest.Add("scmBranch", "???");
                    _UCBmanifest.Add("buildNumber", "???");
                    _UCBmanifest.Add("buildStartTime", "???");
                    _UCBmanifest.Add("projectId", "???");
                    _UCBmanifest.Add("bundleId", "???");
                    _UCBmanifest.Add("unityVersion", "???");
                    _UCBmanifest.Add("xcodeVersion", "???");
                    _UCBmanifest.Add("cloudBuildTargetName", "???");
                }
            }

            return _UCBmanifest;
        }
    }

    /// <summary>
    /// A key absent from a decoded manifest gives null through the Hashtable indexer, while a
    /// non-string value such as a number makes the string cast throw InvalidCastException.
    /// </summary>
    public static string Revision { get { return (string)UCBmanifest["scmCommitId"]; } }
    public static string Branch { get { return (string)UCBmanifest["scmBranch"]; } }
    public static string BuildNumber { get { return (string)UCBmanifest["buildNumber"]; } }
    public static string BuildDate { get { return (string)UCBmanifest["buildStartTime"]; } }
    public static string ProjectID { get { return (string)UCBmanifest["projectId"]; } }
    public static string BundleID { get { return (string)UCBmanifest["bundleId"]; } }
    public static string UnityVersion { get { return (string)UCBmanifest["unityVersion"]; } }
    public static string XCodeVersion { get { return (string)UCBmanifest["xcodeVersion"]; } }
    public static string CloudBuildTargetName { get { return (string)UCBmanifest["cloudBuildTargetName"]; } }
}
