// Stand-in for the engine (Unity): rendering, textures, sprites, materials, cameras, screen (hold values, draw nothing).
using System.Linq;
namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, RGBA32 = 4, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC2_RGB = 45, ETC2_RGBA8 = 47 }
	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public TextureFormat format => TextureFormat.RGBA32;
	}
	public class Sprite : Object
	{
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { name = texture?.name };
	}
	public class Shader : Object
	{
		public static Shader Find(string name) => new Shader { name = name };
	}
	public class Material : Object
	{
		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Vector2 mainTextureOffset { get; set; }
	}
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get; set; }
		public Material material { get => sharedMaterial ??= new Material(); set => sharedMaterial = value; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
		/// <summary>
		/// A zero-size box at the position here, whereas Unity's bounds span the rendered geometry.
		/// </summary>
		public Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}
	public class MeshRenderer : Renderer { }
	public class ParticleSystemRenderer : Renderer { }
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}
	public class TextMesh : Component
	{
		public Color color { get; set; } = Color.white;
	}
	public class Camera : Behaviour
	{
		/// <summary>
		/// Disabled cameras are not skipped here, whereas Unity's Camera.main returns the first
		/// enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
		public static Camera[] allCameras => Object.FindObjectsOfType<Camera>();
		public float orthographicSize { get; set; } = 5;
		public float aspect { get; set; } = (float)Screen.width / Screen.height;
		public int cullingMask { get; set; } = -1;
		float Unit => orthographicSize * 2 / Screen.height;
		/// <summary>
		/// Every camera is treated as orthographic and p.z is kept as local depth, whereas Unity
		/// projects perspective cameras through their frustum.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p) => transform.TransformPoint(new Vector3((p.x - Screen.width / 2f) * Unit, (p.y - Screen.height / 2f) * Unit, p.z));
		public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), transform.rotation * Vector3.forward);
	}
	public static class LayerMask
	{
		/// <summary>
		/// Any name but Default gets a layer from 8 to 31 taken from its hash, never -1, whereas
		/// Unity returns -1 for names not defined in the project.
		/// </summary>
		public static int NameToLayer(string name) => name == "Default" ? 0 : 8 + (int)((uint)name.GetHashCode() % 24);
	}
	public struct Resolution { public int width, height; }
	public static class SleepTimeout { public const int NeverSleep = -1; }
	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static int sleepTimeout { get; set; }
		public static Resolution currentResolution => new Resolution { width = width, height = height };
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
	}
	public static class QualitySettings { public static int vSyncCount { get; set; } = 1; }
	public static class Profiler
	{
		public static bool enabled => false;
		public static int GetRuntimeMemorySize(Object o) => 0;
	}
}
