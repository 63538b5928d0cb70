/*
 * Turns the Reporter and ReporterMessageReceiver components on only in debug builds.
 */
using UnityEngine;

public class DebugReporter : MonoBehaviour {

	void Start() {
		GetComponent<Reporter>().enabled = UnityEngine.Debug.isDebugBuild;
		GetComponent<ReporterMessageReceiver>().enabled = UnityEngine.Debug.isDebugBuild;
	}

}
