/*
 * Pools GameObjects instantiated from Resources assets, keyed by asset name. getMesh reuses a
 * deactivated object from that name's list, or else loads and instantiates one, falling back to
 * defaultName. reservedMeshes records the name each handed-out object came from. releaseMesh uses
 * that record to deactivate the object and return it to the matching list, so it only accepts
 * objects obtained from getMesh.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MeshPool : MonoBehaviour
{
	Hashtable resourceLookup;
	Hashtable hashtable;
	Dictionary<GameObject, string> reservedMeshes;

	public MeshPool()
	{
		resourceLookup = new Hashtable();
		hashtable = new Hashtable();
		reservedMeshes = new Dictionary<GameObject, string>();
	}

	void reserveMesh(GameObject mesh, string name)
	{
		reservedMeshes[mesh] = name;
	}

	public Object getMeshResource(string meshName, string defaultName)
	{
		if(!resourceLookup.Contains(meshName))
		{
			Object meshResource = Resources.Load(meshName);

			if (meshResource == null)
			{
				UnityEngine.Debug.Log("Mesh missing: " + meshName);

				meshResource = Resources.Load(defaultName);
			}

			// The fallback asset, or null if both loads failed, is cached under meshName. Later
			// calls return it without retrying either load.
			resourceLookup[meshName] = meshResource;
		}

		return resourceLookup[meshName] as Object;
	}

	List<GameObject> getMeshList(string name)
	{
		List<GameObject> list;

		if(hashtable.Contains(name))
		{
			list = hashtable[name] as List<GameObject>;
		}
		else
		{
			list = new List<GameObject>();
			hashtable[name] = list;
		}

		return list;
	}

	public GameObject getMesh(string name, string defaultName)
	{
	    List<GameObject> list = getMeshList(name);

		while (list.Count > 0)
		{
			GameObject mesh = list[0];
			list.RemoveAt(0);
			// Pooled objects destroyed elsewhere compare equal to null under Unity's equality.
			// They are dropped from the list and the next entry is tried.
			if (mesh != null)
			{
				mesh.SetActive(true);
				reserveMesh(mesh,name);
				return mesh;
			}
		}

		Object meshResource = Resources.Load(name);

		if (meshResource == null)
		{
			UnityEngine.Debug.Log("Mesh missing: " + name);

			meshResource = Resources.Load(defaultName);
		}

		GameObject go = (GameObject) GameObject.Instantiate(meshResource);
		reserveMesh(go, name);
		return go;
	}

	public void releaseMesh(GameObject mesh)
	{
		mesh.gameObject.SetActive(false);
		// The indexer throws for an object that getMesh did not hand out, or one already released.
		string name = reservedMeshes[mesh];
		reservedMeshes.Remove(mesh);
		List<GameObject> list = getMeshList(name);
		list.Add(mesh);
	}

	public static void resetMesh(GameObject mesh)
	{
		mesh.transform.localPosition = Vector3.zero;
		mesh.transform.localScale = Vector3.one;
		mesh.transform.localRotation = Quaternion.identity;
	}

}
