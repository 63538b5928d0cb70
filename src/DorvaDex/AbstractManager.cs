/*
 * Sets out the lifecycle that every manager shares. Startup is expected to set _status to Started,
 * because the group start in AbstractManagers waits until every manager in the group reports
 * Started.
 */
using UnityEngine;
using DorvaDex.Data;

public enum TManagerStatus { Uninitialized, Offline, Started, Shutdown }

public interface IManager
{
	TManagerStatus Status { get; }
	void PreInit();
	void Startup();
	void Shutdown();
	void OnAPIResponse(JSONObject json);
}

public abstract class AbstractManager : MonoBehaviour, IManager
{
	protected TManagerStatus _status;

	public TManagerStatus Status { get { return _status; } }

	public virtual void PreInit() { }
	public virtual void Startup() { }
	public virtual void Shutdown() { }
	public virtual void OnAPIResponse(JSONObject json) { }
}
