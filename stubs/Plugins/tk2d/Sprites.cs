// Stand-in for 2D Toolkit sprites, text mesh, collections and animator: sprites hold their collection, sprite name/id, colour and scale; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteDefinition { public string name; }

public class tk2dSpriteCollectionData : Object
{
	// A collection that is not loaded from a bundle (the one every sprite starts with) accepts any sprite name.
	internal static readonly tk2dSpriteCollectionData Open = new tk2dSpriteCollectionData { open = true, name = "Open" };
	internal readonly List<string> names = new List<string>();
	internal bool open;
	public int GetSpriteIdByName(string name, int defaultValue)
	{
		int i = names.IndexOf(name);
		if (i < 0 && open && name != null) { names.Add(name); i = names.Count - 1; }
		return i < 0 ? defaultValue : i;
	}
	public int GetSpriteIdByName(string name) { return GetSpriteIdByName(name, 0); }
}

public class tk2dBaseSprite : MonoBehaviour
{
	public enum Anchor { MiddleCenter, LowerLeft }
	tk2dSpriteCollectionData collection;
	int _spriteId;
	public int bundleID;
	public string spriteName;
	public Color color { get; set; } = Color.white;
	public Vector3 scale { get; set; } = Vector3.one;
	public tk2dSpriteCollectionData Collection { get { return collection ?? tk2dSpriteCollectionData.Open; } set { collection = value; } }
	public int spriteId { get { return _spriteId; } set { _spriteId = value; } }
	public bool FlipX { get; set; }
	public tk2dSpriteDefinition CurrentSprite { get { var n = Collection.names; return new tk2dSpriteDefinition { name = _spriteId >= 0 && _spriteId < n.Count ? n[_spriteId] : null }; } }
	public tk2dSpriteDefinition GetCurrentSpriteDef() { return CurrentSprite; }
	/// <summary>
	/// 2D Toolkit takes the bounds from the current sprite's mesh, but this stub returns a box the
	/// size of scale, centred on the origin.
	/// </summary>
	public Bounds GetBounds() { return new Bounds(Vector3.zero, scale); }
	public void SetSprite(int newSpriteId) { _spriteId = newSpriteId; }
	public bool SetSprite(string name) { int id = Collection.GetSpriteIdByName(name, -1); if (id < 0) { Debug.LogError("SetSprite - Sprite not found in collection: " + name); return false; } _spriteId = id; return true; }
	public bool SetSprite(tk2dSpriteCollectionData newCollection, string name) { Collection = newCollection; return SetSprite(name); }
	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId) { Collection = newCollection; _spriteId = newSpriteId; }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions { get; set; } = new Vector2(50, 50);
	public Anchor anchor { get; set; }
}

public class tk2dTiledSprite : tk2dBaseSprite
{
	public Vector2 dimensions { get; set; } = new Vector2(50, 50);
	public void Build() { }
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text { get; set; } = "";
	public Color color { get; set; } = Color.white;
	public Vector3 scale { get; set; } = Vector3.one;
	public void Commit() { }
}

public class tk2dSpriteAnimationClip { public string name; }

public class tk2dSpriteAnimator : MonoBehaviour
{
	public tk2dSpriteAnimationClip DefaultClip;
	/// <summary>
	/// Both Play overloads and Stop do nothing here, so no clip ever plays, unlike the 2D Toolkit
	/// animator.
	/// </summary>
	public void Play() { }
	public void Play(string name) { }
	public void Stop() { }
}
