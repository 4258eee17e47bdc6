using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using UnityEngine;

/// <summary>
/// Management of disk and memory cache for http downloads.
/// The caching is done in memory, an can be extendend wiht disk cache or
/// other form of caching.
/// </summary>
public class URLCacheMemoryInfo : IComparable<URLCacheMemoryInfo>{
    public string realURL;
    public object rawData;
    public int size;
    public DateTime lastAccessTime;
    public DateTime expires;

    /// <summary>
    /// Negated so that later access times sort first.
    /// </summary>
    public int CompareTo(URLCacheMemoryInfo other) {
        // we want to put late accessed at the beginning
        return - lastAccessTime.CompareTo(other.lastAccessTime);
    }
}

public class URLCache
{    
    string _tag;
    Dictionary<string, URLCacheMemoryInfo> _memoryCache;
    PriorityQueue<URLCacheMemoryInfo> _lruMemoryCache;
    URLStorageProvider _storageStrategy;
    int _memoryCacheMaxSize;
    int _memoryCacheSize;
    /// <summary>
    /// Static, so every URLCache instance shares the installed flag.
    /// </summary>
    static bool _installed;

    // silk unity3d download
    public URLCache()
    {
        _installed = false;
        _memoryCacheSize = 0;
        _memoryCache = null;
        _lruMemoryCache = null;
    }

    // top-down instance. This is more like a singleton
    public URLCache(int maxCacheSizeInMemory, string cacheTag, URLStorageProvider storage = null) {
        InitCache(maxCacheSizeInMemory, cacheTag, storage);
    }

    /// <summary>
    /// Initilize the cache.
    /// This method must be called before caching can be activated.
    /// Once the cache is init you can be sure that cache files are correctly configured
    /// And probably the redirect URLs too
    /// </summary>
    public void InitCache(int maxCacheSizeInMemory, string cacheTag, URLStorageProvider storage) {

        this._memoryCacheMaxSize = maxCacheSizeInMemory;
        this._storageStrategy = storage;
        this._tag = cacheTag;

        // maximum number of entries cache in memory
        _memoryCache = new Dictionary<string, URLCacheMemoryInfo>(1024);
        _lruMemoryCache = new PriorityQueue<URLCacheMemoryInfo>(1024);
        // least recently accessed at the front, the first to be trimmed
        _lruMemoryCache.compareFun = (a, b) => b.CompareTo(a);

        _installed = true;

        if( _storageStrategy != null)
        {
            _storageStrategy.initialize();
        }
    }

    public void Clear()
    {
        if( _memoryCache != null )
            _memoryCache.Clear();

        if( _lruMemoryCache != null )
             _lruMemoryCache.Clear();
    }

    public string tag
    {
        get{ return _tag; }
    }

    public bool installed
    {
        get{ return _installed; }
    }

    public URLCacheMemoryInfo GetCachedDataForRequest(string URL)
    {
        string key = GetKey(URL);
        
        URLCacheMemoryInfo ret = GetCachedDataFromMemory(key, URL);
        // A hit in storage is copied into memory and its size is added to _memoryCacheSize.
        if ( ret == null && _storageStrategy != null )
        {
             ret = _storageStrategy.getCachedRequest(key, URL);
            if( ret != null )
            {
                CacheResponseInMemory(key, URL, ret.rawData, ret.size, ret.expires);
                TrimMemoryUsage();
            }
        }
        return ret;
    }

    /// <summary>
    /// Add the request to the caching system.
    /// </summary>
    public void CacheRequest(string URL, object requestData, int size, NameValueCollection responseHeader)
    {
        try
        {
            // Check if the headers says that it is possible to cache the request
            DateTime cacheExpire = GetExpireDateFromHeader(responseHeader);

            // Cache if necessary
            if ( cacheExpire != DateTime.MinValue )
            {
                string key = GetKey(URL);

                CacheResponseInMemory(key, URL, requestData, size, cacheExpire);
                // share some of the function that may be wasteful using a small memory overhead.
                TrimMemoryUsage();

                if ( _storageStrategy != null )
                {                    
                    _storageStrategy.storeRequestForURL(key, URL, requestData, size, cacheExpire );
                }
                
            }

        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Keys are MD5 hashes of the URL; realURL is compared on lookup so that two URLs with the same
    /// hash do not return each other's data.
    /// </summary>
    private string GetKey(string URL) {
        return SecurityUtils.MD5(URL);
    }

    private URLCacheMemoryInfo GetCachedDataFromMemory(string urlKey, string URL)
    {
        if (_memoryCache.ContainsKey(urlKey))
        {
            URLCacheMemoryInfo cachedBytes = (URLCacheMemoryInfo)_memoryCache[urlKey];
            DateTime now = DateTime.UtcNow;

            if (cachedBytes.realURL == URL)
            {
                // An expired entry is reported as a miss but stays in the dictionary.
                if ( now < cachedBytes.expires)
                {
                    return cachedBytes;
                }
                else 
                {
                    return null;
                }
            }
            else
            {
                // there may be a collision here
                return null;
            }
        }

        return null;
    }

    /// <summary>
    /// Parses the max age control header.
    /// </summary>
    /// <returns>The max age control header, or 0 if it is not a number</returns>
    /// <param name="controlHeader">Control header in the format of "max-age=0"</param>

    private int ParseMaxAgeControlHeader(string controlHeader)
    {
        // Example: "max-age=300" gives 300; "max-age" or "max-age=abc" gives 0.
        int splitIndex = controlHeader.IndexOf ('=');
        if (splitIndex >= 0) {
            string seconds = controlHeader.Substring (splitIndex + 1);
            int ret = 0;
            if( Int32.TryParse(seconds, out ret)) 
            {
                return ret;
            }
        }
        return 0;
    } 

    private DateTime ParseHTTPDate(string controlHeader)
    {       
        DateTime ret;
        if( System.DateTime.TryParse( controlHeader , out ret )) {
           return ret;
        }
        return DateTime.MinValue;
    }

    /// <summary>
    /// Precedence: an ETag disables caching, then any "no-" directive, then max-age, then the
    /// expires date.
    /// </summary>
    private DateTime GetExpireDateFromHeader(NameValueCollection responseHeader)
    {
         // do not cache if request has an etag.
        string etagControlHeader = responseHeader.Get("ETAG");
        if (!string.IsNullOrEmpty(etagControlHeader))
        {
            return DateTime.MinValue;
        }
        else
        {
            //caching headers
            //if we have a cache-control header with a max-age time, use it!
            string cacheControlHeader = responseHeader.Get("CACHE-CONTROL");
            
            if (!string.IsNullOrEmpty(cacheControlHeader))
            {
                string[] controlHeaders = cacheControlHeader.Split(',');
                foreach (string control in controlHeaders)
                {
                    string trimmedControl = control.Trim();
                    if (trimmedControl.StartsWith("no-")) {
                        return DateTime.MinValue;
                    }

                    if (trimmedControl.StartsWith("max-age")) 
                    {             
                        int expiryInSeconds = ParseMaxAgeControlHeader (trimmedControl);
                        // A max-age of 0 yields an expiry of now, so the entry is stale right
                        // away.
                        if (expiryInSeconds >= 0) 
                        {
                            return DateTime.UtcNow.AddSeconds(expiryInSeconds);
                        }
                    }

                }
            }

            // other caching headers => Check the EXPIRES=<http date> from HTTP response header 
            cacheControlHeader = responseHeader.Get("EXPIRES");
            if (!string.IsNullOrEmpty(cacheControlHeader)) 
            {
                // Parses the EXPIRES value; an unparsable date gives
                // MinValue and nothing is cached.
                return ParseHTTPDate(responseHeader["EXPIRES"]);                    
            }
        }
        return DateTime.MinValue;
    } 

    /// <summary>
    /// Trims the memory usage if needed. If cachesize > some threslold entries will be deleted
    /// </summary>
    private  void TrimMemoryUsage() {        
        if (_memoryCacheSize < _memoryCacheMaxSize) { 
            return;
        } else {

            int lowWaterMark = _memoryCacheMaxSize * 2 / 3;

            while( _lruMemoryCache.Count > 0 && _memoryCacheSize > lowWaterMark )
            {
                var entry = _lruMemoryCache.Dequeue();

                // remove from cache                
                string entryKey = GetKey(entry.realURL);
                URLCacheMemoryInfo current;
                if( _memoryCache.TryGetValue(entryKey, out current) && current == entry )
                    _memoryCache.Remove(entryKey);
                _memoryCacheSize -= entry.size;
            }

            // The size is clamped
            // at zero.
            if( _memoryCacheSize < 0 ) _memoryCacheSize = 0;
        }
    }    

    // cache all the responses for this synchronous session!
    private void CacheResponseInMemory(string key, string URL, object requestData, int size, DateTime cacheExpire)
    {
        if (!_memoryCache.ContainsKey(key))
        {            
            URLCacheMemoryInfo entry = new URLCacheMemoryInfo();
            entry.realURL = URL;
            entry.rawData = requestData;
            entry.size = size;
            entry.lastAccessTime = DateTime.UtcNow;
            entry.expires = cacheExpire;

            _memoryCache.Add(key, entry);
            _lruMemoryCache.Queue(entry);

            _memoryCacheSize += size;
        }
        else
        {
            // Replacing an entry swaps its old size for the new one so the running total stays
            // correct.
            URLCacheMemoryInfo entry = _memoryCache[key];
            _memoryCacheSize -= entry.size;
            _memoryCacheSize += size;
            entry.size = size;
            entry.rawData = requestData;
            entry.realURL = URL;
            entry.lastAccessTime = DateTime.UtcNow;
            entry.expires = cacheExpire;
        }
    }        
}
