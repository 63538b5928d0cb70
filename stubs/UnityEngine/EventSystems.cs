// Stand-in for the engine (Unity): UnityEngine.EventSystems (no pointer is ever over anything).
using System.Collections.Generic;
namespace UnityEngine.EventSystems
{
	public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
	public class PointerEventData
	{
		public PointerEventData(EventSystem eventSystem) { }
		public Vector2 position { get; set; }
	}
	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
	}
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; private set; }
		void OnEnable() { if (current == null) current = this; }
		void OnDisable() { if (current == this) current = null; }
		/// <summary>
		/// Always false in this stub, whereas Unity reports whether the pointer is over an object
		/// the event system hits.
		/// </summary>
		public bool IsPointerOverGameObject() => false;
		public bool IsPointerOverGameObject(int pointerId) => false;
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) => raycastResults.Clear();
	}
}
