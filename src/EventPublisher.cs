using System.Collections.Generic;

/// <summary>
/// Game-wide notifications. Listeners register statically for the events they want (MissionManager
/// does so from its constructor, before any instance exists); notifyEvent is reached through
/// Singleton&lt;EventPublisher&gt;.Instance and calls each listener of that event, in registration order.
/// </summary>
public class EventPublisher : Singleton<EventPublisher> {

	public interface Listener {
		void OnPublisherEvent(GameEvent ev, params object[] args);
	}

	static Dictionary<GameEvent, List<Listener>> listeners = new Dictionary<GameEvent, List<Listener>>();

	/// <summary>
	/// Registering again for an event the listener already has does not add it twice.
	/// </summary>
	public static void Register(Listener l, params GameEvent[] events) {
		foreach (GameEvent ev in events) {
			List<Listener> lst;
			if (!listeners.TryGetValue(ev, out lst))
				listeners.Add(ev, lst = new List<Listener>());
			if (!lst.Contains(l))
				lst.Add(l);
		}
	}

	/// <summary>
	/// Removes the listener from every event.
	/// </summary>
	public static void Unregister(Listener l) {
		foreach (List<Listener> lst in listeners.Values)
			lst.Remove(l);
	}

	/// <summary>
	/// Iterates over a copy, so a listener may register or unregister while being notified.
	/// </summary>
	public void notifyEvent(GameEvent ev, params object[] args) {
		List<Listener> lst;
		if (listeners.TryGetValue(ev, out lst))
			foreach (Listener l in lst.ToArray())
				l.OnPublisherEvent(ev, args);
	}
}
