using UnityEngine;

/// <summary>
/// Loads the scene named in ScreenToLoad when it starts; by default this is BootLoader.
/// </summary>
public class ScreenLoader : MonoBehaviour
{
	public string ScreenToLoad = "BootLoader";
    // Use this for initialization
    void Start ()
    {
        Application.LoadLevel(ScreenToLoad);
    }
	
	// Update is called once per frame
	void Update ()
    {
        
	}
}
