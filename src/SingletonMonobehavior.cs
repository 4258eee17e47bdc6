/**
 * SingletonMonobehavior
 */ 
using UnityEngine;

/// <summary>
/// Instance stays null until some T's Awake runs; the most recently awakened component becomes
/// Instance.
/// </summary>
public class SingletonMonobehavior<T> : MonoBehaviour where T : MonoBehaviour
{
	protected static T _instance;
	
	public bool persist = true;
	
	
	public static T Instance
	{
		get
		{
			return _instance;
		}
	}
	
	/// <summary>
	/// Creating the GameObject with a T component runs Awake, which assigns _instance.
	/// </summary>
	public static void CreateInstance() {
		if ( _instance == null ) {
			new GameObject (typeof(T).Name, typeof(T));
		} 
	}
	
	
	protected virtual void Awake() {
		if ( persist ) DontDestroyOnLoad(gameObject);
		_instance = this as T;
	}
	
	void OnDestroy() {
		// Clears the static reference so Instance returns null after the object is destroyed.
		_instance = null;
	}

}
