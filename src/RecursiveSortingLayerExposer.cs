/*
 * Applies a sorting layer name and order from inspector fields to renderers on this object and,
 * when Recursive is set, on every descendant. initialize walks the hierarchy depth-first into two
 * parallel lists of transforms and their detected renderer kinds, then pushes the stored values
 * through the property setters. Each setter rebuilds the lists first when none exist yet, or when
 * AutoUpdateTransformList is set and the descendant count has changed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using TMPro;

//exposes and changes sorting layer settings on self and child nodes.
public class RecursiveSortingLayerExposer : MonoBehaviour
{
	public string SortingLayerName = "Default";
	public int SortingOrder = 0;
	public bool Recursive = true;
	public bool AutoUpdateTransformList = false;
	/// <summary>
	/// Pre-order: index 0 is always this object's own transform.
	/// </summary>
	List<Transform> transforms;
	List<SortingLayerObjectType> sortingLayerObjectTypes;


	//getters and setters
	public string sortingLayerName
	{
	get
	{
		return SortingLayerName;
	}
	set
	{
		if(transforms == null)
		{
		initialize();
		}
		else if(Recursive && AutoUpdateTransformList && GetComponentsInChildren<Transform>(true).Length != transforms.Count)
		{
		// The comparison counts inactive objects and this one, the same set the recursive walk
		// collects.
		initialize();
		}
		
		SortingLayerName = value;
	
		for(int i=0; i<transforms.Count; i++)
		{
		if(transforms[i] != null)
		{
		setSortingLayerName(transforms[i], sortingLayerObjectTypes[i], SortingLayerName);	
		}
		else
		{
		// A listed transform destroyed since the last initialize compares equal to null and is
		// skipped with a warning.
		Debug.LogWarning("transform disappeared");	
		}
		}
	}
	}

	public int sortingOrder
	{
	get
	{
		return SortingOrder;
	}
	set
	{
		if(transforms == null)
		{
		initialize();
		}
		else if(Recursive && AutoUpdateTransformList && GetComponentsInChildren<Transform>(true).Length != transforms.Count)
		{
		initialize();
		}

		SortingOrder = value;
		// Only index 0, this object's own renderer, receives the order; descendants are left as
		// they are.
		setSortingOrder(transforms[0], sortingLayerObjectTypes[0], SortingOrder);
	}
	}
	
	//init
	void Awake()
	{
	initialize();
	}
	
	public void initialize()
	{
	transforms = new List<Transform>();
	sortingLayerObjectTypes = new List<SortingLayerObjectType>();
  
	if(Recursive)
		{
		initSortingLayerObjectTypeForSelfAndChildren(transform);
		}
	else
		{
		transforms.Add(transform);
		sortingLayerObjectTypes.Add(getSortingLayerObjectType( transform ));
		}
	
	// Runs after both lists are built, so the setters see a current list and do not re-initialize.
	sortingLayerName = SortingLayerName;
	sortingOrder = SortingOrder;
	}
	
	
	void initSortingLayerObjectTypeForSelfAndChildren(Transform t)
	{
	transforms.Add(t);
	sortingLayerObjectTypes.Add(getSortingLayerObjectType( t ));
	
	int childCount = t.childCount;
	for( int i = 0; i < childCount; i++ )
		initSortingLayerObjectTypeForSelfAndChildren(t.GetChild(i));
	}


	SortingLayerObjectType getSortingLayerObjectType( Transform t )
	{
	// MeshRenderer and SpriteRenderer are checked before the general Renderer, so the specific
	// kind wins; unsupported entries are ignored by both setters.
	if( t.GetComponent<MeshRenderer>() != null )
		return SortingLayerObjectType.mesh;

	if( t.GetComponent<SpriteRenderer>() != null )
		return SortingLayerObjectType.sprite;

	if( t.GetComponent<Renderer>() != null)
		return SortingLayerObjectType.renderer;

	if( t.GetComponent<TextMeshPro>() != null)
	return SortingLayerObjectType.textmeshpro;
	
	return SortingLayerObjectType.unsupported;
	}


	void setSortingLayerName( Transform t, SortingLayerObjectType type, string sortingLayerName )
	{
	switch( type )
		{
		case SortingLayerObjectType.mesh:
			t.GetComponent<MeshRenderer>().sortingLayerName = sortingLayerName;
			break;
			
		case SortingLayerObjectType.sprite:
			t.GetComponent<SpriteRenderer>().sortingLayerName = sortingLayerName;
			break;

		case SortingLayerObjectType.textmeshpro:
			t.GetComponent<TextMeshPro>().sortingLayerName = sortingLayerName;
			break;

		case SortingLayerObjectType.renderer:
			t.GetComponent<Renderer>().sortingLayerName = sortingLayerName;
			break;			
		}
	}


	void setSortingOrder( Transform t, SortingLayerObjectType type, int sortingOrder )
	{
	switch( type )
		{
		case SortingLayerObjectType.mesh:
			t.GetComponent<MeshRenderer>().sortingOrder = sortingOrder;
			break;
			
		case SortingLayerObjectType.sprite:
			t.GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;
			break;

		case SortingLayerObjectType.textmeshpro:
			t.GetComponent<TextMeshPro>().sortingOrder = sortingOrder;
			break;

		case SortingLayerObjectType.renderer:
			t.GetComponent<Renderer>().sortingOrder = sortingOrder;
			break;		
		}
	}


	public enum SortingLayerObjectType
	{
		mesh,
		sprite,
		renderer,
        textmeshpro,        
		unsupported
	}
}
