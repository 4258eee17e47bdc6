using System;

/// <summary>
/// Persistent storage behind URLCache, keyed by the hash of the URL.
/// </summary>
public interface URLStorageProvider {
	void initialize();
	URLCacheMemoryInfo getCachedRequest(string key, string URL);
	void storeRequestForURL(string key, string URL, byte[] requestData, DateTime cacheExpire);
	/// <summary>URLCache's form: the data is a byte[] or a string (stored as UTF-8); size is not needed.</summary>
	void storeRequestForURL(string key, string URL, object requestData, int size, DateTime cacheExpire);
}
