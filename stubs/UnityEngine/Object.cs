// Stands in for UnityEngine.Object: identity, name, hideFlags, the "fake null" rule (a destroyed
// object compares equal to null), Instantiate, Destroy (deferred), DontDestroyOnLoad, FindObjectOfType.
using System;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideInHierarchy = 1 }

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public class Object
	{
		static int lastId;
		internal int id = ++lastId;
		internal bool destroyed;
		string objName = "";

		public string name
		{
			get { Component c = this as Component; return c != null && (object)c.go != null ? c.go.objName : objName; }
			set { Component c = this as Component; if (c != null && (object)c.go != null) c.go.objName = value; else objName = value; }
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return id; }

		internal Object Dup()
		{
			Object o = (Object)MemberwiseClone();
			o.id = ++lastId;
			o.destroyed = false;
			return o;
		}

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return this == (Object)other;
		}

		public override int GetHashCode() { return id; }

		public static Object Instantiate(Object original) { return Headless.Instantiate(original, false, default(Vector3), default(Quaternion)); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Headless.Instantiate(original, true, position, rotation); }

		/// <summary>Destroyed at the end of the current frame (OnDisable then OnDestroy, children too).</summary>
		public static void Destroy(Object obj) { if ((object)obj != null) Headless.destroyQueue.Add(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? (target is Component ? ((Component)target).go : null);
			// For an object under a parent, this marks its root as kept across loads. Unity
			// accepts only root objects and warns for others.
			if ((object)g != null) g.transform.Root.go.persistent = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject g in Headless.objects.ToArray())
				if (!g.destroyed && g.activeInHierarchy)
					foreach (Component c in g.components)
						if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
	}
}
