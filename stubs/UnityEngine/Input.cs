// Stand-in for the engine (Unity): input (no keys, no touches), physics (raycasts hit nothing), colliders, Android bridge.
namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { None = 0, Escape = 27 }
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}
	public static class Input
	{
		public static bool multiTouchEnabled { get; set; } = true;
		/// <summary>
		/// There are never any touches in this stub, whereas Unity reports the fingers currently on
		/// the screen.
		/// </summary>
		public static int touchCount => 0;
		public static Touch[] touches => new Touch[0];
		public static Vector3 mousePosition => Vector3.zero;
		/// <summary>
		/// Never true in this stub, unlike Unity, which reads the keyboard.
		/// </summary>
		public static bool GetKeyDown(KeyCode k) => false;
		public static bool GetMouseButtonDown(int b) => false;
		public static bool GetMouseButtonUp(int b) => false;
	}
	public class TouchScreenKeyboard
	{
		public static Rect area => new Rect();
		public string text { get; set; } = "";
		public bool active { get; set; }
		public bool done => false;
		public bool wasCanceled => false;
		public static TouchScreenKeyboard Open(string text) => new TouchScreenKeyboard { text = text ?? "", active = true };
	}
	public struct RaycastHit
	{
		public Collider collider { get; set; }
		public Vector3 point { get; set; }
		public float distance { get; set; }
		public Transform transform => collider?.transform;
	}
	public static class Physics
	{
		/// <summary>
		/// Always misses and gives a default hit in this stub, whereas Unity tests the ray against
		/// the colliders in the scene.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hit) { hit = default; return false; }
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { hit = default; return false; }
		public static RaycastHit[] RaycastAll(Ray ray) => new RaycastHit[0];
	}
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds { get { var s = transform.lossyScale; return new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z))); } }
	}
	public class AndroidJavaObject
	{
		public AndroidJavaObject(string className) { }
		public T GetStatic<T>(string field) => default;
		public void Call(string method, params object[] args) { }
	}
	public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
	public interface ISerializationCallbackReceiver { void OnBeforeSerialize(); void OnAfterDeserialize(); }
}
