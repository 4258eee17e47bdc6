using System;
using System.Reflection;
using UnityEngine;

[Serializable]
public class GenericDelegate
{
	public delegate void Callback (); 
	public MonoBehaviour behaviorDelegate;
	public string behaviorMessage;
	public Delegate callback;

	MethodInfo methodInfo;

	// default constructor
	public GenericDelegate()
	{
	}
	
	// Constructor for MonoBehavior using method name
	public GenericDelegate(MonoBehaviour monoBehavior, string message)
	{
		SetBehavior(monoBehavior, message);
	}
	
	// Constructor for non MonoBehavior,anonymous delegate and lambda delegates
	public GenericDelegate(Callback callback)
	{
		SetCallback(callback);
	}
	
	//set anonymous or lambda expression delegate as callback
	//assumes no parameters
	public void SetCallback(Callback eventCallback){
		callback = eventCallback;
		behaviorMessage = null;
		behaviorDelegate = null;
	}

	// set MonoBehavior and message
	public void SetBehavior(MonoBehaviour monoBehavior, string message){
		behaviorDelegate = monoBehavior;
		behaviorMessage = message;
		callback = null;
		CacheInfo();
	}
	
	// used to cache method info using reflection
	void CacheInfo()
	{
		BindingFlags bindings = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
		// Public and non-public instance methods are searched. A missing name throws here, at
		// setup, not on the first Execute.
		methodInfo = behaviorDelegate.GetType().GetMethod(behaviorMessage, bindings);
		if ( methodInfo == null )
			throw new Exception( behaviorMessage + " not found" );
	}

	// executes the callback
	public void Execute( params object[] callbackData)
	{
		// if we have an anonymous callback
		if ( callback != null )
		{
			// The callback takes priority over the behaviour method. DynamicInvoke needs the
			// argument count to match, and a Callback takes none.
			callback.DynamicInvoke(callbackData);
		}
		// try to execute as MonoBehavior method name
		else if ( behaviorDelegate != null && behaviorMessage != null )
		{
			// cache method Info if not already done
			if ( methodInfo == null )
				CacheInfo();
			
			methodInfo.Invoke(behaviorDelegate, callbackData );
		}
	}
}
