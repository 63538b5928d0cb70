using UnityEngine;

[AddComponentMenu("Effects/Scripts/TextureScroller")]
public class TextureScroller : MonoBehaviour
{    
    /// <summary>
    /// Scrolling speeds are divided by 10, so 0.5 moves the offset by 0.05 each second.
    /// </summary>
    public float horScrolling = 0.5f;
    public float vertScrolling = 0.5f;

	#region Local Variables
	float _xOffset = 0.0f;
    float _yOffset = 0.0f;
	
	#endregion

    /// <summary>
    /// Use this for initialization.
    /// </summary>
    void Start () 
    {
    }

    /// <summary>
    /// Update is called once per frame.
    /// </summary>
    void Update () 
    {        
        _xOffset += (Time.deltaTime * horScrolling) / 10f;
        _yOffset += (Time.deltaTime * vertScrolling) / 10f;
        // Reading .material makes a per-renderer material instance, so other objects sharing the
        // material do not scroll.
        this.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(_xOffset, _yOffset);
    }
}
