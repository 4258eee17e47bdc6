/*
 * Sends one HTTP request per command run and turns the reply into a status, an error number and a
 * text or binary result. HttpUtility builds the form-encoded query, the URL and an optional HMAC
 * signature. HttpCommand collects arguments with SetArg, and Initialize then builds the request
 * and starts it asynchronously. POST bodies go through a write callback first, and a response
 * callback reads the whole stream. While network work runs, _pending is 1 and Execute returns
 * true; once a callback clears it, Execute handles the stored response on the polling thread. Done
 * or Reset close the response and drop the request, so the command can run again.
 */
using System.Net;
using System.Security.Cryptography;
using System.IO;
using System;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using System.Collections;

public static class HttpUtility
{
    /// <summary>
    /// Characters that Encode copies unchanged; every other character except space is
    /// percent-escaped.
    /// </summary>
    private static HashSet<char> safeChars;
    /// <summary>
    /// One static buffer reused by ApiURL; each call clears its length before building.
    /// </summary>
    private static StringBuilder urlBuilder;
    
    static HttpUtility()
    {
        safeChars = new HashSet<char>("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789_.-");
        urlBuilder = new StringBuilder(16000);
    }
    
    /// <summary>
    /// Every verb other than Get maps to "POST".
    /// </summary>
    public static string GetMethodName(HttpVerb verb)
    {
        if (verb == HttpVerb.Get)
            return "GET";
        return "POST";
    }
    
    public static string ContentTypeToWeb(HttpContentType content)
    {
        if (content == HttpContentType.Form)
            return "application/x-www-form-urlencoded";
        else if (content == HttpContentType.Json)
            return "application/json";
        else if (content == HttpContentType.Binary)
            return "application/octet-stream";
        else
            return "plain/text";
    }
    
    /// <summary>
    /// Inverse of ContentTypeToWeb. Any string it does not match, including null, becomes Binary.
    /// </summary>
    public static HttpContentType WebToContentType(string content)
    {
        if (content == "application/x-www-form-urlencoded")
            return HttpContentType.Form;
        else if (content == "application/json")
            return HttpContentType.Json;
        else if (content == "plain/text")
            return HttpContentType.Text;
        else
            return HttpContentType.Binary;
    }

    /// <summary>
    /// Joins key=value pairs with '&amp;', encoding values but not keys, in the dictionary's
    /// enumeration order. HttpCommand passes a SortedList, so keys come out sorted. For example,
    /// {b:"x y", a:"1"} gives "a=1&amp;b=x+y". An empty dictionary gives an empty string.
    /// </summary>
    public static string BuildQuery(IDictionary<string, string> dict)
    {
        if (dict.Count > 0)
        {
            StringBuilder sb = new StringBuilder(8192);
            
            foreach (KeyValuePair<string, string> kvp in dict)
            {
                sb.Append(kvp.Key);
                sb.Append('=');
                string val = Encode(kvp.Value);
                sb.Append(val);
                sb.Append('&');
            }

            // Only reached when at least one pair was appended, so there is always a trailing '&'
            // to drop.
            sb.Remove(sb.Length - 1, 1);
            return sb.ToString();

        }
        else
            return string.Empty;

    }
    
    /// <summary>
    /// Form-style encoding: space becomes '+', safe characters stay, and other characters are
    /// written as their UTF-8 bytes in uppercase %XX form. For example, "a b/" gives "a+b%2F", and
    /// "é" (233) gives 0xC0|3 and 0x80|41, which is "%C3%A9". Null gives an empty string.
    /// </summary>
    public static string Encode(string value)
    {
        if (value != null)
        {
            StringBuilder sb = new StringBuilder();
            char c;

            for (int i = 0; i < value.Length; i++)
            {
                c = value[i];
                int code = c;
                if (code == 32)
                    sb.Append('+');
                else if (safeChars.Contains(c))
                    sb.Append(c);
                else
                {
                    if (code <= 127)
                        sb.AppendFormat("%{0:X2}", code);
                    else if (code < 2047)
                    {
                        sb.AppendFormat("%{0:X2}", 0xc0 | (code >> 6));
                        sb.AppendFormat("%{0:X2}", 0x80 | (code & 0x3f));
                    }
                    else
                    {
                        // Three-byte form. For example, '€' (0x20AC) gives E2, then 0x80|2 = 82,
                        // then 0x80|0x2C = AC.
                        sb.AppendFormat("%{0:X2}", 0xE0 | (code >> 12));
                        sb.AppendFormat("%{0:X2}", 0x80 | ((code >> 6) & 0x3f));
                        sb.AppendFormat("%{0:X2}", 0x80 | (code & 0x3f));
                    }
                }
            }
            return (sb.ToString());
        }
        
        return string.Empty;
    }
    
    /// <summary>
    /// Signs, in this order: the config value Abk, the method name, the relative URL, the query
    /// (for POST only), and the X-Version, X-Date and X-Platform header values. The key is Pbk, and
    /// the digest is returned as hex. The header values are read back from the built request, so
    /// this only works after CreateRequest has set _webRequest and added those headers. Changing
    /// the order or the set of parts changes every signature.
    /// </summary>
    public static string BuildSignature(HttpCommand request, string query)
    {
        StringBuilder raw = new StringBuilder(32000);
        raw.Length = 0;
        raw.Append(ClientConfig.Instance.Abk);
        raw.Append(GetMethodName(request.Method));
        raw.Append(request.RelativeUrl);

        if (request.Method == HttpVerb.Post)
            raw.Append(query);

        raw.Append(request.GetRequestHeader("X-Version"));
        raw.Append(request.GetRequestHeader("X-Date"));
        raw.Append(request.GetRequestHeader("X-Platform"));

        // HMAC.Create() gave HMAC-SHA1 on the engine's runtime and is gone from .NET.
        using (HMAC hmacsha256 = new HMACSHA1())
        {
            hmacsha256.Key = ClientConfig.Instance.Pbk;
            byte[] hashmessage = hmacsha256.ComputeHash(Encoding.ASCII.GetBytes(raw.ToString()));
            return HexEncoder.HexDigits(hashmessage);
        }
    }

    /// <summary>
    /// Gives the API version prefix, then Path, then "?query" only for GET with a non-empty query.
    /// For example, path /me/data with query "a=1" gives prefix + "/me/data?a=1". POST queries
    /// never go into the URL.
    /// </summary>
    public static string ApiURL(HttpCommand command, string variables)
    {
        urlBuilder.Length = 0;
        urlBuilder.Append(ClientConfig.Instance.API_VERSION);
        urlBuilder.Append(command.Path);

        if (command.Method == HttpVerb.Get)
        {
            if ((variables != null) && (variables.Length > 0))
            {
                urlBuilder.Append('?');
                urlBuilder.Append(variables);
            }
        }
        
        return urlBuilder.ToString();
    }
}

public class HttpCommand : AsyncCommand
{
    bool _ssl;
    string _path;
    string _relativeURL;
    HttpVerb _method;
    HttpContentType _contentType;
    HttpContentType _responseType;
    /// <summary>
    /// Kept sorted by key, so BuildQuery emits the same string whatever order SetArg was called in.
    /// Setting a key again overwrites its value.
    /// </summary>
    SortedList<string, string> _query;
    /// <summary>
    /// Cache entry found for this GET URL. HandleResult serves it on 204 or 304 and then clears it.
    /// </summary>
    URLCacheMemoryInfo _cachedData;
    bool _fromCache;
    protected bool _initialized;
	protected bool _addSignature;
	
	/// <summary>
	/// UTF-8 bytes of the POST query. A non-null value routes Initialize through the write
	/// callback, which nulls it after writing.
	/// </summary>
	byte[] _body;
	HttpWebRequest _webRequest;
	WebResponse _webResponse;
	/// <summary>
	/// Filled on a thread-pool thread by the response callback and read by HandleResult once
	/// _pending is back to 0.
	/// </summary>
	string _textData;
	byte[] _binaryData;
	/// <summary>
	/// 1 while the request is in flight. The callbacks drop it to 0 with CompareExchange, and
	/// Execute polls it.
	/// </summary>
	int _pending;
	
	public HttpCommand(HttpVerb method, bool use_signature = false)
	{
		// Path starts null here, so callers set Path before Initialize builds the URL.
		Init(method, null, use_signature);
	}
	
	public HttpCommand(HttpVerb method, string path, bool use_signature = false)
	{
		Init(method, path, use_signature);
	}
	
	
	/// <summary>
	/// Defaults: plain http, form request body and a text response.
	/// </summary>
	private void Init(HttpVerb method, string path, bool use_signature) 
	{
		_ssl = false;
		_path = path;
		_contentType = HttpContentType.Form;
		_responseType = HttpContentType.Text;
		_method = method;
        _query = new SortedList<string, string>();
        _initialized = false;
		_fromCache = false;
		_pending = 0;
		_addSignature = use_signature;
		
	}
	
	#region Properties
    public HttpContentType responseType 
    { 
        get { return _responseType; } 
        set { _responseType = value; } 
    }
    
    public HttpContentType contentType 
    { 
        get { return _contentType; } 
        set { _contentType = value; } 
    }
    
    public HttpVerb Method 
    { 
        get 
        { 
            return _method; 
        } 
        set 
        { 
            _method = value;
        } 
   }
    
    
    public string Path 
    { 
        get { return _path; } 
        set 
        { 
            _path = value;
        } 
    }

     public string RelativeUrl
     {
         get { return _relativeURL; }
     }
     
    public bool		IsFromCache
	{
		get { return _fromCache; }
	}
    #endregion
	
    public string GetRequestHeader(string key)
    {
        return _webRequest.Headers.Get(key);
    }
	
    public string GetResponseHeaders(string key)
    {
        HttpWebResponse r = _webResponse as HttpWebResponse;
        return r.Headers.Get(key);
    }
    
    /// <summary>
    /// Uses the SortedList indexer, so a key never set throws KeyNotFoundException.
    /// </summary>
    public string GetArg(string key)
    {
        return _query[key];
    }
    
    /// <summary>
    /// A null value is encoded by BuildQuery as an empty string, giving "key=".
    /// </summary>
    public void SetArg(string key, string val)
    {
        _query[key] = val;
    }

    public void SetArg(string key, long val)
    {
        _query[key] = val.ToString();
    }

    public void SetArg(string key, ulong val)
    {
        _query[key] = val.ToString();
    }

    public void SetArg(string key, int val)
    {
        _query[key] = val.ToString();
    }

    /// <summary>
    /// bool.ToString sends "True" or "False", capitalised.
    /// </summary>
    public void SetArg(string key, bool val)
    {
        _query[key] = val.ToString();
    }

    /// <summary>
    /// Joins the items with commas, e.g. [1,2,3] gives "1,2,3". An empty sequence leaves the key
    /// untouched.
    /// </summary>
    public void SetArg(string key, IEnumerable array)
    {
        StringBuilder sb = new StringBuilder(4096);

        foreach (var v in array)
        {
            sb.Append(v.ToString());
            sb.Append(',');
        }

        if (sb.Length > 0)
        {
            sb.Remove(sb.Length - 1, 1);
            _query[key] = sb.ToString();
        }
    }
    
    public override string ToString()
	{
        return string.Format(_path);
	}

    /// <summary>
    /// The query is built once. For GET it goes into the URL, and for POST it becomes the body and
    /// the signed part of the signature. CreateRequest must run before the cache lookup, because
    /// the lookup adds If-Modified-Since to the request it creates.
    /// </summary>
    public override void Initialize(ChallengeClient client)
    {
        base.Initialize(client);
        _initialized = true;
        _fromCache = false;
		_result = null;
		_body = null;
		_webResponse = null;
        
        string reqstring = HttpUtility.BuildQuery(_query);
		if (_method == HttpVerb.Get)
		{
	        _relativeURL = HttpUtility.ApiURL(this, reqstring);
		}
		else
		{	// Post or other
	        _relativeURL = HttpUtility.ApiURL(this, null);
		}
        
        // With no connection no request is made and _pending stays 0. The next Execute then finds
        // no response and returns false, leaving the -100 codes.
        if (!Reachability.hasInternetConnection())
        {
			NoConnectionError();
        }
        else
        {
	        if (Method == HttpVerb.Post)
	            _body = Encoding.UTF8.GetBytes(reqstring);
		
	        CreateRequest(_method, reqstring);
		
	        if (_method == HttpVerb.Get)
	        {
	            _cachedData = _client.cache.GetCachedDataForRequest(_relativeURL);
	
	            if (_cachedData != null)
	                _webRequest.IfModifiedSince = _cachedData.lastAccessTime;
	        }

			// Set before starting the async call. A callback that finishes at once can then move
			// it from 1 to 0, instead of having its change overwritten.
			_pending = 1;

			try
			{
				IAsyncResult r;
				
				if (_body != null )
				{
		            r = _webRequest.BeginGetRequestStream(AsyncWriteCallback, this);
				}
				else
				{
		            r = _webRequest.BeginGetResponse(AsyncResponseCallback, this);
				}

                // _timeout is in seconds, so 10 gives a 10000 ms wait. If the wait expires first,
                // TimeoutCallback aborts the request and the callback then reports
                // RequestCanceled.
                ThreadPool.RegisterWaitForSingleObject(r.AsyncWaitHandle, TimeoutCallback, this, ((int)_timeout) * 1000, true);

            }
			catch (System.Exception e)
			{
				UnityEngine.Debug.LogException(e);
				
				DbgUtil.Error("Cannon start web request");
            	Status = 500;
            	ErrNo = 500;
				_pending = 0;
			}
		}
    } 
    
    /// <summary>
    /// Returns true to be polled again while the request is in flight, and false once finished.
    /// Errors were already recorded by the callbacks. Only a stored response, successful or 304,
    /// reaches HandleResult.
    /// </summary>
    public override bool Execute()
    {
		if (_pending == 1)
			return true;

		// Handle the response here instead of in the callback
        HttpWebResponse r = _webResponse as HttpWebResponse;
        
        if (r != null)
        {
            HandleResult(r);
        }
		return false;
    }
    
    /// <summary>
    /// Closes the response so its connection is released, and clears the in-flight state so the
    /// command can be initialized again.
    /// </summary>
    public override void Done()
    {
        base.Done();
        _initialized = false;

        if (_webResponse != null)
            _webResponse.Close();

        _webRequest = null;
        _webResponse = null;
		_pending = 0;
    }
    
    public override void Reset()
    {
        base.Reset();

        if (_webResponse != null)
            _webResponse.Close();

        _webRequest = null;
        _webResponse = null;
        _initialized = false;
		_pending = 0;
    }
    
    /// <summary>
    /// The DATE header must match the exact RFC 1123 pattern, or ParseExact throws. A missing
    /// header gives DateTime.MinValue.
    /// </summary>
    void ParseHeaders(HttpWebResponse httpResponse)
    {
        string date = httpResponse.GetResponseHeader("DATE");
        
        if (!string.IsNullOrEmpty(date))
        {
            _serverTime = DateTime.ParseExact(date, "ddd, dd MMM yyyy HH:mm:ss GMT", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal);
        }
        else
        {
            _serverTime = DateTime.MinValue;
        }

        // A session token in the reply replaces the client's token, and CreateRequest sends it on
        // later requests.
        string tmpToken = httpResponse.GetResponseHeader("X-SESSION-TOKEN");

        if (!string.IsNullOrEmpty(tmpToken))
            _client.Token = tmpToken;
            
    }
    
    /// <summary>
    /// -100 in both fields marks that no request was sent.
    /// </summary>
    protected void NoConnectionError()
    {
        ErrNo = -100;
        Status = -100;
    }
    
    /// <summary>
    /// A 204 or 304 keeps that code as Status and fills the result from the cache entry when one
    /// exists; _fromCache is set even without one. A 200 sets Status 0, stores the body and caches
    /// it under the relative URL. An empty body leaves the result null, as Initialize left it.
    /// </summary>
    void HandleResult(HttpWebResponse httpReponse)
    {
            // Status code = 304 NOT MODIFIED. Client should use the cache data.
        if ((int)httpReponse.StatusCode == 204 || (int)httpReponse.StatusCode == 304)
        {
            Status = (int)httpReponse.StatusCode;
            
            if (_cachedData != null)
            {
                if (_responseType == HttpContentType.Binary)
                    SetBinaryData(_cachedData.rawData as byte[]);
                else
                    SetTextData(_cachedData.rawData as string);

                _cachedData = null;
            }
            
            _fromCache = true;
        }
        // Status code = 200 OK.
        else if ((int)httpReponse.StatusCode == 200)
        {
            ParseHeaders(httpReponse);

            Status = 0;

            try
            {
                if (_responseType != HttpContentType.Binary)
                {
                    if ((_textData != null) && (_textData.Length > 0))
                    {
                        SetTextData(_textData);

                        if (_client.cache != null)
                        {
                            _client.cache.CacheRequest(_relativeURL, _textData, _textData.Length, _webResponse.Headers);
                        }

                    }
                }
                else if ((_binaryData != null) && (_binaryData.Length > 0))
                {
                    SetBinaryData(_binaryData);

                    if (_client.cache != null)
                        _client.cache.CacheRequest(_relativeURL, _binaryData, _binaryData.Length, _webResponse.Headers);

                }
            }
            catch (NullReferenceException nullException)
            {
                Analytics.SendDesignEvent(Analytics.EventArea.NULL, "ERROR:INVALID_SERVER_DATA");
                UnityEngine.Debug.LogException(nullException);
                Status = 500;
                ErrNo = 500;
            }
            catch (System.Exception ex)
            {
                Analytics.SendDesignEvent(Analytics.EventArea.NULL, "ERROR:BAD_RESPONSE");
                UnityEngine.Debug.LogException(ex);
                Status = 500;
                ErrNo = 500;
            }
        }
        else
        {
            WebStatusToErrorCode(httpReponse);
        }
    }    

    /// <summary>
    /// _ssl is only ever set to false, in Init, so requests use http. The Content-Type is always
    /// the form type, whatever contentType holds.
    /// </summary>
    void CreateRequest(HttpVerb verb, string query)
    {
        string uri;
        
        if (_ssl == true)
        {
            uri = "https://" + _client.ServerUrl + _relativeURL;
        }
        else
        {
            uri = "http://" + _client.ServerUrl + _relativeURL;
        }

        _webRequest = WebRequest.Create(uri) as HttpWebRequest;
        _webRequest.AllowAutoRedirect = false;
        _webRequest.KeepAlive = false;
        _webRequest.Pipelined = false;
        _webRequest.ContentType = HttpUtility.ContentTypeToWeb(HttpContentType.Form);
        _webRequest.AutomaticDecompression = DecompressionMethods.None;

        // Notify what kind of response we want
        if (_responseType == HttpContentType.Binary)
        {
            _webRequest.Accept = HttpUtility.ContentTypeToWeb(HttpContentType.Binary);
        }
        else
        {
            _webRequest.Accept = HttpUtility.ContentTypeToWeb(HttpContentType.Json);
        }

        _webRequest.Method = HttpUtility.GetMethodName(verb);
        // These headers must be added before BuildSignature below, because it reads them back from
        // the request.
        _webRequest.Headers.Add("X-Date", (DateTimeUtils.Ticks(_client.UtcNow()).ToString()));
        _webRequest.Headers.Add("X-Platform", PlatformUtils.CurrentPlatformName());
        _webRequest.Headers.Add("X-Version", _client.Config.VERSION);
        _webRequest.Headers.Add("X-Build", _client.Config.BUILD.ToString());
        
        if (UnityEngine.Application.isEditor)
        {
			_webRequest.UserAgent = "UnityEditor";
        }
        else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
        {
			_webRequest.UserAgent = "ZALRINEX Android - " + UnityEngine.SystemInfo.deviceModel;
        }
        else
        {
			_webRequest.UserAgent = "ZALRINEX iOS - " + UnityEngine.SystemInfo.deviceModel;
		}
		
		// The same query string that becomes the POST body is passed in, so body and signature
		// agree.
		if (_addSignature)
			_webRequest.Headers.Add("X-Signature", HttpUtility.BuildSignature(this, query));

        if (!string.IsNullOrEmpty(_client.Token))
            _webRequest.Headers.Add("X-Session-Token", _client.Token);

		// This is a process-wide ServicePointManager setting. It makes POST bodies go out without
		// waiting for a 100 Continue reply.
		System.Net.ServicePointManager.Expect100Continue = false;
    }

    /// <summary>
    /// Any HTTP error sets Status to 500. ErrNo keeps the HTTP code, except 503 stays 503 and both
    /// 408 and 504 become 408; for example, 404 gives Status 500 and ErrNo 404. With no HTTP
    /// response at all, the result is -100 and 503.
    /// </summary>
    void WebStatusToErrorCode(HttpWebResponse httpResponse)
    {
        if (httpResponse != null)
        {
            Status = 500;
            if (httpResponse.StatusCode == HttpStatusCode.ServiceUnavailable)
                ErrNo = 503;
            else if ((httpResponse.StatusCode == HttpStatusCode.RequestTimeout) || (httpResponse.StatusCode == HttpStatusCode.GatewayTimeout))
                ErrNo = 408;
            else
                ErrNo = (int)httpResponse.StatusCode;
        }
        else
        {
            Status = -100;
            ErrNo = 503;
        }
    }

    /// <summary>
    /// Used both for real timeouts and for aborts made by TimeoutCallback, since an abort surfaces
    /// as RequestCanceled.
    /// </summary>
    void RequestTimeout()
    {
        Status = -100;
        ErrNo = 408;
    }

    /// <summary>
    /// Virtual so subclasses can parse the body. The base only stores it as the raw result.
    /// </summary>
    protected virtual void SetTextData(string data)
    {
        _result = data;
    }
    
    protected virtual void SetBinaryData(byte[] data)
    {
        _result = data;
    }
	
/// <summary>
/// A single Decoder keeps bytes of a multi-byte character split across two 1024-byte reads, so that
/// character still decodes correctly. The char buffer is sized by GetMaxCharCount(1024) to hold any
/// chunk.
/// </summary>
static string ReadTextData(Stream responseStream)
{
	StringBuilder sb = new StringBuilder();
	
	byte [] buffer = new byte[1024];
	Decoder decoder = Encoding.UTF8.GetDecoder();
	char[] chars = new char[Encoding.UTF8.GetMaxCharCount(1024)];
    int read = responseStream.Read(buffer, 0, 1024);
    
    while (read > 0) 
    {
        int charCount = decoder.GetChars(buffer, 0, read, chars, 0);
        sb.Append(chars, 0, charCount);
        read = responseStream.Read(buffer, 0, 1024);
    }
    
    return sb.ToString();
}

/// <summary>
/// Copies the stream to its end into memory, 1024 bytes at a time.
/// </summary>
static byte[] ReadBynaryData(Stream stream)
{
    byte[] buffer = new byte[1024];
    using (MemoryStream ms = new MemoryStream())
    {
        int read = stream.Read(buffer, 0, 1024);

        while (read > 0)
        {
            ms.Write(buffer, 0, read);
            read = stream.Read(buffer, 0, 1024);
        }

        return ms.ToArray();
    }
}

/// <summary>
/// Runs on a pool thread when the wait ends. If timedOut is false, the request finished first and
/// nothing is done.
/// </summary>
static void TimeoutCallback(object state, bool timedOut)
{
    if (timedOut)
    {
		HttpCommand request = state as HttpCommand;

		if (request != null)
        {
			if (request._webRequest != null)
				request._webRequest.Abort();
		}
    }
}

/// <summary>
/// Writes the POST body, then starts the response with its own timeout wait. On success _pending
/// stays 1 until the response callback finishes.
/// </summary>
static void AsyncWriteCallback(IAsyncResult ar)
{
	HttpCommand command = ar.AsyncState as HttpCommand;
	
	try
	{
		using (Stream stream = command._webRequest.EndGetRequestStream(ar))
		{
	        stream.Write(command._body, 0, command._body.Length);
	        command._body = null;
        }
        
        IAsyncResult responseResult = command._webRequest.BeginGetResponse(AsyncResponseCallback, command);
        ThreadPool.RegisterWaitForSingleObject(responseResult.AsyncWaitHandle, TimeoutCallback, command, ((int)command._timeout) * 1000, true);
	}
	catch (WebException ex)
	{
		if (ex.Status == WebExceptionStatus.Timeout)
		{
			DbgUtil.Warning("Write Request Timeout");
			command.RequestTimeout();
		}
		else if (ex.Status == WebExceptionStatus.RequestCanceled)
		{
			DbgUtil.Warning("Write Request Aborted");
			command.RequestTimeout();
		}
        else
    	{
	    	DbgUtil.Error("Unable to write");
        	command.Status = 500;
        	command.ErrNo = 500;
    	} 
	    
	    // Clears _pending only if it is still 1, so an earlier clear is not repeated.
	    Interlocked.CompareExchange(ref command._pending, 0, 1);
	}
	catch (System.Exception ex)
	{
		UnityEngine.Debug.LogException(ex);
        command.Status = 500;
        command.ErrNo = 500;
	    Interlocked.CompareExchange(ref command._pending, 0, 1);
    }
}

/// <summary>
/// Runs on a pool thread. It stores the response and reads the whole body here, and HandleResult
/// interprets it later on the polling thread.
/// </summary>
static void AsyncResponseCallback(IAsyncResult ar)
{
	HttpCommand command = ar.AsyncState as HttpCommand;

	try
	{
    command._webResponse = command._webRequest.EndGetResponse(ar);
	Stream responseStream = command._webResponse.GetResponseStream();
	if (responseStream != null)
	{
		if ((command._responseType == HttpContentType.Text) || (command._responseType == HttpContentType.Json))
		{
			command._textData = ReadTextData(responseStream);
		}
		else
		{
			command._binaryData = ReadBynaryData(responseStream);
		}
    }
	}
	catch (WebException ex)
	{
		if (ex.Status == WebExceptionStatus.Timeout)
		{
            if (command.Method == HttpVerb.Get)
                DbgUtil.Warning("GET Request Timeout");
            else
                DbgUtil.Warning("POST Request Timeout");
			command.RequestTimeout();
		}
		else if (ex.Status == WebExceptionStatus.RequestCanceled)
		{
            if (command.Method == HttpVerb.Get)
                DbgUtil.Warning("GET Request Cancelled");
            else
                DbgUtil.Warning("POST Request Cancelled");
			command.RequestTimeout();
		}
		else if (ex.Status == System.Net.WebExceptionStatus.ConnectFailure)
		{
	    	DbgUtil.Error("Unable to contact server (connect failure)");
        	command.Status = -100;
        	command.ErrNo = -100;
		}
		else if (ex.Status == System.Net.WebExceptionStatus.NameResolutionFailure)
		{
	    	DbgUtil.Error("Unable to resolve hostname");
        	command.Status = -100;
        	command.ErrNo = -100;
		}
        else
		{
			// A 304 arrives as a WebException carrying a response. Storing it lets HandleResult
			// serve cached data. Other HTTP errors leave _webResponse null, so Execute returns
			// without calling HandleResult and keeps the codes set here.
			HttpWebResponse errResponse = ex.Response as HttpWebResponse;
			if (errResponse != null && errResponse.StatusCode == HttpStatusCode.NotModified)
			{
				command._webResponse = errResponse;
			}
			else
			{
				DbgUtil.Error("WebException: {0}", ex.Message);
				command.WebStatusToErrorCode(errResponse);
			}
        }
	    
	}
	catch (System.Exception ex)
	{
		UnityEngine.Debug.LogException(ex);
        command.Status = 500;
        command.ErrNo = 500;
        command._webResponse = null;
    }
	
	// Reached on every path, after data or error codes are stored, so Execute never sees _pending
	// 0 before they are ready.
	Interlocked.CompareExchange(ref command._pending, 0, 1);
}	
}
