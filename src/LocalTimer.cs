using UnityEngine;

/// <summary>
/// Calls NotifyMethod on this object each time Interval seconds of scaled game time pass after
/// StartTimer; it stays idle until started.
/// </summary>
public class LocalTimer : MonoBehaviour {

	public float Interval = 1.0f;
	public string NotifyMethod;	// calls gameObject.SendMessage( NotifyMethod ) each time the interval elapses
	public bool RunOnce;	// Destroys the timer component after or if it is finished
	
	bool _isRunning;
	float _lastNotify;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
		if( !_isRunning ) {
			return;
		}
		
		// Only one notification per frame, and the reference time resets to now, so a long frame
		// delays later ticks instead of catching up.
		if( Time.time - _lastNotify >= Interval ) {

			// re-trigger last notify
			_lastNotify = Time.time;

			// send notification
			gameObject.SendMessage( NotifyMethod );
			
			if ( RunOnce ) {
				_isRunning = false;
				// Only this component is destroyed; the game object remains.
				Destroy(this);
			}
		}
	}
	
	public void StartTimer() {
		_lastNotify = Time.time;
		_isRunning = true;
	}
	
	public void PauseTimer() {
		_isRunning = false;
	}
	
	public void ResumeTimer() {
		// Resume keeps the old reference time, so if the interval passed while paused the next
		// frame fires at once.
		_isRunning = true;
	}
	
	public void StopTimer() {
		_isRunning = false;
	}
	
	
}
