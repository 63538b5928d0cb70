/*
 * Loads named text data files, each given as a key plus a server-relative path, into an in-memory
 * map that GetData serves by key. Startup creates the map and calls Refresh, which marks the
 * manager Shutdown, starts one coroutine per file and sets the status back to Started once the
 * finished-load count reaches the expected total. API responses can redirect the tutorial and
 * missions files for the next Refresh, feed an optional JSON blob that GetJSONData walks by
 * backslash-separated paths, and trigger listeners whose field appears in the payload.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using DorvaDex.Data;
using static DorvaDex.AbstractManagers;

[AddComponentMenu("Synapse/Managers/Data Manager")]
public class DataManager : AbstractManager
{
	[SerializeField] private Pair[] dataFiles;
	private Dictionary<string, string> extraDataFiles;
	[SerializeField] private bool useJSONDataBlob;
	/// <summary>
	/// Set from API responses and substituted into the tutorialdata and missionsdata entries by
	/// Refresh, so they take effect only from the next Refresh.
	/// </summary>
	private string tutorialFile;
	private string missionFile;

	[System.Serializable] private struct Pair
	{
		public string key;
		public string xmlUrl;
	}

	private JSONObject jsonDataBlob = new JSONObject(JSONObject.Type.OBJECT);
    private HashSet<APIResponseListener> listeners = new HashSet<APIResponseListener>();

	private int _itemsLoaded;
	private int _itemsToLoad;
	private bool _isLoading;
	private Dictionary<string, string> dataMap;

	public override void PreInit() { }

	public override void Startup()
	{
		dataMap = new Dictionary<string, string>();
		Refresh();
	}

    public override void Shutdown() 
    {
		_status = TManagerStatus.Shutdown; 
	}

	public override void OnAPIResponse(JSONObject json)
    {
		if (json.HasField("tutorial_file"))
        {
			this.tutorialFile = json.ToJSONString("tutorial_file", "tutorial1.xml");
		}

		if (json.HasField("mission_file"))
        {
			this.missionFile = json.ToJSONString("mission_file", "missions.xml");
		}

        if (useJSONDataBlob)
            UpdateJSONDataBlob(json);

        // Take care of listeners
        List<APIResponseListener> respondedListeners = new List<APIResponseListener>();
        // Matches are copied to a separate list first, so a Respond call that adds or removes
        // listeners does not change the HashSet while it is being enumerated.
        foreach (APIResponseListener listener in listeners)
        {
            if (json.HasField(listener.Field))
                respondedListeners.Add(listener);
        }

        foreach (APIResponseListener listener in respondedListeners)
        {
            // Get rid of False positives because APIResponseListener could have listened to an individual call in the payload rather than the entire payload.
            if (listener.IsListening) listener.Respond();
        }
    }
	
	public void AddDataFile(string key, string file)
	{
		if (extraDataFiles == null)
		{
			extraDataFiles = new Dictionary<string, string>();
		}

		// Indexer assignment, so adding a key again replaces its path; the new file is loaded on
		// the next Refresh.
		extraDataFiles[key] = file;
	}

	/// <summary>
	/// Returns the empty string both for unknown keys and for files that have not finished loading;
	/// dataMap is created in Startup, so a call before that throws NullReferenceException.
	/// </summary>
	public string GetData(string key)
    {
		if (dataMap.ContainsKey(key))
        {
			string val = dataMap[key];
			return val;
		}

		return string.Empty;
	}

	//the same as GetData()
	public string GetOptionalData(string key)
	{
		if (dataMap.ContainsKey(key))
		{
			string val = dataMap[key];
			return val;
		}

		return string.Empty;
	}
	
	public void Refresh()
    {
		if (_isLoading) return;

		_isLoading = true;
		// Status stays Shutdown until OnComplete, which tells status checks that the data is
		// incomplete.
		_status = TManagerStatus.Shutdown;
		
		_itemsLoaded = 0;
		// Counted here, so a file added while this round loads waits for the next Refresh.
		_itemsToLoad = dataFiles.Length + (extraDataFiles != null ? extraDataFiles.Count : 0);

		if (!string.IsNullOrEmpty(tutorialFile))
        {
			
			for (int i = 0 ; i < dataFiles.Length ; i++)
            {
				// Only the first tutorialdata entry is rewritten, and the change is made to
				// dataFiles itself, so it persists across later Refresh calls.
				if(dataFiles[i].key == "tutorialdata")
				{
					dataFiles[i] = new Pair()
					{
						key = "tutorialdata",
						xmlUrl = "assets/" + tutorialFile
					};
                    break;
				}
			}
		}

		if (!string.IsNullOrEmpty(missionFile))
        {
			for (int i = 0 ; i < dataFiles.Length ; i++)
            {
				if(dataFiles[i].key == "missionsdata")
				{
					dataFiles[i] = new Pair()
					{
						key = "missionsdata",
						xmlUrl = "assets/" + missionFile
					};
					break;
				}
			}
		}
		
		foreach (Pair pair in dataFiles)
        {
			StartCoroutine(LoadData(pair.xmlUrl, pair.key));
		}
		
		if (extraDataFiles != null)
        {
			foreach (string dataKey in extraDataFiles.Keys)
            {
				string xml = extraDataFiles[dataKey];
				StartCoroutine(LoadData(xml, dataKey));
			}
		}
	}
	
	private System.Collections.IEnumerator LoadData(string resourceURL, string key)
    {

        var startTime = Time.time;
        // For example, "assets/missions.xml" becomes "missions", and a TextAsset at
        // Resources/DataOverride/missions is used in place of a download.
        var fileName = resourceURL.Replace("assets/", string.Empty).Replace(".xml", string.Empty);
        var localFile = Resources.Load<TextAsset>("DataOverride/" + fileName);
        if (localFile != null)
        {
            dataMap[key] = localFile.text;
        }
        else
        {
            // The ticks query parameter makes each request URL distinct, e.g. the server URL +
            // "assets/missions.xml?p=" + the current ticks.
            string url = string.Format("{0}{1}?p={2}", AppInfo.SynapseServerUrl, resourceURL, System.DateTime.Now.Ticks);
            UnityEngine.WWW www = DorvaDex.AbstractManagers.WWW.Begin(url);
            yield return www;

            Debug.Log("Loading XML " + key + " took " + (Time.time - startTime) + " seconds");

            // On error a fresh coroutine retries the same file at once and without limit, and this
            // one exits without calling OnLoaded, so only a successful load is counted.
            if (www.error != null)
            {
                StartCoroutine(LoadData(resourceURL, key));
                yield break;
            }
            dataMap[key] = www.text;
        }

        OnLoaded();
    }

	private void OnLoaded()
    {
		_itemsLoaded++;

		// For example, 5 inspector files plus 2 extra files means completion on the 7th load.
		if (_itemsLoaded >= _itemsToLoad)
        {
			OnComplete();
		}
	}
	
	private void OnComplete()
    {
		_isLoading = false;
		_status = TManagerStatus.Started;
	}

	// Data Blob stuff
	private void UpdateJSONDataBlob(JSONObject json)
    {
        for (int i = 0; i < json.list.Count; ++i)
        {
            JSONObject node = (JSONObject)json.list[i];
            // Each top-level node replaces any blob entry with the same key, so the blob keeps the
            // newest value per key across responses.
            jsonDataBlob.SetField(node.Key, node);
        }
	}

	/// <summary>
	/// Splits on backslash and resolves &lt;...&gt; sections in place: the inner path is looked up
	/// with GetJSONData and its string value becomes one segment. For example "a\&lt;b\c&gt;\d"
	/// yields "a", the value found at b\c, and "d". After '&gt;' the index is advanced here and
	/// again by the outer loop, which skips the separator expected after '&gt;'.
	/// </summary>
	private List<string> ParsePath(string fieldPath, ref int i)
    {
		List<string> fields = new List<string>();
        StringBuilder builder = new StringBuilder();
		
        for (; i < fieldPath.Length; ++i)
        {
            if (fieldPath[i] == '\\')
            {
                fields.Add(builder.ToString());
                builder = new StringBuilder();
            }
            else if (fieldPath[i] == '<')
            {
            	// Replacingment needed
                ++i;
                fields.AddRange(ParsePath(fieldPath, ref i));
            }
            else if (fieldPath[i] == '>')
            {
                ++i;
                fields.Add(builder.ToString());
            	// A lookup that finds nothing gives a null StringValue, which makes an empty
            	// segment.
            	builder = new StringBuilder(GetJSONData(string.Join("\\", fields.ToArray()))?.StringValue);
                fields.Clear();
                break;
            }
            else
                builder.Append(fieldPath[i]);
        }

        fields.Add(builder.ToString());
		return fields;
	}

	/// <summary>
	/// Walks the blob one segment at a time and stops at the first segment TryGetField cannot
	/// resolve; the value returned then is whatever TryGetField left in result.
	/// </summary>
	public JSONObject GetJSONData(string fieldPath) {
        JSONObject result = jsonDataBlob;
		int index = 0;
        List<string> fields = ParsePath(fieldPath, ref index);

        for (int i = 0; i < fields.Count; ++i)
        {
        	var field = fields[i];
            if (!result.TryGetField(fields[i], out result))
            {
                break;
            }
		}

        return result;
	}

	public void AddListener(APIResponseListener listener)
	{
		listeners.Add(listener);
	}

	public void RemoveListener(APIResponseListener listener)
	{
		listeners.Remove(listener);
	}
}
