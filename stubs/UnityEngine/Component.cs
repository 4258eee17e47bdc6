// Stands in for UnityEngine.Component, Behaviour and MonoBehaviour: the shortcuts to the owning
// GameObject, `enabled` (gates Update and fires OnEnable/OnDisable), coroutines, Invoke and messages.
// The lifecycle methods themselves are found by reflection and driven by Headless.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public Camera camera { get { return go.GetComponent<Camera>(); } }
		public Collider collider { get { return go.GetComponent<Collider>(); } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName) { go.SendMessageUpwards(methodName); }
		public void SendMessageUpwards(string methodName, object value) { go.SendMessageUpwards(methodName, value); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { go.SendMessageUpwards(methodName, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { go.SendMessageUpwards(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		internal bool isEnabled = true, awoken, started, live;

		public bool enabled
		{
			get { return isEnabled; }
			set { if (isEnabled != value) { isEnabled = value; Headless.Refresh(go, this); } }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Headless.StartRoutine(this, routine, null); }

		/// <summary>Starts the IEnumerator method of that name (0 or 1 parameter); StopCoroutine(name) stops it.</summary>
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (m.Name != methodName || m.GetParameters().Length > 1) continue;
					object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
					return Headless.StartRoutine(this, (IEnumerator)m.Invoke(this, args), methodName);
				}
			Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
			return null;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Headless.coroutines)
				if (ReferenceEquals(c.owner, this) && c.name == methodName) c.done = true;
		}

		public void StopAllCoroutines() { Headless.StopRoutines(this); }

		public void Invoke(string methodName, float time) { Headless.invokes.Add(new Headless.Invocation { owner = this, name = methodName, due = Time.time + time }); }

		public void CancelInvoke(string methodName) { Headless.invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.name == methodName); }
	}
}
