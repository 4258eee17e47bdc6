// Stands in for the Unity player loop, driven by the start program and the tests: the scene registry,
// the lifecycle by reflection (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy),
// coroutines, Invoke timers, messages, Instantiate (deep clone) and the deferred Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Headless
	{
		/// <summary>Unscaled seconds per frame.</summary>
		public static float FrameTime = 1f / 30f;
		/// <summary>Exceptions thrown by game code in lifecycle methods, coroutines, Invoke and messages (each is logged and the frame goes on).</summary>
		public static int ExceptionCount;
		/// <summary>Called by LoadLevel once the old scene is gone, to build the named scene (set by the start program).</summary>
		public static Action<string> SceneBuilder;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		const BindingFlags All = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal sealed class Invocation { internal MonoBehaviour owner; internal string name; internal float due; }

		/// <summary>One frame: Start (not yet started, active and enabled), Update, coroutine steps, Invoke timers, LateUpdate, then the end of frame (WaitForEndOfFrame, deferred Destroy).</summary>
		public static void Step()
		{
			Time.deltaTime = FrameTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += FrameTime;
			Time.frameCount++;
			for (bool any = true; any; )
			{
				any = false;
				foreach (MonoBehaviour b in behaviours.ToArray())
					if (!b.started && b.live && !b.destroyed)
					{
						b.started = any = true;
						IEnumerator e = Call(b, "Start") as IEnumerator;
						if (e != null) StartRoutine(b, e, null);
					}
			}
			Each("Update");
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && !(c.wait is WaitForEndOfFrame) && Ready(c)) Advance(c);
			foreach (Invocation i in invokes.ToArray())
				if (i.due <= Time.time + 1e-5f && invokes.Remove(i)) Call(i.owner, i.name);
			Each("LateUpdate");
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && c.wait is WaitForEndOfFrame) Advance(c);
			coroutines.RemoveAll(c => c.done);
			while (destroyQueue.Count > 0)
			{
				Object[] d = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in d) DestroyNow(o);
			}
			objects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}

		public static void RunFrames(int n) { for (int i = 0; i < n; i++) Step(); }

		/// <summary>Runs frames until the condition holds (checked before each frame); false if it still fails after maxFrames.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				Step();
			}
			return condition();
		}

		/// <summary>Scene switch (Application.LoadLevel/LoadLevelAsync call this): destroys at once every root not marked by DontDestroyOnLoad, then calls SceneBuilder.</summary>
		public static void LoadLevel(string name)
		{
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && !g.persistent && (object)g.transform.parentTransform == null) DestroyNow(g);
			if (SceneBuilder != null) SceneBuilder(name);
		}

		/// <summary>Destroys every object (persistent ones too), drops all coroutines and timers, and resets the clock and ExceptionCount.</summary>
		public static void ResetAll()
		{
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && (object)g.transform.parentTransform == null) DestroyNow(g);
			objects.Clear();
			behaviours.Clear();
			destroyQueue.Clear();
			coroutines.Clear();
			invokes.Clear();
			Time.time = Time.deltaTime = Time.realtimeSinceStartup = 0;
			Time.frameCount = 0;
			Time.timeScale = 1;
			ExceptionCount = 0;
		}

		static void Each(string method)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.live && b.started && !b.destroyed) Call(b, method);
		}

		internal static void Log(Exception e)
		{
			ExceptionCount++;
			Debug.LogException(e);
		}

		// Parameterless instance method of that name, the most derived one, public or not (base classes' private ones too).
		static MethodInfo Method(Type type, string name)
		{
			MethodInfo m;
			if (methods.TryGetValue((type, name), out m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
				m = t.GetMethod(name, All, null, Type.EmptyTypes, null);
			return methods[(type, name)] = m;
		}

		internal static object Call(object target, string name)
		{
			MethodInfo m = Method(target.GetType(), name);
			if (m == null) return null;
			try { return m.Invoke(target, null); }
			catch (TargetInvocationException e) { Log(e.InnerException); return null; }
		}

		internal static Component NewComponent(GameObject g, Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = g;
			g.components.Add(c);
			MonoBehaviour m = c as MonoBehaviour;
			if ((object)m != null) behaviours.Add(m);
			return c;
		}

		// Brings the behaviours of g (and its children), or only `only`, in line with the active and enabled
		// state: Awake on first activation, OnEnable/OnDisable on changes, coroutines stopped when inactive.
		internal static void Refresh(GameObject g, Behaviour only = null)
		{
			if ((object)g == null || g.destroyed) return;
			List<Component> cs = g.components;
			for (int i = 0; i < cs.Count; i++)
			{
				Behaviour b = cs[i] as Behaviour;
				if ((object)b == null || b.destroyed || ((object)only != null && !ReferenceEquals(b, only))) continue;
				MonoBehaviour m = b as MonoBehaviour;
				bool on = g.activeInHierarchy;
				if (on && !b.awoken)
				{
					b.awoken = true;
					if ((object)m != null) Call(m, "Awake");
					on = g.activeInHierarchy;
				}
				if (!on && (object)m != null) StopRoutines(m);
				bool want = on && b.isEnabled && !b.destroyed;
				if (want != b.live)
				{
					b.live = want;
					if ((object)m != null) Call(m, want ? "OnEnable" : "OnDisable");
				}
			}
			if ((object)only == null)
				foreach (Transform t in g.transform.children.ToArray()) Refresh(t.go);
		}

		internal static Coroutine StartRoutine(MonoBehaviour b, IEnumerator e, string name)
		{
			if (e == null) return null;
			if (b.destroyed || !b.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + b.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = b, name = name };
			c.stack.Push(e);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopRoutines(MonoBehaviour b)
		{
			foreach (Coroutine c in coroutines)
				if (ReferenceEquals(c.owner, b)) c.done = true;
		}

		static bool Ready(Coroutine c)
		{
			Coroutine n = c.wait as Coroutine;
			if (n != null) return n.done;
			if (Time.frameCount <= c.frame) return false;
			if (c.wait is WaitForSeconds) return Time.time + 1e-5f >= c.until;
			AsyncOperation a = c.wait as AsyncOperation;
			return a == null || a.isDone;
		}

		// Runs the coroutine up to its next wait; a yielded IEnumerator runs nested, as a sub-coroutine.
		static void Advance(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator e = c.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception x) { Log(x); c.done = true; return; }
				if (c.done) return;
				if (!more)
				{
					c.stack.Pop();
					c.done = c.stack.Count == 0;
					continue;
				}
				object y = e.Current;
				if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
				c.wait = y;
				c.frame = Time.frameCount;
				WaitForSeconds w = y as WaitForSeconds;
				if (w != null) c.until = Time.time + w.seconds;
				return;
			}
		}

		// mode 0: the object itself; 1: also its ancestors; 2: also its descendants. Active objects only;
		// every MonoBehaviour with a method of that name taking 0 or 1 parameter receives it.
		internal static void Send(GameObject g, string name, object value, SendMessageOptions options, int mode)
		{
			List<Component> targets = new List<Component>();
			if (mode == 2) g.Collect(typeof(Transform), true, false, targets);
			else for (Transform t = g.transform; (object)t != null; t = mode == 1 ? t.parentTransform : null) targets.Add(t);
			bool received = false;
			foreach (Component t in targets)
			{
				if (!t.go.activeInHierarchy) continue;
				foreach (Component c in t.go.components.ToArray())
				{
					MonoBehaviour m = c as MonoBehaviour;
					if ((object)m == null || m.destroyed) continue;
					MethodInfo r = Receiver(m.GetType(), name, value);
					if (r == null) continue;
					received = true;
					ParameterInfo[] ps = r.GetParameters();
					object arg = value == null && ps.Length == 1 && ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : value;
					try { r.Invoke(m, ps.Length == 0 ? null : new object[] { arg }); }
					catch (TargetInvocationException e) { Log(e.InnerException); }
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		static MethodInfo Receiver(Type type, string name, object value)
		{
			MethodInfo none = null;
			for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(All))
				{
					if (m.Name != name) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 1 && (value == null || ps[0].ParameterType.IsInstanceOfType(value))) return m;
					if (ps.Length == 0 && none == null) none = m;
				}
			return none;
		}

		// Instantiate: a GameObject (or a component's GameObject) is cloned with its children and components;
		// serialized fields are copied, references into the cloned hierarchy point to the clones.
		// Any other Object is copied member by member.
		internal static Object Instantiate(Object original, bool pose, Vector3 pos, Quaternion rot)
		{
			GameObject src = original as GameObject ?? (original is Component ? ((Component)original).go : null);
			if ((object)src == null)
			{
				Object o = original.Dup();
				o.name = original.name + "(Clone)";
				return o;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CloneTree(src, null, map);
			clone.name = src.name + "(Clone)";
			foreach (KeyValuePair<object, object> kv in map)
				if (kv.Key is Component && !(kv.Key is Transform)) CopyFields(kv.Key, kv.Value, kv.Key.GetType(), map, 0);
			clone.transform.localPosition = pose ? pos : src.transform.position;
			clone.transform.localRotation = pose ? rot : src.transform.rotation;
			Refresh(clone);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject s, Transform parent, Dictionary<object, object> map)
		{
			GameObject g = new GameObject(s.name) { tag = s.tag, layer = s.layer, hideFlags = s.hideFlags };
			g.active = s.active;
			Transform t = g.transform;
			map[s] = g;
			map[s.transform] = t;
			t.localPosition = s.transform.localPosition;
			t.localRotation = s.transform.localRotation;
			t.localScale = s.transform.localScale;
			if ((object)parent != null) { t.parentTransform = parent; parent.children.Add(t); }
			foreach (Component c in s.components)
			{
				if (c is Transform) continue;
				Component n = NewComponent(g, c.GetType());
				if (c is Behaviour) ((Behaviour)n).isEnabled = ((Behaviour)c).isEnabled;
				map[c] = n;
			}
			foreach (Transform ch in s.transform.children) CloneTree(ch.go, t, map);
			return g;
		}

		// The fields Unity would serialize (public or [SerializeField]; every field of the engine's and the
		// plug-ins' own classes), declared below the engine base classes.
		static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map, int depth)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				bool game = t.Assembly != typeof(Object).Assembly && t.Assembly.GetName().Name != "Plugins";
				foreach (FieldInfo f in t.GetFields(All))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (game && !f.IsPublic && !Array.Exists(f.GetCustomAttributes(true), a => a.GetType().Name == "SerializeField")) continue;
					object v;
					if (CopyValue(f.GetValue(src), map, depth, out v)) f.SetValue(dst, v);
				}
			}
		}

		static bool CopyValue(object v, Dictionary<object, object> map, int depth, out object r)
		{
			r = v;
			if (v == null || v is string || v.GetType().IsValueType) return true;
			if (v is Object)
			{
				object m;
				if (map.TryGetValue(v, out m)) r = m;
				return true;
			}
			Type t = v.GetType();
			if (depth > 7) return false;
			if (v is Array)
			{
				Array a = (Array)v, n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) { object e; CopyValue(a.GetValue(i), map, depth + 1, out e); n.SetValue(e, i); }
				r = n;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object x in (IList)v) { object e; CopyValue(x, map, depth + 1, out e); n.Add(e); }
				r = n;
				return true;
			}
			if (!t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly.GetName().Name.StartsWith("System")) return false;
			r = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, r, t, map, depth + 1);
			return true;
		}

		// Destroy's end-of-frame work: OnDisable for the whole hierarchy, then OnDestroy (for the awoken
		// behaviours), then the objects count as null and leave the scene.
		internal static void DestroyNow(Object o)
		{
			if ((object)o == null || o.destroyed || o is Transform) return;
			GameObject g = o as GameObject;
			Component c = o as Component;
			if ((object)g == null && (object)c == null) { o.destroyed = true; return; }
			List<Component> all = (object)g != null ? g.Collect(typeof(Component), true, true, new List<Component>()) : new List<Component> { c };
			foreach (Component x in all)
			{
				Behaviour b = x as Behaviour;
				if ((object)b != null && b.live)
				{
					b.live = false;
					if (b is MonoBehaviour) Call(b, "OnDisable");
				}
			}
			foreach (Component x in all)
			{
				MonoBehaviour m = x as MonoBehaviour;
				if ((object)m != null)
				{
					StopRoutines(m);
					invokes.RemoveAll(i => ReferenceEquals(i.owner, m));
					if (m.awoken) Call(m, "OnDestroy");
				}
			}
			if ((object)g == null) { c.destroyed = true; c.go.components.Remove(c); return; }
			foreach (Component x in all) x.destroyed = x.go.destroyed = true;
			Transform p = g.transform.parentTransform;
			if ((object)p != null) p.children.Remove(g.transform);
		}
	}
}
