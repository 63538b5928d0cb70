using UnityEngine;

/* AssetPrefab is a manager class used to load prefab assets from the asset bundles
 * this class is used because we want to load assets asychronously in the START phase of a scene
 * and we don't have any guarantees as to when the asset bundle would be async loaded such that we 
 * can't predict at which stage in the SYNAPSE manager phase the asset bundle be done loading, so we
 * instead first verify the asset bundle exists, then asynchronously start asset load, we don't assume 
 * the bundle is finished loading by the time we're asking for the asset. At which point we know for a fact
 * that the asset bundle is loaded since asset load request was called AFTER we've verified that the asset bundle
 * exist. We move the asset under this game object and we provide a callback option for other scripts
 * to invoke when the asset is available.
 */
public class AssetPrefab : MonoBehaviour
{
	/// <summary>
	/// prefab is the instance currently parented here. expectedAssetName is the most recent
	/// request, and a late result for any other name is destroyed.
	/// </summary>
	private GameObject prefab = null;
	private string expectedAssetName;
	private Callback callback = null;
	
	// Use this for initialization
	void Start()
	{
	
	}


	// Update is called once per frame
	void Update()
	{
	}


    public void SetCallback(Callback callback)
    {
        this.callback = callback;
    }



	public void ClearAsset()
	{
		if (prefab != null)
		{
			// Destroy is deferred to the end of the frame. Detaching and deactivating first
			// removes the object from view and from this transform's children at once.
			prefab.transform.parent = null;
			prefab.SetActive(false);
			Destroy(prefab);
			prefab = null;
		}
	}
	
	
	/// <summary>
	/// bundleID &gt; 0 loads asynchronously from that bundle. Otherwise the prefab is loaded
	/// synchronously from Resources at localPrefix + assetName, e.g. "Prefabs/" + "Hero" gives
	/// "Prefabs/Hero".
	/// </summary>
	public void LoadAsset(string assetName, int bundleID, string localPrefix = "")
	{
		// The old asset goes away as soon as a new one is requested, not when the new one arrives.
		ClearAsset();
		expectedAssetName = assetName;

        if (bundleID > 0)
        {
            Managers.Assets.loadBundle(bundleID);
            Managers.Assets.loadAsset<GameObject>(assetName, bundleID, OnLoadAsset);
        }
        else
        {
            GameObject go = Resources.Load<GameObject>(localPrefix + assetName);
            if (go == null)
            {
                Debug.LogError("Asset Prefab Data broken, prefab=" + assetName);
            }
            go = GameObject.Instantiate(go) as GameObject;
            // On the Resources path the callback fires before LoadAsset returns, so SetCallback
            // must be called first.
            OnLoadAsset(assetName, go);
        }
	}
	
	
	private void OnLoadAsset(string assetName, GameObject go)
	{
		// For example, LoadAsset("A") followed by LoadAsset("B") before A arrives means A is
		// destroyed on arrival. Two requests for the same name both pass, and the later one
		// replaces the earlier.
		if (assetName == expectedAssetName)
		{
			ClearAsset();
			prefab = go;
			go.transform.parent = transform;
			go.transform.localPosition = Vector3.zero;
			// Rotation is left as instantiated.
			go.transform.localScale = Vector3.one ;

            if (callback != null)
            {
                callback();
            }
		}
		else
		{
			Destroy(go);
		}
	}
}
