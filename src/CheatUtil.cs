/*
 * Holds testing settings. The VFX name and the combat debug scene name persist across sessions in
 * Unity PlayerPrefs under the key_ constants, while CardID and IsPlayerTurn live only in static
 * memory for the current run.
 */
using UnityEngine;

public class CheatUtil
{
    #region VFX for Testing

    public const string key_vfxNameForTesting = "vfxNameForTesting";

    public static string VFXNameForTesting
    {
        get
        {
            // An unset key reads as an empty string.
            return PlayerPrefs.GetString(key_vfxNameForTesting, string.Empty);
        }
        set
        {
            PlayerPrefs.SetString(key_vfxNameForTesting, value);
        }
    }

    #endregion VFX for Testing

    
    #region Card Debug

    /// <summary>
    /// Not persisted; resets to 0 when the app restarts.
    /// </summary>
    public static int CardID { get; set; }

    public static bool IsPlayerTurn { get; set; }

    public const string key_CombatDebugEnabled = "CombatDebugEnabled";

    public const string key_CombatDebugSceneName = "CombatDebugSceneName";

    public static bool CombatDebugEnabled
    {
        get
        {
            return false;
        }
        set
        {
           
        }
    }

    public static string CombatDebugSceneName
    {
        get
        {
            return PlayerPrefs.GetString(key_CombatDebugSceneName, string.Empty);
        }
        set
        {
            PlayerPrefs.SetString(key_CombatDebugSceneName, value);
        }
    }

    #endregion
}
