/*
 * A global registry holding one instance per type: a second Register for the same type throws, and
 * Get returns null when none is registered.
 */
using System;
using System.Collections.Generic;

internal class ServiceLocator
{
	static Dictionary<Type, object> registry = new Dictionary<Type, object>(20);

	public static void Register<T>(T instance) where T: class {
		registry.Add(typeof(T), instance);
	}

	public static T Get<T>() where T: class {
		object instance;
		if( registry.TryGetValue(typeof(T), out instance) ) {
			return (instance as T);
		}

		return null;
	}
}
