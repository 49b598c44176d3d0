// Plain stand-in for the Unity engine: objects, components, behaviours and the frame loop (no rendering).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// Objects, components and the frame loop follow Unity's lifecycle and null rules, but
	/// transforms hold no geometry: position, localPosition, rotation and localEulerAngles are
	/// separate fields that never update one another. A frame runs only when the host calls
	/// EngineLoop.Step. A coroutine can wait on end of frame, an AsyncOperation, a WWW or another
	/// coroutine; any other yielded value waits one frame.
	/// </summary>
	public class Object
	{
		internal bool destroyed;
		public virtual string name { get; set; }

		public static void Destroy(Object obj) { if (obj != null) EngineLoop.pending.Add(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			var g = target as GameObject ?? (target as Component)?.gameObject;
			if (g != null) g.keep = true;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (var g in EngineLoop.objects)
				if (g.activeInHierarchy)
					foreach (var c in g.comps) if (c is T t) return t;
			return null;
		}

		// Like Unity, a destroyed object equals null.
		public static bool operator ==(Object a, Object b)
		{
			bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return o is Object x ? this == x : o == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }
	}

	public class GameObject : Object
	{
		internal List<Component> comps = new List<Component>();
		internal bool active = true, keep;
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			comps.Add(transform);
			EngineLoop.objects.Add(this);
			foreach (var t in components) AddComponent(t);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (ReferenceEquals(transform.parentT, null) || transform.parentT.gameObject.activeInHierarchy); } }
		public void SetActive(bool value) { if (active != value) EngineLoop.Change(this, () => active = value); }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			var old = transform;
			if (typeof(Transform).IsAssignableFrom(type))
			{
				// A RectTransform takes the place of the plain Transform, as in Unity.
				if (type.IsInstanceOfType(old)) return old;
				var n = (Transform)Activator.CreateInstance(type, true);
				n.gameObject = this; n.parentT = old.parentT; n.children = old.children;
				foreach (var c in n.children) c.parentT = n;
				if (!ReferenceEquals(n.parentT, null)) n.parentT.children[n.parentT.children.IndexOf(old)] = n;
				comps[0] = n; old.destroyed = true;
				return transform = n;
			}
			var comp = (Component)Activator.CreateInstance(type, true);
			comp.gameObject = this;
			comps.Add(comp);
			if (comp is MonoBehaviour b)
			{
				EngineLoop.behaviours.Add(b);
				if (activeInHierarchy) EngineLoop.Wake(b);
			}
			return comp;
		}

		public GameObject gameObject { get { return this; } }
		public T GetComponent<T>()
		{
			foreach (var c in comps) if (c is T t) return t;
			return default(T);
		}
		public T[] GetComponents<T>() { return comps.OfType<T>().ToArray(); }
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
	}

	public class Transform : Component
	{
		internal Transform parentT;
		internal List<Transform> children = new List<Transform>();
		public Vector3 position, localPosition, localEulerAngles, localScale = Vector3.one;
		public Quaternion rotation = Quaternion.identity;

		public Transform parent { get { return parentT; } set { SetParent(value); } }

		/// <summary>
		/// worldPositionStays is ignored and no position field changes, whereas Unity recomputes
		/// the local values to keep the world pose when it is true.
		/// </summary>
		public void SetParent(Transform parent, bool worldPositionStays = true)
		{
			EngineLoop.Change(gameObject, () =>
			{
				parentT?.children.Remove(this);
				parentT = parent;
				parent?.children.Add(this);
			});
		}

		List<Transform> Siblings()
		{
			return parentT?.children ?? EngineLoop.objects.Select(g => g.transform).Where(t => ReferenceEquals(t.parentT, null)).ToList();
		}
		public int GetSiblingIndex() { return Siblings().IndexOf(this); }
		public void SetAsLastSibling()
		{
			if (!ReferenceEquals(parentT, null)) { parentT.children.Remove(this); parentT.children.Add(this); }
			else { EngineLoop.objects.Remove(gameObject); EngineLoop.objects.Add(gameObject); }
		}
		/// <summary>
		/// Only localEulerAngles changes here; rotation stays as it was, unlike Unity, where Rotate
		/// turns the rotation.
		/// </summary>
		public void Rotate(float xAngle, float yAngle, float zAngle) { localEulerAngles += new Vector3(xAngle, yAngle, zAngle); }
	}

	public class RectTransform : Transform
	{
		public enum Axis { Horizontal, Vertical }
		public Vector2 sizeDelta;
		/// <summary>
		/// Sets sizeDelta to size whatever the anchors, whereas Unity derives sizeDelta from the
		/// anchors, so the two match there only when the anchors on that axis coincide.
		/// </summary>
		public void SetSizeWithCurrentAnchors(Axis axis, float size) { if (axis == Axis.Horizontal) sizeDelta.x = size; else sizeDelta.y = size; }
	}

	public class Behaviour : Component
	{
		bool on = true;
		public bool enabled
		{
			get { return on; }
			set
			{
				if (on == value) return;
				on = value;
				if (this is MonoBehaviour m && m.awoken && gameObject.activeInHierarchy) EngineLoop.Send(m, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartRoutine(this, routine); }
		public void StopAllCoroutines() { EngineLoop.StopRoutines(this); }
		public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineLoop.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { EngineLoop.invokes.RemoveAll(i => ReferenceEquals(i.o, this)); }
		public void CancelInvoke(string methodName) { EngineLoop.invokes.RemoveAll(i => ReferenceEquals(i.o, this) && i.n == methodName); }
		public bool IsInvoking(string methodName) { return EngineLoop.invokes.Exists(i => ReferenceEquals(i.o, this) && i.n == methodName); }
		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int at;
		internal bool done;
	}

	// The host's side of the engine: steps frames and delivers Unity's messages.
	public static class EngineLoop
	{
		internal class Inv { public MonoBehaviour o; public string n; public double due; public float rate; }
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Inv> invokes = new List<Inv>();
		internal static List<Coroutine> routines = new List<Coroutine>();
		internal static List<Object> pending = new List<Object>();
		internal static double now;
		static int seq;
		static Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

		public static void Step(float seconds = 1f / 60f)
		{
			Flush();
			Time.unscaledDeltaTime = seconds;
			Time.deltaTime = seconds * Time.timeScale;
			now += Time.deltaTime;
			Time.time = (float)now;
			foreach (var g in objects)
				foreach (var c in g.comps) if (c is AudioSource a && a.isPlaying) a.time += seconds;
			int fs = ++seq;
			foreach (var b in Live()) if (!b.started) { b.started = true; Send(b, "Start"); }
			foreach (var b in Live()) if (b.started) Send(b, "Update");
			foreach (var i in invokes.ToArray())
				if (invokes.Contains(i) && now + 1e-6 >= i.due)
				{
					if (i.rate < 0) invokes.Remove(i); else i.due += i.rate;
					if (!Send(i.o, i.n)) Debug.LogWarning("Trying to Invoke method: " + i.o.GetType().Name + "." + i.n + " couldn't be called.");
				}
			Resume(c => c.at < fs && !(c.wait is WaitForEndOfFrame) && Ready(c.wait));
			foreach (var b in Live()) if (b.started) Send(b, "LateUpdate");
			int es = ++seq;
			Resume(c => c.at < es && c.wait is WaitForEndOfFrame);
			Flush();
			string scene = SceneManager.pending;
			if (scene != null)
			{
				SceneManager.pending = null;
				foreach (var g in objects.Where(g => ReferenceEquals(g.transform.parentT, null) && !g.keep).ToList()) Kill(g);
				Flush();
				SceneManager.active = scene;
				SceneManager.onSceneLoaded?.Invoke(scene);
			}
			Input.keysDown.Clear();
		}

		public static bool RunUntil(Func<bool> done, int maxFrames = 600, float seconds = 1f / 60f)
		{
			for (int i = 0; i < maxFrames && !done(); i++)
			{
				Step(seconds);
				if (WWW.pending > 0) Thread.Sleep(5);
			}
			return done();
		}

		public static void Reset()
		{
			pending.Clear();
			while (objects.Count > 0) Kill(objects[objects.Count - 1]);
			pending.Clear(); invokes.Clear(); routines.Clear(); behaviours.Clear();
			SceneManager.pending = null;
			SceneManager.active = "";
			now = 0;
			Time.time = Time.deltaTime = Time.unscaledDeltaTime = 0f;
			Time.timeScale = 1f;
			Input.keysDown.Clear();
		}

		// Stand-in hook: the engine logs a script's exception and goes on; a test may have it thrown.
		public static bool throwErrors;

		static void Fail(Exception e)
		{
			Debug.LogError(e);
			if (throwErrors) throw e;
		}

		public static void Broadcast(string method, params object[] args)
		{
			foreach (var b in behaviours.ToArray())
				if (!b.destroyed && b.gameObject.activeInHierarchy) Send(b, method, args);
		}

		static IEnumerable<MonoBehaviour> Live()
		{
			foreach (var b in behaviours.ToArray())
				if (!b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy) yield return b;
		}

		// Finds a message by name, whatever its access: one taking args.Length parameters, else none.
		internal static bool Send(MonoBehaviour b, string method, object[] args = null)
		{
			int n = args == null ? 0 : args.Length;
			var key = (b.GetType(), method, n);
			if (!cache.TryGetValue(key, out var m))
			{
				for (var t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					var ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(x => x.Name == method).ToArray();
					m = ms.FirstOrDefault(x => x.GetParameters().Length == n) ?? ms.FirstOrDefault(x => x.GetParameters().Length == 0);
				}
				cache[key] = m;
			}
			if (m == null) return false;
			try { m.Invoke(b, m.GetParameters().Length == 0 ? null : args); }
			catch (TargetInvocationException e) { Fail(e.InnerException); }
			return true;
		}

		internal static void Wake(MonoBehaviour b)
		{
			if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
			if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
		}

		// Runs act, then sends OnEnable/OnDisable to the objects under g whose active state it changed.
		internal static void Change(GameObject g, Action act)
		{
			var l = new List<GameObject> { g };
			for (int i = 0; i < l.Count; i++) foreach (var t in l[i].transform.children) l.Add(t.gameObject);
			var was = l.Select(x => x.activeInHierarchy).ToList();
			act();
			for (int i = 0; i < l.Count; i++)
				if (l[i].activeInHierarchy != was[i])
					foreach (var b in l[i].comps.OfType<MonoBehaviour>().ToList())
						if (was[i]) { if (b.enabled && b.awoken) Send(b, "OnDisable"); StopRoutines(b); }
						else Wake(b);
		}

		internal static void AddInvoke(MonoBehaviour b, string n, float time, float rate)
		{
			invokes.Add(new Inv { o = b, n = n, due = now + time, rate = rate });
		}

		internal static Coroutine StartRoutine(MonoBehaviour b, IEnumerator e)
		{
			if (!b.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + b.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = b };
			c.stack.Push(e);
			routines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopRoutines(MonoBehaviour b)
		{
			foreach (var c in routines.Where(c => ReferenceEquals(c.owner, b)).ToList()) Stop(c);
		}

		static void Stop(Coroutine c) { c.done = true; routines.Remove(c); }

		static bool Ready(object w)
		{
			return w is AsyncOperation a ? a.isDone : w is WWW x ? x.isDone : w is Coroutine r ? r.done : true;
		}

		static void Resume(Func<Coroutine, bool> due)
		{
			foreach (var c in routines.ToArray()) if (!c.done && due(c)) Advance(c);
		}

		// Runs a coroutine to its next wait; a yielded IEnumerator runs at once as a sub-coroutine.
		static void Advance(Coroutine c)
		{
			while (!c.done)
			{
				var top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception ex) { Stop(c); Fail(ex); return; }
				if (!more) { c.stack.Pop(); if (c.stack.Count == 0) Stop(c); continue; }
				if (top.Current is IEnumerator sub) { c.stack.Push(sub); continue; }
				c.wait = top.Current;
				c.at = seq;
				return;
			}
		}

		static void Flush()
		{
			while (pending.Count > 0)
			{
				var o = pending[0];
				pending.RemoveAt(0);
				if (o != null) Kill(o);
			}
		}

		internal static void Kill(Object o)
		{
			if (o.destroyed || o is Transform) return;
			if (o is GameObject g)
			{
				foreach (var t in g.transform.children.ToArray()) Kill(t.gameObject);
				foreach (var c in g.comps.ToArray()) Kill(c);
				g.transform.parentT?.children.Remove(g.transform);
				objects.Remove(g);
				g.transform.destroyed = true;
			}
			else if (o is Component c)
			{
				if (c is MonoBehaviour b)
				{
					if (b.awoken)
					{
						if (b.enabled && b.gameObject.activeInHierarchy) Send(b, "OnDisable");
						Send(b, "OnDestroy");
					}
					behaviours.Remove(b);
					invokes.RemoveAll(i => ReferenceEquals(i.o, b));
					StopRoutines(b);
				}
				c.gameObject.comps.Remove(c);
			}
			o.destroyed = true;
		}
	}
}
