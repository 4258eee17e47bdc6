/*
 * Caches downloaded images as textures in a 32-entry LRU cache keyed by URL. Each entry keeps the
 * callbacks of its current users, and their count is the entry's use count: RequestImage adds one
 * and ReleaseImage removes one, cancelling the download once none remain. While an image loads,
 * every request for the same URL shares the one download. OnRequestCompleted builds the texture
 * and calls every registered callback.
 */
using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine;

public class WWWImageCache: Singleton<WWWImageCache> {
	class ImageCacheEntry : IDisposable, LRUCacheAdapter {
		private string imageURL;
		public Texture2D texture;

		public bool updateMips;
		public bool isLoading;
		public List<System.Action<Texture2D>> mediators;

		public ImageCacheEntry () {
			mediators = new List<System.Action<Texture2D>>(1);
			texture = null;
			updateMips = false;
			isLoading = false;
		}
		public string url {
			get{return imageURL;}
			set{imageURL =value;}
		}
		
		// LRUCache implementation
		public int useCount { get{ return mediators.Count;}}
		/// <summary>
		/// Destroys the held texture and resets the entry so it can take another URL.
		/// </summary>
		public void PrepareForReuse() {
			if(texture!=null)
			{
				UnityEngine.Object.Destroy(texture);
				texture=null;
			}
			imageURL = null;
			isLoading = false;
			mediators.Clear();
		}

		public void Dispose() {
			if(texture!=null)
			{
				UnityEngine.Object.Destroy(texture);
				texture=null;
			}
			mediators.Clear();
			imageURL = null;
		}
	}

	LRUCache<ImageCacheEntry> cache;
	public WWWImageCache()
	{
		cache = new LRUCache<ImageCacheEntry>(32);
	}

	public Texture2D GetImage(string imageURL ) {
		ImageCacheEntry entry = cache.GetNode(imageURL);
		if (entry != null && entry.texture != null && !entry.isLoading){
			return entry.texture;
		}
		return null;
	}
	
	/// <summary>
	/// Returns true only when the texture is already loaded, in which case onCompleted runs before
	/// the method returns. Otherwise the callback is queued and runs when the download finishes.
	/// useMips is OR-ed into the shared entry, so one request asking for mips sets it for all.
	/// </summary>
	public bool RequestImage(string imageURL, bool useMips, System.Action<Texture2D> onCompleted) {
		ImageCacheEntry entry = cache.GetNode(imageURL);
		
		if (entry != null) {
			bool found = (entry.texture != null) && !entry.isLoading;
			if (found) {
				entry.mediators.Add(onCompleted);
				onCompleted(entry.texture);
				return found;
			}
			if (entry.isLoading) {
				entry.mediators.Add(onCompleted);
				entry.updateMips |= useMips;
				return found;
			}
		} else {
			entry = cache.AddNode(imageURL);
		}
		
		// AddNode may return null; then no download starts and the call returns false.
		if (entry != null) {
			entry.updateMips |= useMips;
			entry.mediators.Add(onCompleted);
			entry.isLoading = true;
			entry.url = imageURL;
			WWWManager.Instance.GetURL(imageURL, HttpContentType.Binary, true, OnRequestCompleted);
		}
		
		return false;
	}
	

	
	public  void ReleaseImage(string imageURL, System.Action<Texture2D> onCompletion) {
		ImageCacheEntry entry = cache.FindNode(imageURL);
		if (entry != null) {
			entry.mediators.Remove(onCompletion);
			if (entry.mediators.Count == 0) {
				cache.ReleaseNode(imageURL, entry.isLoading);
				entry.isLoading = false;
				WWWManager.Instance.CancelOperation(imageURL, OnRequestCompleted);
			}
		}
	}
	
	public void Clear() {
		cache.Clear();
	}
	
	///////////////////////////////////////////////
	private void OnRequestCompleted(string url, bool success, object result) {
		if(success){
			ImageCacheEntry entry = cache.FindNode(url);
			if (entry != null) {
				byte[] imageData = result as byte[];
				// A 1x1 texture is created, and LoadImage replaces its size and contents with the
				// decoded image.
				Texture2D texture = new Texture2D(1,1);
				if (texture.LoadImage(imageData))
					texture.Apply();

				entry.isLoading = false;
				entry.texture = texture;
				foreach (var mediator in entry.mediators) {
					mediator(entry.texture);
				}
			} else {
				// Ignored because request has been cancelled
			}
		}
	}
}
