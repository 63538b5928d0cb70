using UnityEngine;


//sets a targeted sortingLayer at instantiation time
public class SortingLayerExposer : MonoBehaviour
{
	public string SortingLayerName = "Default";
	public int SortingOrder = 0;

	void Awake()
	{
	gameObject.GetComponent<MeshRenderer>().sortingLayerName = SortingLayerName;
	gameObject.GetComponent<MeshRenderer>().sortingOrder = SortingOrder;
	}
}
