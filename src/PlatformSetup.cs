/*
 * Sets up start-up. On builds where AppInfo.IsAmazonBuild is set, it requests sensor-driven
 * landscape orientation from the Android activity and then loads PreloadScreen. The coroutine
 * starts an availability check, polls once per frame until the check is marked done, and then
 * loads BootLoader.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("Tyrant/Init/Platform Setup")]
public class PlatformSetup : MonoBehaviour
{
	private void Start()
	{
		if (AppInfo.IsAmazonBuild)
		{
			AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = player.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaClass activityInfoClass = new AndroidJavaClass("android.content.pm.ActivityInfo");
			// The orientation constant is read from ActivityInfo through JNI at runtime rather
			// than written as a literal.
			int SCREEN_ORIENTATION_SENSOR_LANDSCAPE = activityInfoClass.GetStatic<int>("SCREEN_ORIENTATION_SENSOR_LANDSCAPE");
			currentActivity.Call("setRequestedOrientation", SCREEN_ORIENTATION_SENSOR_LANDSCAPE);
		}
		
		Application.LoadLevel("PreloadScreen");
	}

	private IEnumerator RunKongregateCheck()
	{	
		KongJSGameObject.KongAvailableCheck(gameObject, "KongAvailableCallback");
		
		Debug.Log("Waiting on Kongregate Check");
		while (!KongJSGameObject.HasCheckedForKong)
		{
			yield return null;
		}
		Debug.Log("Kongregate Check complete");
		
		Application.LoadLevel("BootLoader");
	}

	protected void KongAvailableCallback(object returnValue)
	{
		Debug.Log("KONG available callback=" + returnValue);
		KongJSGameObject.SetIsKongAvailable(returnValue);
	}
}
