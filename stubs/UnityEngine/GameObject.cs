// Stands in for UnityEngine.GameObject: components, active state, tag/layer, messages and the
// scene-wide lookups (Find with paths, FindGameObjectWithTag(s)).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, persistent;
		readonly Transform tr;

		/// <summary>
		/// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
		/// not defined in the project's tag list.
		/// </summary>
		public string tag { get; set; }
		public int layer { get; set; }
		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }

		public GameObject(string name)
		{
			tag = "Untagged";
			tr = new Transform();
			tr.go = this;
			components.Add(tr);
			this.name = name;
			Headless.objects.Add(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components) AddComponent(t);
		}

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get { return !destroyed && active && ((object)tr.parentTransform == null || tr.parentTransform.go.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			Headless.Refresh(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		/// <summary>Adds the component (and the ones named by a RequireComponent attribute); Awake then OnEnable run at once when the object is active.</summary>
		public Component AddComponent(Type type)
		{
			foreach (object a in type.GetCustomAttributes(true))
				if (a.GetType().Name == "RequireComponent")
					foreach (System.Reflection.FieldInfo f in a.GetType().GetFields())
					{
						Type req = f.GetValue(a) as Type;
						if (req != null && (object)GetComponent(req) == null) AddComponent(req);
					}
			Component c = Headless.NewComponent(this, type);
			Headless.Refresh(this);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public T[] GetComponents<T>() { return Cast<T>(Collect(typeof(T), false, true, new List<Component>())); }

		public T GetComponentInChildren<T>()
		{
			List<Component> l = Collect(typeof(T), true, false, new List<Component>());
			return l.Count > 0 ? (T)(object)l[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Cast<T>(Collect(typeof(T), true, includeInactive, new List<Component>())); }

		public T GetComponentInParent<T>()
		{
			for (Transform t = tr; (object)t != null; t = t.parentTransform)
				if (t.go.activeInHierarchy)
				{
					Component c = t.go.GetComponent(typeof(T));
					if ((object)c != null) return (T)(object)c;
				}
			return default(T);
		}

		// Components of the type on this object (and the children when deep); inactive objects are skipped unless asked.
		internal List<Component> Collect(Type type, bool deep, bool inactive, List<Component> into)
		{
			if (!inactive && !activeInHierarchy) return into;
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) into.Add(c);
			if (deep)
				foreach (Transform ch in tr.children.ToArray()) ch.go.Collect(type, true, inactive, into);
			return into;
		}

		static T[] Cast<T>(List<Component> l)
		{
			T[] a = new T[l.Count];
			for (int i = 0; i < a.Length; i++) a[i] = (T)(object)l[i];
			return a;
		}

		public void SendMessage(string methodName) { Headless.Send(this, methodName, null, SendMessageOptions.RequireReceiver, 0); }
		public void SendMessage(string methodName, object value) { Headless.Send(this, methodName, value, SendMessageOptions.RequireReceiver, 0); }
		public void SendMessage(string methodName, SendMessageOptions options) { Headless.Send(this, methodName, null, options, 0); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Headless.Send(this, methodName, value, options, 0); }
		public void SendMessageUpwards(string methodName) { Headless.Send(this, methodName, null, SendMessageOptions.RequireReceiver, 1); }
		public void SendMessageUpwards(string methodName, object value) { Headless.Send(this, methodName, value, SendMessageOptions.RequireReceiver, 1); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { Headless.Send(this, methodName, null, options, 1); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { Headless.Send(this, methodName, value, options, 1); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { Headless.Send(this, methodName, value, options, 2); }

		/// <summary>Active objects only. "a/b" finds an object b whose parent is named a; a leading '/' anchors the path at a root.</summary>
		public static GameObject Find(string name)
		{
			string[] parts = name.Split('/');
			bool rooted = parts[0].Length == 0;
			foreach (GameObject g in Headless.objects.ToArray())
			{
				if (g.name != parts[parts.Length - 1] || !g.activeInHierarchy) continue;
				Transform t = g.tr.parentTransform;
				int i = parts.Length - 2;
				for (; i >= (rooted ? 1 : 0) && (object)t != null && t.go.name == parts[i]; i--) t = t.parentTransform;
				if (i < (rooted ? 1 : 0) && (!rooted || (object)t == null)) return g;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		/// <summary>
		/// A tag that is not defined gives an empty array here, and null from
		/// FindGameObjectWithTag, unlike Unity, which throws for an undefined tag.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Headless.objects.FindAll(g => !g.destroyed && g.tag == tag && g.activeInHierarchy).ToArray();
		}
	}
}
