/*
 * Loads pictures by URL, runs at most MAX_OUTSTANDING downloads at once, queues the rest, and
 * keeps finished loaders in a bounded most-recently-used cache. Loaders are nodes of intrusive
 * circular doubly linked lists, each headed by a URL-less sentinel from the factory: _pending,
 * _outstanding and _lru. A URL is tracked in _loaders while it is queued or downloading, and in
 * _cached once it is done. Load starts or joins a request, UpdateState must be called repeatedly
 * to poll downloads and promote queued ones, and Cancel withdraws a listener.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;

public class FBPictureCache
{	
	/// <summary>
	/// Once the cache holds more than this many loaders, the least recently used one is evicted.
	/// </summary>
	public static int MAX_LRU_RESOURCES = 64;
	public static int MAX_OUTSTANDING = 10;
	/// <summary>
	/// Static and shared by every cache, so replacing it changes the loader type for caches built
	/// afterwards.
	/// </summary>
	public static PictureLoaderFactory _factory = new FbPictureLoaderFactory();
	
	/// <summary>
	/// Finished loaders by URL; each one is also linked into _lru.
	/// </summary>
	Dictionary<string,IPictureLoader> _cached;
	/// <summary>
	/// URL to loader for requests still queued or downloading, so repeated Load calls share one
	/// loader.
	/// </summary>
	SortedList<string,IPictureLoader> _loaders;
	IPictureLoader _pending;
	IPictureLoader _outstanding;
	IPictureLoader _lru;
	/// <summary>
	/// Number of nodes in _outstanding, kept in step by AddOutstanding and RemoveOutstanding.
	/// </summary>
	int _numOutstanding;
	
	public FBPictureCache()
	{
		_pending = _factory.create();
		_outstanding = _factory.create();
		_numOutstanding = 0;
		_cached = new Dictionary<string, IPictureLoader>(MAX_LRU_RESOURCES);
		_loaders = new SortedList<string, IPictureLoader>();
		_lru = _factory.create();
	}
	
	void Clear()
	{
		_pending.Reset();
		_outstanding.Reset();
		_numOutstanding = 0;
		_cached.Clear();
		_lru.Reset();
	}
	
	public void Cancel(string imageURL, Action<string, Texture2D> onPictureLoaded)
	{
		// A cache hit also moves the loader to the front of _lru.
		IPictureLoader loader = GetFromCache(imageURL);
		if( loader == null) 
			_loaders.TryGetValue( imageURL, out loader);
		
		if( loader == null ) {
			return;
		}else if( loader.RemoveListener(onPictureLoaded) ){
			// Reached only when RemoveListener returned true; a running download is stopped and
			// leaves both the outstanding list and _loaders, which frees its slot for UpdateState
			// to refill.
			if( loader.isLoading ) {
				loader.Cancel();
				RemoveOutstanding( loader );
			}else{
				// A queued loader is only in _pending and never counted, so it is unlinked
				// directly instead of through RemoveOutstanding.
				for(IPictureLoader item=_pending.next;item!=_pending;item=item.next) {
					if( item.myURL == imageURL ) {
						RemoveFromList(item);
						_loaders.Remove(imageURL);
						break;
					}
				}
			}
		}
	}
	
	public bool Load(string imageURL, Action<string, Texture2D> onPictureLoaded, out Texture2D texture)
	{
		IPictureLoader loader = GetFromCache(imageURL);
		if( loader != null ) {
			texture = loader.myLoadedTexture;
			return true;
		}
		
		// A second request for a URL that is already in flight only adds its listener to the
		// existing loader.
		if( !_loaders.TryGetValue( imageURL, out loader) ) {
			loader = _factory.create(imageURL);
			_loaders.Add (imageURL, loader);
			if( _numOutstanding < MAX_OUTSTANDING ) {
				AddOutstanding(loader);
			}else{
				AddToList( _pending, loader );
			}
		}
		texture = null;
		loader.AddListener(onPictureLoaded);
		return false;
	}
	
	public IPictureLoader GetOutstanding() {
		return _outstanding;
	}
	
	public void UpdateState()
	{
		if( _outstanding == null ) {
			return;
		}
		
		IPictureLoader item = _outstanding.next;
		while( item != _outstanding ) {
			IPictureLoader outstanding = item;
			if( outstanding == null) {
				DbgUtil.Error("Null picture loader");
				break;
			}
			// The next node is saved before polling because PictureLoadedCB unlinks a finished
			// loader.
			item = item.next;
			if( !outstanding.UpdadeLoading() ) {
				PictureLoadedCB( outstanding );
			}
		}
		
		// AddToList inserts at the front, so free slots go to the most recently queued loaders
		// first.
		item = _pending.next;
		while( _numOutstanding < MAX_OUTSTANDING && item != _pending ) {
			IPictureLoader pending = item;
			item = item.next;
			// Unlinked before AddOutstanding relinks it; item was advanced first because relinking
			// overwrites the node's links.
			RemoveFromList(pending);
			AddOutstanding(pending);
		}
	}
	
	IPictureLoader GetFromCache(string imageURL)
	{
		if( _cached.ContainsKey( imageURL ) ) {
			IPictureLoader elem = _cached[imageURL];
			RemoveFromList(elem);
			AddToList(_lru, elem);
			return elem;
		}
		
		return null;
	}
	
	void AddToCache(IPictureLoader loader)
	{
		AddToList(_lru, loader);
		
		_cached.Add( loader.myURL, loader );
		// New entries sit right after the sentinel, so _lru.prev is the oldest. With the limit at
		// 64, the 65th entry evicts the loader that was least recently added or hit.
		if( _cached.Count > MAX_LRU_RESOURCES && _lru.next != _lru ) {
			IPictureLoader item = _lru.prev;
			RemoveFromList(item);
			_cached.Remove( item.myURL );
		}
	}
	
	void PictureLoadedCB(IPictureLoader loader)
	{
		// The node is unlinked from _outstanding before AddToCache relinks it into _lru, because a
		// node sits in one list at a time; listeners are told last, after the loader is cached.
		RemoveOutstanding(loader);
		AddToCache(loader);
		loader.NotifyLoadCompleted();
	}
	
	void RemoveFromList(IPictureLoader e)
	{
		// Leaves e's own links unchanged; callers either relink it or drop it.
		e.prev.next = e.next;
		e.next.prev = e.prev;
	}
	
	void AddToList(IPictureLoader l, IPictureLoader e)
	{
		// Inserts e right after head l, at the front of the list.
		e.next = l.next;
		e.prev = l;
		l.next.prev = e;
		l.next = e;
	}
	
	void RemoveOutstanding( IPictureLoader e )
	{
		RemoveFromList(e);
		_numOutstanding--;
		_loaders.Remove(e.myURL);
	}
	
	void AddOutstanding( IPictureLoader e )
	{
		AddToList(_outstanding, e);
		_numOutstanding++;
		// A loader whose Load returns false is taken out again at once and its listeners are
		// notified straight away.
		if( !e.Load() ) {
			DbgUtil.Warning(e.myURL+ " failed to load. Remove from outstanding");
			RemoveOutstanding(e);
			e.NotifyLoadCompleted();
		}
	}
}
