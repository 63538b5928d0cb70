/*
 * Lets the public color and scale fields drive a tk2d sprite or text mesh on the same object.
 * Start copies the component's current values in, and each frame, in edit mode too, changed values
 * are pushed back out.
 */
using UnityEngine;

[ExecuteInEditMode]
public class tk2dAnimationAdapter : MonoBehaviour
{
	private tk2dBaseSprite sprite;
	private tk2dTextMesh textMesh;

	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	
	void Start ()
	{
		sprite = GetComponent<tk2dBaseSprite>();
		textMesh = GetComponent<tk2dTextMesh>();
		
		if (sprite != null)
		{
			color = sprite.color;
			scale = sprite.scale;
		}
		
		// When both components exist, the text mesh's values are read last and win, and the same
		// values are then applied to both.
		if (textMesh != null)
		{
			color = textMesh.color;
			scale = textMesh.scale;
		}
	}
	
	void Update()
	{
		DoUpdate();
	}

	void DoUpdate()
	{		
		if (sprite != null)
		{
			// The sprite gets both values when either differs.
			if (sprite.color != color || sprite.scale != scale)
			{
				sprite.color = color;
				sprite.scale = scale;
			}
		}
		
		if (textMesh != null)
		{
			if (textMesh.color != color || textMesh.scale != scale)
			{
				// The text mesh updates only the differing property, and calls Commit only after a
				// change, not every frame.
				if (textMesh.color != color)
				{
					textMesh.color = color;
				}
				if (textMesh.scale != scale)
				{
					textMesh.scale = scale;
				}
				
				textMesh.Commit();
			}
		}
	}
}
