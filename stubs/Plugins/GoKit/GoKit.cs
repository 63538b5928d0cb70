// Stand-in for GoKit: tweens move their target's properties (found BY NAME via reflection: "localPosition", "color", "intensity", ...) on the
// frame clock. Driver: Go is a MonoBehaviour on a hidden "GoKit" GameObject (DontDestroyOnLoad) created by the first Go.addTween; its Update
// advances every running tween by Time.deltaTime * timeScale, then fires onBegin/onUpdate/onComplete. Path tweens move position only (no look-at).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public enum GoEaseType { Linear, SineOut, QuadIn, QuadOut, QuadInOut, CubicIn, CubicOut, BackIn, BackOut }
public enum GoTweenState { Running, Paused, Complete, Destroyed }
public enum GoLoopType { RestartFromBeginning, PingPong }
public enum GoLookAtType { None, NextPathNode }

public class Go : MonoBehaviour
{
	static Go instance;
	static readonly List<AbstractGoTween> tweens = new List<AbstractGoTween>();

	public static GoTween to(object target, float duration, GoTweenConfig config) { var t = new GoTween(target, duration, config); addTween(t); return t; }

	public static void addTween(AbstractGoTween tween)
	{
		if (!tweens.Contains(tween)) tweens.Add(tween);
		if (instance == null) { var go = new GameObject("GoKit") { hideFlags = HideFlags.HideAndDontSave }; DontDestroyOnLoad(go); instance = go.AddComponent<Go>(); }
	}

	public static List<AbstractGoTween> tweensWithId(int id) { return tweens.Where(t => t.id == id).ToList(); }
	public static List<GoTween> tweensWithTarget(object target) { return tweens.SelectMany(t => t.all()).OfType<GoTween>().Where(t => Equals(t.target, target)).ToList(); }
	public static void killAllTweensWithTarget(object target) { foreach (var t in tweensWithTarget(target)) t.destroy(); }
	public static void killAllTweens() { foreach (var t in tweens.ToList()) t.destroy(); tweens.Clear(); }
	internal static void removeTween(AbstractGoTween t) { tweens.Remove(t); }

	void OnDestroy() { if (instance == this) tweens.Clear(); }

	void Update()
	{
		foreach (var t in tweens.ToList())
		{
			if (t.state != GoTweenState.Running) continue;
			try { t.goTo(t.totalElapsedTime + Time.deltaTime * t.timeScale); }
			catch (Exception e) { Debug.LogException(e); t.destroy(); }
			if (t.state == GoTweenState.Destroyed || (t.state == GoTweenState.Complete && t.autoRemoveOnComplete)) tweens.Remove(t);
		}
	}
}

public abstract class AbstractGoTween
{
	public int id;
	public GoTweenState state;
	public float duration, timeScale = 1;
	internal float delay, totalElapsedTime;
	internal int iterations = 1;
	internal GoLoopType loopType;
	public bool autoRemoveOnComplete = true;
	protected Action<AbstractGoTween> onBeginHandler, onUpdateHandler, onCompleteHandler;
	bool began;

	internal float totalDuration { get { return iterations < 0 ? float.PositiveInfinity : delay + duration * iterations; } }
	public void setOnBeginHandler(Action<AbstractGoTween> h) { onBeginHandler = h; }
	public void setOnUpdateHandler(Action<AbstractGoTween> h) { onUpdateHandler = h; }
	public void setOnCompleteHandler(Action<AbstractGoTween> h) { onCompleteHandler = h; }
	public void play() { if (state == GoTweenState.Paused) state = GoTweenState.Running; }
	public void destroy() { state = GoTweenState.Destroyed; Go.removeTween(this); }
	internal virtual IEnumerable<AbstractGoTween> all() { yield return this; }
	protected virtual bool isValid() { return true; }
	protected virtual void onBegin() { }
	protected abstract void apply(float time);

	public void goTo(float time)
	{
		if (state == GoTweenState.Complete || state == GoTweenState.Destroyed) return;
		if (!isValid()) { destroy(); return; }
		totalElapsedTime = time;
		if (time < delay) return;
		if (!began) { began = true; onBegin(); onBeginHandler?.Invoke(this); }
		float local = time - delay;
		bool done = iterations >= 0 && local >= duration * iterations;
		int iter = done ? iterations - 1 : duration > 0 ? (int)(local / duration) : 0;
		float t = done ? duration : local - iter * duration;
		apply(loopType == GoLoopType.PingPong && iter % 2 == 1 ? duration - t : t);
		onUpdateHandler?.Invoke(this);
		if (done) { state = GoTweenState.Complete; onCompleteHandler?.Invoke(this); }
	}

	internal static float ease(GoEaseType e, float t)
	{
		const float s = 1.70158f;
		switch (e)
		{
			case GoEaseType.SineOut: return Mathf.Sin(t * Mathf.PI / 2);
			case GoEaseType.QuadIn: return t * t;
			case GoEaseType.QuadOut: return t * (2 - t);
			case GoEaseType.QuadInOut: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
			case GoEaseType.CubicIn: return t * t * t;
			case GoEaseType.CubicOut: t -= 1; return t * t * t + 1;
			case GoEaseType.BackIn: return t * t * ((s + 1) * t - s);
			case GoEaseType.BackOut: t -= 1; return t * t * ((s + 1) * t + s) + 1;
			default: return t;
		}
	}
}

public class GoTween : AbstractGoTween
{
	public object target;
	readonly GoTweenConfig config;

	public GoTween(object target, float duration, GoTweenConfig config, Action<AbstractGoTween> onComplete = null)
	{
		this.target = target; this.duration = duration; this.config = config;
		delay = config.delay; iterations = config.iterations; loopType = config.loopType;
		onBeginHandler = config.onBeginHandler; onUpdateHandler = config.onUpdateHandler; onCompleteHandler = onComplete ?? config.onCompleteHandler;
	}

	protected override bool isValid() { return !(target is UnityEngine.Object o) || o != null; }
	protected override void onBegin() { foreach (var p in config.properties) p.init(target); }
	protected override void apply(float time)
	{
		float t = ease(config.easeType, duration > 0 ? Mathf.Clamp01(time / duration) : 1);
		foreach (var p in config.properties) p.tick(t);
	}
}

public abstract class AbstractGoTweenCollection : AbstractGoTween
{
	protected readonly List<KeyValuePair<float, AbstractGoTween>> items = new List<KeyValuePair<float, AbstractGoTween>>();
	protected AbstractGoTweenCollection() { state = GoTweenState.Paused; Go.addTween(this); }
	protected void add(float start, AbstractGoTween tween) { items.Add(new KeyValuePair<float, AbstractGoTween>(start, tween)); duration = Mathf.Max(duration, start + tween.totalDuration); }
	internal override IEnumerable<AbstractGoTween> all() { return base.all().Concat(items.SelectMany(i => i.Value.all())); }
	protected override void apply(float time) { foreach (var i in items.ToList()) if (time >= i.Key) i.Value.goTo(time - i.Key); }
}

public class GoTweenChain : AbstractGoTweenCollection
{
	public GoTweenChain append(AbstractGoTween tween) { add(duration, tween); return this; }
	public GoTweenChain appendDelay(float seconds) { duration += seconds; return this; }
}

public class GoTweenFlow : AbstractGoTweenCollection
{
	public GoTweenFlow insert(float startTime, AbstractGoTween tween) { add(startTime, tween); return this; }
}

public class GoTweenConfig
{
	internal readonly List<AbstractTweenProperty> properties = new List<AbstractTweenProperty>();
	internal GoEaseType easeType = GoEaseType.Linear;
	internal float delay;
	internal int iterations = 1;
	internal GoLoopType loopType;
	internal Action<AbstractGoTween> onBeginHandler, onUpdateHandler, onCompleteHandler;

	GoTweenConfig prop(string name, object end, bool relative) { properties.Add(new NamedTweenProperty(name, end, relative)); return this; }
	public GoTweenConfig position(Vector3 end, bool isRelative = false) { return prop("position", end, isRelative); }
	public GoTweenConfig localPosition(Vector3 end, bool isRelative = false) { return prop("localPosition", end, isRelative); }
	public GoTweenConfig scale(Vector3 end, bool isRelative = false) { return prop("localScale", end, isRelative); }
	public GoTweenConfig scale(float end, bool isRelative = false) { return prop("localScale", new Vector3(end, end, end), isRelative); }
	public GoTweenConfig eulerAngles(Vector3 end, bool isRelative = false) { return prop("eulerAngles", end, isRelative); }
	public GoTweenConfig localEulerAngles(Vector3 end, bool isRelative = false) { return prop("localEulerAngles", end, isRelative); }
	public GoTweenConfig localRotation(Vector3 end, bool isRelative = false) { return prop("localEulerAngles", end, isRelative); }
	public GoTweenConfig colorProp(string name, Color end, bool isRelative = false) { return prop(name, end, isRelative); }
	public GoTweenConfig floatProp(string name, float end, bool isRelative = false) { return prop(name, end, isRelative); }
	public GoTweenConfig vector2Prop(string name, Vector2 end, bool isRelative = false) { return prop(name, end, isRelative); }
	public GoTweenConfig positionPath(GoSpline path, bool isRelative = false, GoLookAtType lookAtType = GoLookAtType.None) { return addTweenProperty(new PositionPathTweenProperty(path, isRelative, false, lookAtType)); }
	public GoTweenConfig addTweenProperty(AbstractTweenProperty p) { properties.Add(p); return this; }
	public GoTweenConfig setEaseType(GoEaseType e) { easeType = e; return this; }
	public GoTweenConfig setIterations(int n, GoLoopType type = GoLoopType.RestartFromBeginning) { iterations = n; loopType = type; return this; }
	public GoTweenConfig onBegin(Action<AbstractGoTween> h) { onBeginHandler = h; return this; }
	public GoTweenConfig onComplete(Action<AbstractGoTween> h) { onCompleteHandler = h; return this; }
}

public abstract class AbstractTweenProperty
{
	internal abstract void init(object target);
	internal abstract void tick(float t);
}

class NamedTweenProperty : AbstractTweenProperty
{
	readonly string name; readonly object end; readonly bool relative;
	object target, from, to; PropertyInfo prop; FieldInfo field;
	public NamedTweenProperty(string name, object end, bool relative) { this.name = name; this.end = end; this.relative = relative; }

	internal override void init(object t)
	{
		target = t;
		prop = t.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		if (prop == null) field = t.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance) ?? throw new MissingMemberException(t.GetType().Name, name);
		from = prop != null ? prop.GetValue(t) : field.GetValue(t);
		to = relative ? lerp(from, end, 1, true) : end;
	}

	internal override void tick(float t) { var v = lerp(from, to, t, false); if (prop != null) prop.SetValue(target, v); else field.SetValue(target, v); }

	static object lerp(object a, object b, float t, bool add)
	{
		switch (a)
		{
			case float f: return add ? f + (float)b : f + ((float)b - f) * t;
			case Vector2 v: return add ? v + (Vector2)b : v + ((Vector2)b - v) * t;
			case Vector3 v: return add ? v + (Vector3)b : v + ((Vector3)b - v) * t;
			case Color c: return add ? c + (Color)b : c + ((Color)b - c) * t;
			default: throw new NotSupportedException("GoKit stand-in cannot tween " + a?.GetType());
		}
	}
}

public class PositionPathTweenProperty : AbstractTweenProperty
{
	readonly GoSpline path; readonly bool relative, local;
	Transform target; Vector3 start;
	public PositionPathTweenProperty(GoSpline path, bool isRelative = false, bool useLocalPosition = false, GoLookAtType lookAtType = GoLookAtType.None) { this.path = path; relative = isRelative; local = useLocalPosition; }
	internal override void init(object t) { target = (Transform)t; start = local ? target.localPosition : target.position; }
	internal override void tick(float t) { var p = path.getPointOnPath(t) + (relative ? start : Vector3.zero); if (local) target.localPosition = p; else target.position = p; }
}

public class GoSpline
{
	readonly Vector3[] nodes;
	public GoSpline(Vector3[] nodes) { this.nodes = nodes; }
	public Vector3 getPointOnPath(float t)
	{
		var p = (Vector3[])nodes.Clone();
		for (int n = p.Length - 1; n > 0; n--) for (int i = 0; i < n; i++) p[i] = p[i] + (p[i + 1] - p[i]) * t;
		return p[0];
	}
}
