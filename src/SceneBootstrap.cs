/*
 * MonoBehaviour holding only an inspector-set scene index, defaulting to zero.
 */
using UnityEngine;

public class SceneBootstrap : MonoBehaviour {
	[SerializeField]
	private int defaultSceneIndex = 0;
}
