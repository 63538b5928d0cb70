// Stand-in for 2D Toolkit UI layouts: layouts hold bounds; containers keep their items, stack them (vertical or horizontal) and report the stacked size.
using System.Collections.Generic;
using UnityEngine;

public class tk2dUILayoutItem
{
	public tk2dUILayout layout;
	public GameObject gameObj;
	public static tk2dUILayoutItem FixedSizeLayoutItem() { return new tk2dUILayoutItem(); }
}

public class tk2dUILayout : MonoBehaviour
{
	public Vector3 bMin = new Vector3(0, -1, 0), bMax = new Vector3(1, 0, 0);
	public List<tk2dUILayoutItem> layoutItems = new List<tk2dUILayoutItem>();
	public int ItemCount { get { return layoutItems.Count; } }
	/// <summary>
	/// updateChildren is ignored and only the bounds move; in 2D Toolkit the flag makes Reshape
	/// carry the layout's children along.
	/// </summary>
	public void Reshape(Vector3 dMin, Vector3 dMax, bool updateChildren = false) { bMin += dMin; bMax += dMax; }
	public virtual void Refresh() { }
}

public class tk2dUILayoutContainer : tk2dUILayout
{
	public bool horizontal;
	public float spacing;
	public Vector2 margin;

	public tk2dUILayoutItem AddLayout(tk2dUILayout layout, tk2dUILayoutItem item) { return AddLayoutAtIndex(layout, item, layoutItems.Count); }
	public tk2dUILayoutItem AddLayoutAtIndex(tk2dUILayout layout, tk2dUILayoutItem item, int index)
	{
		item.layout = layout; item.gameObj = layout.gameObject;
		layoutItems.Insert(index, item);
		layout.transform.parent = transform;
		Refresh();
		return item;
	}

	public bool RemoveLayout(tk2dUILayout layout)
	{
		int n = layoutItems.RemoveAll(i => i.layout == layout);
		if (n > 0) { layout.transform.parent = null; Refresh(); }
		return n > 0;
	}

	public void Clear() { foreach (var i in layoutItems) Destroy(i.gameObj); layoutItems.Clear(); }

	public Vector2 GetInnerSize()
	{
		Vector2 s = Vector2.zero; int n = 0;
		foreach (var i in layoutItems)
		{
			if (!i.gameObj.activeSelf) continue;
			Vector2 d = i.layout.bMax - i.layout.bMin; n++;
			if (horizontal) { s.x += d.x; s.y = Mathf.Max(s.y, d.y); } else { s.y += d.y; s.x = Mathf.Max(s.x, d.x); }
		}
		if (n > 1) { if (horizontal) s.x += spacing * (n - 1); else s.y += spacing * (n - 1); }
		return s + margin * 2;
	}

	public override void Refresh()
	{
		float p = horizontal ? margin.x : -margin.y;
		foreach (var i in layoutItems)
		{
			if (!i.gameObj.activeSelf) continue;
			var t = i.gameObj.transform; var l = i.layout;
			if (horizontal) { t.localPosition = new Vector3(p - l.bMin.x, -margin.y - l.bMax.y, t.localPosition.z); p += l.bMax.x - l.bMin.x + spacing; }
			else { t.localPosition = new Vector3(margin.x - l.bMin.x, p - l.bMax.y, t.localPosition.z); p -= l.bMax.y - l.bMin.y + spacing; }
		}
	}
}

public class tk2dUILayoutContainerSizer : tk2dUILayoutContainer { }
