/*
 * Loads a named mesh from an asset bundle under a parent transform, showing a loading placeholder
 * while the bundle is not yet loaded. loadMesh records the requested name and hands
 * loadMeshFromBundle to the asset manager as the handler. That handler swaps in the loaded object
 * only if its name is still the requested one, then fires the caller's callback once.
 */
using UnityEngine;

public class MeshAsset
{
    GameObject mesh;
    string meshName;
    Transform parent;
    Callback loadedCallback;
	bool centerHullEnabled = false;

	void Start ()
	{
		
	}

    public void loadMesh(string meshName, int bundleID, Transform parent, Callback callback = null)
    {
		// Requesting the current name again does nothing, even while that load is still pending.
		if (this.meshName == meshName)
		{
			return;
		}
		
        clearMesh();

        this.meshName = meshName;
        this.parent = parent;

        // A bundleID of zero or below clears the old mesh and loads nothing.
        if(bundleID > 0)
        {
            if (!Managers.Assets.isBundleLoaded(bundleID))
            {
                mesh = GameObject.Instantiate(Resources.Load("UI/loading")) as GameObject;
                resetTransform();
                Managers.Assets.loadBundle(bundleID);
            }
			
            loadedCallback = callback;

            Managers.Assets.loadAsset<Transform>(meshName, bundleID, loadMeshFromBundle);
        }
        else
        {
          
        }
    }


    void resetTransform()
    {
        mesh.transform.parent = parent;
        mesh.transform.localScale = Vector3.one;
        mesh.transform.localPosition = Vector3.zero;
		mesh.transform.localRotation = Quaternion.identity;
		
		if(centerHullEnabled)
			centerHull();
    }
	
	public void setCenterHull(bool enabled)
	{
		centerHullEnabled = enabled;
		
	}

	void centerHull()
	{
		Transform hull = findChild("hull");

		if(hull != null)
		{
			// Only a hull child sitting above 2 units is corrected: with hull y = 3 the mesh moves
			// down 3 along its own y axis.
			if(hull.localPosition.y > 2)
				mesh.transform.Translate(0,-hull.localPosition.y,0);
		}
	}


	Transform findChild(string name)
	{
		if(mesh == null)
			return null;
		
		// GetComponentsInChildren includes the mesh root itself and skips inactive objects; the
		// first name match wins.
		Transform[] transArr = mesh.transform.GetComponentsInChildren<Transform>();

		foreach(Transform trans in transArr)
		{
			if(trans.gameObject.name == name)
				return trans;
		}

		return null;
	}
	
    public void loadMeshFromBundle(string assetName, Transform asset)
    {
        // Results for an older name are ignored, so a load superseded by a later loadMesh or
        // clearMesh does not replace the current mesh.
        if (assetName == meshName)
        {   
            if(mesh != null)
                MonoBehaviour.DestroyImmediate(mesh);

            mesh = asset.gameObject;
            resetTransform();
				
            if(loadedCallback != null)
            {
                loadedCallback();
                loadedCallback = null;
            }
        }
    }

    public GameObject getGameObject()
    {
        if (mesh != null)
            return mesh.gameObject;
        
        return null;
    }

    public void clearMesh()
    { 
        if (mesh != null)
        {
            // Destroy is deferred to frame end. meshName is reset whether or not a mesh existed.
            MonoBehaviour.Destroy(mesh.gameObject);
            mesh = null;
        }
        meshName = null;
    }
}
