/*
 * Shows a connection-lost screen and retries the connection. On wake it destroys every root object
 * except itself and any root carrying a tk2dUIManager, then forces the managers to shut down. Its
 * wording depends on whether the managers were ready beforehand. The retry button appears only
 * after "MANAGERS_SHUTDOWN" is broadcast. A retry requests the server URL: success loads the
 * BootLoader scene, and failure brings the button back.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class ConnectionLostSceneController : MonoBehaviour 
{
	public TextMeshPro MessageText;
	public TextMeshPro RetryText;

	public GameObject RetryButton;
	public TextMeshPro[] RetryButtonTexts;

	void Awake()
	{
		RetryButton.SetActive (false);
		RetryText.gameObject.SetActive (false);

		foreach(Transform t in FindObjectsOfType<Transform>())
		{
			// Only root transforms are tested; destroying a root also destroys its children.
			if(t.parent == null && t.gameObject != this.gameObject && t.GetComponent<tk2dUIManager>() == null)
			{
				Destroy(t.gameObject);
			}
		}

		Messenger.AddListener("MANAGERS_SHUTDOWN", ShowRetryButton);
	}

	void ShowRetryButton()
	{
		RetryButton.SetActive (true);
	}

	void Start () 
	{
		MessageText.text = DorvaDex.AbstractManagers.IsReady ? "Oops... Server Connection Lost" : "Oops... No Server Connection";
		RetryText.text = DorvaDex.AbstractManagers.IsReady ? "Reconnecting..." : "Connecting...";

		foreach(TextMeshPro t in RetryButtonTexts)
		{
			t.text = DorvaDex.AbstractManagers.IsReady ? "Reconnect" : "Connect";
		}

		DorvaDex.AbstractManagers.ForceShutdown();
	}

	void OnDestroy()
	{
		Messenger.RemoveListener("MANAGERS_SHUTDOWN", ShowRetryButton);
	}

	public void OnRetry()
	{
		StartCoroutine (ConnectRoutine());   
	}

	private IEnumerator ConnectRoutine()
	{
		RetryButton.SetActive (false);
		RetryText.gameObject.SetActive (true);

		// Waits one frame so the status text is drawn before the request blocks this coroutine.
		yield return null;

		WWW www = new WWW(AppInfo.SynapseServerUrl);

		yield return www;

		if(string.IsNullOrEmpty(www.error))
		{
			RetryText.text = "Connected!";

			UnityEngine.SceneManagement.SceneManager.LoadScene("BootLoader");
		}
		else
		{
			RetryButton.SetActive (true);
			RetryText.gameObject.SetActive (false);
		}
	}
}
