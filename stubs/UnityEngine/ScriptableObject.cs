// Stands in for UnityEngine.ScriptableObject: a data Object; CreateInstance runs Awake and OnEnable.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject s = (ScriptableObject)Activator.CreateInstance(type, true);
			Headless.Call(s, "Awake");
			Headless.Call(s, "OnEnable");
			return s;
		}
	}
}
