// Stand-in for the engine (Unity): UI components (UnityEngine.UI, RectTransform, CanvasGroup); they hold their values and draw nothing.
namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
		public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
		/// <summary>
		/// The rect here is always centred on the origin with size sizeDelta; Unity derives it from
		/// pivot and anchors, so the two agree only for a centred pivot and equal anchors.
		/// </summary>
		public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
	}
	[RequireComponent(typeof(RectTransform))] public class CanvasGroup : Component
	{
		public float alpha { get; set; } = 1;
		public bool interactable { get; set; } = true;
	}
	public class CanvasRenderer : Component { }
}
namespace UnityEngine.EventSystems
{
	[RequireComponent(typeof(RectTransform))] public abstract class UIBehaviour : MonoBehaviour { }
}
namespace UnityEngine.UI
{
	public abstract class Graphic : UnityEngine.EventSystems.UIBehaviour
	{
		public Color color { get; set; } = Color.white;
	}
	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
	}
	public class Text : Graphic
	{
		public string text { get; set; } = "";
	}
	public struct ColorBlock
	{
		public Color normalColor { get; set; }
		public Color highlightedColor { get; set; }
	}
	public class Selectable : UnityEngine.EventSystems.UIBehaviour
	{
		public bool interactable { get; set; } = true;
		public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f) };
	}
	public class Button : Selectable { }
	public class InputField : Selectable
	{
		public string text { get; set; } = "";
	}
	public class ScrollRect : UnityEngine.EventSystems.UIBehaviour
	{
		public RectTransform content { get; set; }
		public Vector2 velocity { get; set; }
		public bool inertia { get; set; } = true;
	}
}
