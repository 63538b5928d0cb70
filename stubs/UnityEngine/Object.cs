// Stand-in for the engine (Unity): object model (Object, GameObject, Component, Behaviour, MonoBehaviour, Transform, ScriptableObject) and attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
namespace UnityEngine
{
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		static int _nextId;
		internal bool _destroyed;
		int _id = ++_nextId;
		string _name;
		public virtual string name { get => _name; set => _name = value; }
		public HideFlags hideFlags { get; set; }
		public override string ToString() => (name ?? "") + " (" + GetType().FullName + ")";
		public override bool Equals(object o) => o is Object x ? this == x : o == null && _destroyed;
		public override int GetHashCode() => _id;
		static bool Dead(Object o) => (object)o == null || o._destroyed;
		public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Dead(o);

		public static void Destroy(Object o) => Destroy(o, 0f);
		public static void Destroy(Object o, float t) { if (!Dead(o)) EngineLoop.ScheduleDestroy(o, Time.time + t); }
		public static void DestroyImmediate(Object o) => EngineLoop.DestroyNow(o);
		/// <summary>
		/// Any object's root is kept here, whereas Unity honours this only for root objects or
		/// components on them and warns otherwise.
		/// </summary>
		public static void DontDestroyOnLoad(Object o)
		{
			var g = o as GameObject ?? (o as Component)?.gameObject;
			if (g != null) g.transform.root.gameObject._keep = true;
		}

		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static Object Instantiate(Object original)
		{
			if (Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject g) return CloneTree(g, null);
			if (original is Component c) { var map = new Dictionary<Object, Object>(); CloneTree(c.gameObject, map); return map[c]; }
			// Objects other than GameObjects and components are copied shallowly here, so their
			// reference-typed fields stay shared with the original, whereas Unity's Instantiate
			// copies their serialized data.
			var copy = (Object)original.MemberwiseClone();
			copy._id = ++_nextId; copy.name = original.name + "(Clone)";
			return copy;
		}
		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			map ??= new Dictionary<Object, Object>();
			var root = Copy(src, null, map);
			foreach (var c in map.Values.OfType<Component>().Where(c => c is not Transform).ToList()) Remap(c, map);
			root.name = src.name + "(Clone)";
			root.transform.localPosition = src.transform.localPosition; root.transform.localRotation = src.transform.localRotation; root.transform.localScale = src.transform.localScale;
			if (src.activeSelf) root.SetActive(true);
			return root;
		}
		static GameObject Copy(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var g = new GameObject(src.name, false) { tag = src.tag, layer = src.layer };
			map[src] = g;
			var t = (Transform)src.transform.MemberwiseClone();
			t._id = ++_nextId; t._gameObject = g; t._parent = null; t._children = new List<Transform>();
			g._components[0] = t; map[src.transform] = t;
			foreach (var c in src._components)
			{
				if (c is Transform) continue;
				// MemberwiseClone copies every field, private and non-serialized ones included,
				// and shares reference values such as arrays of numbers or nested class instances.
				// Unity instead builds the clone from serialized data, so unserialized fields
				// start from their initializers and serialized arrays and classes get their own
				// copies.
				var k = (Component)c.MemberwiseClone();
				k._id = ++_nextId; k._gameObject = g; k.ResetClone();
				g._components.Add(k); map[c] = k;
			}
			if (parent != null) { t._parent = parent; parent._children.Add(t); }
			foreach (var ch in src.transform._children.ToList()) Copy(ch.gameObject, t, map).SetActiveQuiet(ch.gameObject.activeSelf);
			return g;
		}
		/// <summary>
		/// Only direct Object fields, one-dimensional arrays of an Object subclass and List&lt;&gt;
		/// fields are remapped here. References held inside nested serializable classes keep
		/// pointing at the original tree, whereas Unity remaps those too.
		/// </summary>
		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			for (var ty = c.GetType(); ty != null && ty != typeof(Component); ty = ty.BaseType)
				foreach (var f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.Name == "_gameObject" || f.IsInitOnly) continue;
					var v = f.GetValue(c);
					if (v is Object o && map.TryGetValue(o, out var n)) f.SetValue(c, n);
					else if (v is Array a && a.GetType().GetElementType().IsSubclassOf(typeof(Object)))
					{
						var b = (Array)a.Clone(); bool ch = false;
						for (int i = 0; i < b.Length; i++) if (b.GetValue(i) is Object e && map.TryGetValue(e, out var m)) { b.SetValue(m, i); ch = true; }
						if (ch) f.SetValue(c, b);
					}
					else if (v is System.Collections.IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
					{
						var b = (System.Collections.IList)Activator.CreateInstance(v.GetType());
						foreach (var e in l) b.Add(e is Object eo && map.TryGetValue(eo, out var m) ? m : e);
						f.SetValue(c, b);
					}
				}
		}

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type t) => FindObjectsOfType(t).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		/// <summary>
		/// Only components of active objects are gathered, so asking for GameObject gives an empty
		/// result here, whereas Unity's FindObjectsOfType also returns GameObjects.
		/// </summary>
		public static Object[] FindObjectsOfType(Type t) => EngineLoop.Objects.Where(g => g.activeInHierarchy)
			.SelectMany(g => g._components.Where(t.IsInstanceOfType)).ToArray();
	}

	public class GameObject : Object
	{
		internal List<Component> _components = new List<Component>();
		internal bool _active = true, _keep;
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public Transform transform => (Transform)_components[0];
		public GameObject gameObject => this;
		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool active)
		{
			this.name = name; _active = active;
			_components.Add(new Transform { _gameObject = this });
			EngineLoop.Objects.Add(this);
		}
		public bool activeSelf => _active;
		public bool activeInHierarchy => _active && !_destroyed && (transform._parent == null || transform._parent.gameObject.activeInHierarchy);
		internal void SetActiveQuiet(bool v) => _active = v;
		public void SetActive(bool value)
		{
			if (_destroyed) return;
			bool was = activeInHierarchy; _active = value;
			if (was != activeInHierarchy) EngineLoop.Propagate(this, !was);
		}
		public bool CompareTag(string t) => tag == t;

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type t)
		{
			foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			if (t == typeof(RectTransform))
			{
				if (transform is RectTransform r0) return r0;
				var r = new RectTransform { _gameObject = this, _parent = transform._parent, _children = transform._children, _lp = transform._lp, _lr = transform._lr, _ls = transform._ls };
				if (r._parent != null) r._parent._children[r._parent._children.IndexOf(transform)] = r;
				foreach (var ch in r._children) ch._parent = r;
				transform._destroyed = true; _components[0] = r;
				return r;
			}
			var c = (Component)Activator.CreateInstance(t, true);
			c._gameObject = this;
			_components.Add(c);
			if (c is MonoBehaviour m) { EngineLoop.Behaviours.Add(m); if (activeInHierarchy) EngineLoop.Activate(m); }
			return c;
		}
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type t) => _components.FirstOrDefault(c => t.IsInstanceOfType(c) && !c._destroyed);
		public T[] GetComponents<T>() => _components.Where(c => c is T && !c._destroyed).Cast<T>().ToArray();
		IEnumerable<GameObject> Tree(bool all)
		{
			if (!all && !activeInHierarchy) yield break;
			yield return this;
			foreach (var ch in transform._children.ToList()) foreach (var g in ch.gameObject.Tree(all)) yield return g;
		}
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();
		public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => Tree(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t._parent) if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent<T>() is T c && c != null) return c;
			return default;
		}
		public void SendMessage(string method) => SendMessage(method, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string method, object value) => SendMessage(method, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string method, SendMessageOptions options) => SendMessage(method, null, options);
		public void SendMessage(string method, object value, SendMessageOptions options)
		{
			bool any = false;
			foreach (var m in _components.OfType<MonoBehaviour>().ToList()) any |= EngineLoop.Call(m, method, value == null ? null : new[] { value });
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + method + " has no receiver!");
		}
		public static GameObject Find(string name)
		{
			if (name.Contains('/'))
			{
				var parts = name.TrimStart('/').Split('/', 2);
				foreach (var g in EngineLoop.Objects.ToList()) if (g.transform._parent == null && g.name == parts[0] && g.activeInHierarchy) { var t = g.transform.Find(parts[1]); if (t != null && t.gameObject.activeInHierarchy) return t.gameObject; }
				return null;
			}
			return EngineLoop.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		public static GameObject[] FindGameObjectsWithTag(string tag) => EngineLoop.Objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
	}

	public class Component : Object
	{
		internal GameObject _gameObject;
		public GameObject gameObject => _gameObject;
		public Transform transform => _gameObject?.transform;
		public override string name { get => _gameObject?.name; set { if (_gameObject != null) _gameObject.name = value; } }
		public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }
		internal virtual void ResetClone() { }
		public bool CompareTag(string t) => _gameObject.tag == t;
		public T GetComponent<T>() => _gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();
		public T GetComponentInChildren<T>(bool includeInactive) => _gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => _gameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled
		{
			get => _enabled;
			set { if (_enabled == value) return; _enabled = value; if (this is MonoBehaviour m) EngineLoop.EnabledChanged(m); }
		}
		public bool isActiveAndEnabled => _enabled && !_destroyed && _gameObject != null && _gameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool _awake, _onEnabled, _started;
		internal List<Coroutine> _coroutines = new List<Coroutine>();
		internal override void ResetClone() { _awake = _onEnabled = _started = false; _coroutines = new List<Coroutine>(); EngineLoop.Behaviours.Add(this); }
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (_gameObject == null || !_gameObject.activeInHierarchy || _destroyed) { Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!"); return null; }
			var c = new Coroutine(this, routine);
			_coroutines.Add(c);
			c.Step();
			return c;
		}
		public void StopCoroutine(Coroutine c) { if (c != null) c.Stop(); }
		public void StopCoroutine(IEnumerator e) { foreach (var c in _coroutines.ToList()) if (c.Root == e) c.Stop(); }
		public void StopAllCoroutines() { foreach (var c in _coroutines.ToList()) c.Stop(); }
		public void Invoke(string method, float time) => EngineLoop.Invokes.Add((this, method, Time.time + time));
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type t)
		{
			var o = (ScriptableObject)Activator.CreateInstance(t, true);
			EngineLoop.Call(o, "Awake", null);
			EngineLoop.Call(o, "OnEnable", null);
			return o;
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal List<Transform> _children = new List<Transform>();
		internal Vector3 _lp, _ls = Vector3.one;
		internal Quaternion _lr = Quaternion.identity;
		public Vector3 localPosition { get => _lp; set => _lp = value; }
		public Quaternion localRotation { get => _lr; set => _lr = value; }
		public Vector3 localScale { get => _ls; set => _ls = value; }
		public Vector3 localEulerAngles { get => _lr.eulerAngles; set => _lr = Quaternion.Euler(value); }
		public Quaternion rotation { get => _parent == null ? _lr : _parent.rotation * _lr; set => _lr = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => _parent == null ? _ls : Vector3.Scale(_parent.lossyScale, _ls);
		public Vector3 position { get => _parent == null ? _lp : _parent.TransformPoint(_lp); set => _lp = _parent == null ? value : _parent.InverseTransformPoint(value); }
		public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
		public Vector3 InverseTransformPoint(Vector3 p) { var s = lossyScale; var v = Quaternion.Inverse(rotation) * (p - position); return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z)); }
		static float Div(float a, float b) => b == 0 ? 0 : a / b;
		public Transform parent { get => _parent; set => SetParent(value, true); }
		public Transform root => _parent == null ? this : _parent.root;
		public int childCount => _children.Count;
		public Transform GetChild(int i) => _children[i];
		/// <summary>
		/// With no parent these do nothing here, whereas Unity reorders root objects within the
		/// scene.
		/// </summary>
		public void SetAsFirstSibling() { _parent?._children.Remove(this); _parent?._children.Insert(0, this); }
		public void SetAsLastSibling() { _parent?._children.Remove(this); _parent?._children.Add(this); }
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == _parent) return;
			var g = gameObject; bool was = g.activeInHierarchy;
			Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
			_parent?._children.Remove(this);
			_parent = p;
			p?._children.Add(this);
			if (worldPositionStays) { position = wp; rotation = wr; var ps = p == null ? Vector3.one : p.lossyScale; _ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z)); }
			if (was != g.activeInHierarchy) EngineLoop.Propagate(g, !was);
		}
		public Transform Find(string n)
		{
			var t = this;
			foreach (var part in n.Split('/')) { t = t._children.FirstOrDefault(c => c.name == part); if (t == null) return null; }
			return t;
		}
		public Transform FindChild(string n) => Find(n);
		public void Translate(float x, float y, float z) => position += rotation * new Vector3(x, y, z);
		public IEnumerator GetEnumerator() => _children.ToList().GetEnumerator();
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	/// <summary>
	/// The bounds are discarded here; Unity's attribute keeps them in its min and max fields.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string m) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		/// <summary>
		/// Only one required type per attribute here; Unity also has constructors taking two or
		/// three types.
		/// </summary>
		public RequireComponent(Type t) { m_Type0 = t; }
	}
}
