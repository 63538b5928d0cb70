/*
 * Fades a GameObject and a list of child objects together by setting one alpha that is written
 * into whatever color component each object carries. initialize fills the child list (from direct
 * children when autoPopulateChildren is set), classifies each child and itself by component, and
 * records per-child base alphas; the alpha setter then writes alpha to itself and base alpha times
 * alpha to each child. Children holding their own Fader are driven through its alpha, so nested
 * faders cascade. Update re-runs initialize when the child count changes and autoUpdateChildren is
 * set.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;

///////////////////////////////////////////////////////////////////
/// Class to control fading of object and well as its components //
///////////////////////////////////////////////////////////////////
public class Fader : MonoBehaviour
{
	
	#region Fading

	/// <summary>
	/// Child name to index in children; with duplicate names the later index wins.
	/// </summary>
	Hashtable childIndexByName;
	/// <summary>
	/// Parallel to children: same length and index, rebuilt on each initialize.
	/// </summary>
	FaderObjectType[] faderObjectTypes;
	FaderObjectType ownObjectType;
	/// <summary>
	/// Multiplier per child: its starting alpha when preserveOriginalAlphaOfChildren is set, else
	/// 1. Null children keep 0.
	/// </summary>
	float[] originalAlphas;
	public GameObject[] children;
	public bool autoPopulateChildren;
	public bool autoUpdateChildren;
	public bool preserveOriginalAlphaOfChildren;
	float _alpha = 1.0f;

	void Awake()
	{
	initialize();
	}

	void Update()
	{
	// Only counts are compared, so replacing one child with another at the same count keeps the
	// old lists.
	if( autoUpdateChildren && transform.childCount != children.Length )
		initialize();
	}

	public void initialize()
	{
	//get all children
	if( autoPopulateChildren )
		{
		children = new GameObject[transform.childCount];
		for( int i = 0; i < transform.childCount; i++ )
			children[i] = transform.GetChild( i ).gameObject;
		}

	childIndexByName = new Hashtable();
	faderObjectTypes = new FaderObjectType[children.Length];
	originalAlphas = new float[children.Length];

	//attempt to determine the children types and get original alphas
	if( children.Length > 0 )
	{
		for( int i = 0; i < children.Length; i++ )
			{
			GameObject child = children[i];
			// Skipped entries keep the enum default unsupported, so later alpha writes ignore
			// them.
			if (child == null)
				continue;

			// First matching component wins, and Fader is checked first so a child with its own
			// Fader is faded through it.
			if( child.GetComponent<Fader>() != null)
				faderObjectTypes[i] = FaderObjectType.fader;
			else if( child.GetComponent<SpriteRenderer>() != null )
				faderObjectTypes[i] = FaderObjectType.sprite;
			else if( child.GetComponent<Image>() != null )
				faderObjectTypes[i] = FaderObjectType.image;
			else if( child.GetComponent<Text>() != null )
				faderObjectTypes[i] = FaderObjectType.text;
			else if( child.GetComponent<TextMesh>() != null )
				faderObjectTypes[i] = FaderObjectType.text3d;
			else if( child.GetComponent<TextMeshPro>() != null)
				faderObjectTypes[i] = FaderObjectType.text3dPro;
			else if( child.GetComponent<tk2dAnimationAdapter>() != null )
				faderObjectTypes[i] = FaderObjectType.tkAnimationAdapter;
			else if( child.GetComponent<tk2dSprite>() != null )
				faderObjectTypes[i] = FaderObjectType.tkSprite;
			else
				faderObjectTypes[i] = FaderObjectType.unsupported;

			// if we are preserving the original alpha values we will get them as the child Fader alpha values
			// and then we alwas set the Fader to an alpha of 1.0f which will alwas show the original alphas
			originalAlphas[i] = preserveOriginalAlphaOfChildren ? getAlphaForElement( child, faderObjectTypes[i] ) : 1.0f;
			childIndexByName[child.name] = i;
			}

		// Without preservation the current alpha is read from the first child; if that entry is
		// null its type is unsupported and the read yields 1.
		_alpha = preserveOriginalAlphaOfChildren ? 1.0f : getAlphaForElement( children[0], faderObjectTypes[0] );
	}

	if( GetComponent<SpriteRenderer>() != null )
		ownObjectType = FaderObjectType.sprite;
	else if( GetComponent<Image>() != null )
		ownObjectType = FaderObjectType.image;
	else if( GetComponent<Text>() != null )
		ownObjectType = FaderObjectType.text;
	else if( GetComponent<TextMesh>() != null )
		ownObjectType = FaderObjectType.text3d;
	else if( GetComponent<TextMeshPro>() != null)
	ownObjectType = FaderObjectType.text3dPro;
	else if( GetComponent<tk2dAnimationAdapter>() != null )
		ownObjectType = FaderObjectType.tkAnimationAdapter;
	else if( GetComponent<tk2dSprite>() != null )
		ownObjectType = FaderObjectType.tkSprite;
	else
		ownObjectType = FaderObjectType.unsupported;
	}

	public float alpha
	{
		get { return _alpha; }
		set
		{
			_alpha = value;

			// Base 1 here, so the object's own alpha equals _alpha directly.
			setAlphaForElement( gameObject, ownObjectType, 1.0f, _alpha );

			// Example with preservation: a child read as 0.5 and alpha set to 0.4 gets 0.2.
			for( int i = 0; i < children.Length; i++ )
				setAlphaForElement( children[i], faderObjectTypes[i], originalAlphas[i], _alpha );
		}
	}

	/// <summary>
	/// Reads the current alpha from the component the type names; unsupported and any unlisted type
	/// give 1.
	/// </summary>
	float getAlphaForElement( GameObject faderObject, FaderObjectType faderObjectType )
	{
		switch( faderObjectType )
		{
			case FaderObjectType.fader:
				return faderObject.GetComponent<Fader>().alpha;
			
			case FaderObjectType.sprite:
				return faderObject.GetComponent<SpriteRenderer>().color.a;

			case FaderObjectType.image:
				return faderObject.GetComponent<Image>().color.a;

			case FaderObjectType.text:
				return faderObject.GetComponent<Text>().color.a;

			case FaderObjectType.text3d:
				return faderObject.GetComponent<Renderer>().material.color.a;

			case FaderObjectType.text3dPro:
				return faderObject.GetComponent<TextMeshPro>().color.a;

			case FaderObjectType.tkAnimationAdapter:
				return faderObject.GetComponent<tk2dAnimationAdapter>().color.a;

			case FaderObjectType.tkSprite:
				return faderObject.GetComponent<tk2dSprite>().color.a;

			default:
				return 1.0f;
		}
	}

	/// <summary>
	/// Keeps each color's RGB and replaces only alpha with originalAlpha times alpha; unsupported
	/// and unlisted types fall through the switch untouched.
	/// </summary>
	void setAlphaForElement( GameObject faderObject, FaderObjectType faderObjectType, float originalAlpha, float alpha )
	{
		Color color;

		switch( faderObjectType )
		{
			case FaderObjectType.fader:
				Fader fader = faderObject.GetComponent<Fader>();
				// Setting a nested Fader's alpha runs its own setter, so the product propagates
				// down its subtree.
				fader.alpha = originalAlpha * alpha;
				break;
			
			case FaderObjectType.sprite:
				SpriteRenderer sprite = faderObject.GetComponent<SpriteRenderer>();
				sprite.color = new Color( sprite.color.r, sprite.color.g, sprite.color.b,  originalAlpha * alpha );
				break;

			case FaderObjectType.image:
				Image image = faderObject.GetComponent<Image>();
				image.color = new Color( image.color.r, image.color.g, image.color.b,  originalAlpha * alpha );
				break;

			case FaderObjectType.text:
				Text text = faderObject.GetComponent<Text>();
				text.color = new Color( text.color.r, text.color.g, text.color.b,  originalAlpha * alpha );
				break;

			case FaderObjectType.text3d:
				color = faderObject.GetComponent<TextMesh>().color;
				faderObject.GetComponent<TextMesh>().color = new Color( color.r, color.g, color.b, originalAlpha * alpha );
				break;

			case FaderObjectType.text3dPro:
				color = faderObject.GetComponent<TextMeshPro>().color;
				faderObject.GetComponent<TextMeshPro>().color = new Color( color.r, color.g, color.b, originalAlpha * alpha );
				break;

			case FaderObjectType.tkAnimationAdapter:
				color = faderObject.GetComponent<tk2dAnimationAdapter>().color;
				faderObject.GetComponent<tk2dAnimationAdapter>().color = new Color( color.r, color.g, color.b, originalAlpha * alpha );
				break;

			case FaderObjectType.tkSprite:
				color = faderObject.GetComponent<tk2dSprite>().color;
				faderObject.GetComponent<tk2dSprite>().color = new Color( color.r, color.g, color.b, originalAlpha * alpha );
				break;
		}
	}

	#endregion


	/// <summary>
	/// unsupported is first, making it default(FaderObjectType).
	/// </summary>
	public enum FaderObjectType
	{
		unsupported,
		fader,
		sprite,
		image,
		text,
		text3d,
		textPro,
		text3dPro,
		tkAnimationAdapter,
		tkSprite
	}
}
