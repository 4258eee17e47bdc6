/*
 * Abstract base for loaders that fetch a Texture2D for a URL and pass (myURL, myLoadedTexture) to
 * subscribed listeners through NotifyLoadCompleted. Subclasses supply the start, polling and
 * cancel logic.
 */
using System;
using UnityEngine;

public abstract class IPictureLoader {
	/// <summary>
	/// Constructors and Reset point next and prev at this instance, so a lone loader is a one-node
	/// ring.
	/// </summary>
	public IPictureLoader next;
	public IPictureLoader prev;
	public string myURL;
	public Texture2D myLoadedTexture;
	public event Action<string, Texture2D> onLoaded;

	#region Constructors
	public IPictureLoader() { Reset();}
	public IPictureLoader(string imageURL){ myURL = imageURL; myLoadedTexture = null; next = prev = this;}
	#endregion

	#region Public Methods
	public void AddListener( Action<string, Texture2D> val){ onLoaded += val;}
	/// <summary>
	/// Returns true when no listener remains; removing the only one leaves onLoaded null.
	/// </summary>
	public bool RemoveListener ( Action<string, Texture2D> val ){ onLoaded -= val; if ( onLoaded != null ) { var invokedList = onLoaded.GetInvocationList(); if ( invokedList == null || invokedList.Length <= 0 ) return true; else return false; } else return true; }
	public void NotifyLoadCompleted(){ if ( onLoaded != null ) onLoaded( myURL, myLoadedTexture);}
	public void Reset(){ myURL = null; myLoadedTexture = null; next = prev = this;}
	public abstract void Cancel();
	public abstract bool UpdadeLoading();
	protected abstract bool BeginLoad();
	/// <summary>
	/// Returns false without calling BeginLoad when the device reports no network.
	/// </summary>
	public bool Load() { if (Application.internetReachability == NetworkReachability.NotReachable ) { return false; } else return BeginLoad();}
	#endregion

	#region Public Properties
	public abstract bool isLoading {get;}
	#endregion
}
