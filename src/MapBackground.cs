/*
 * Replaces the Background object with a background prefab loaded from an asset bundle, or with a
 * default prefab, and controls animation and alpha for every sprite under it. Init records the
 * requested image and bundle and starts an asynchronous load. The load callback installs the
 * result only if it still matches the latest request; otherwise it destroys the result.
 */
using static Synodex.AssetBundleWrapper;
using CardBabies.Data;
using UnityEngine;

public class MapBackground : MonoBehaviour
{
    public Transform Background;
    public GameObject DefaultBackgroundPrefab;

    private int _bundleID = 0;
    private string _backgroundImage = null;

    private float _alpha = 1.0f;

    /// <summary>
    /// Searched again on every access, including inactive children, so the results always follow
    /// the current Background after a swap.
    /// </summary>
    tk2dSprite[] backgroundSprites { get { return Background.GetComponentsInChildren<tk2dSprite>(true); } }
    Animator[] backgroundAnimators { get { return Background.GetComponentsInChildren<Animator>(true); } }

    public float alpha
    {
        get { return _alpha; }
        set { setAlpha(value); }
    }

    public void Init(Campaign c = null)
    {
        if (c != null)
        {
        	Init(c.BackgroundImage, c.BundleID);
		}
    }

    public void Init(string BackgroundImage, int BundleID = 0)
    {
        _backgroundImage = BackgroundImage;
        _bundleID = BundleID;

        // A null or empty name, bundle 0, or "default" installs the default prefab at once, with
        // no load.
        if (string.IsNullOrEmpty(BackgroundImage) || BundleID == 0  || BackgroundImage == "default")
        {
            SetBackground(null);
            return;
        }

        // Capitalises the first letter and adds "Background"; for example, "forest" becomes
        // "ForestBackground". Empty names were already handled, so Substring has at least one
        // character to read.
        string assetName = BackgroundImage.Substring( 0, 1 ).ToUpper() + BackgroundImage.Substring( 1 ) + "Background";

        Managers.Assets.loadAsset<GameObject>( assetName, BundleID, ( x, y ) =>
        {
            // Drops results from an earlier Init call, and results that arrive after Background is
            // gone, so only the latest request is shown.
            if( Background != null && x == assetName && BackgroundImage == _backgroundImage && BundleID == _bundleID )
            {
                SetBackground( y );
            }
            else
            {
                Destroy( y );
            }
        } );
    }

    void SetBackground(GameObject bg = null)
    {
        if (bg == null)
        {
            bg = Instantiate(DefaultBackgroundPrefab);
        }

        // The new background takes the old one's parent before the old object is destroyed, so its
        // place in the hierarchy is kept.
        bg.transform.SetParent(Background.parent, false);
        Destroy(Background.gameObject);
        Background = bg.transform;
    }

    public void PlayAnimation()
	{
		// Enables Animators and starts any tk2dSpriteAnimator on the background sprites;
		// StopAnimation below reverses both.
		foreach (Animator anim in backgroundAnimators)
		{
			anim.enabled = true;
		}
		foreach (tk2dSprite sprite in backgroundSprites)
		{
			if (sprite.GetComponent<tk2dSpriteAnimator>() != null)
			{
				sprite.GetComponent<tk2dSpriteAnimator>().Play();
			}
		}
    }

	public void StopAnimation()
	{
		foreach (Animator anim in backgroundAnimators)
		{
			anim.enabled = false;
		}
		foreach (tk2dSprite sprite in backgroundSprites)
		{
			if (sprite.GetComponent<tk2dSpriteAnimator>() != null)
			{
				sprite.GetComponent<tk2dSpriteAnimator>().Stop();
			}
		}
	}

	private void setAlpha(float value)
	{
		_alpha = value;
		// Only the alpha changes; each sprite keeps its own RGB.
		foreach (tk2dSprite tspr in backgroundSprites)
		{
			tspr.color = new Color(tspr.color.r, tspr.color.g, tspr.color.b, _alpha);
		}
	}
}
