using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Singleton that queues, deduplicates, caches and dispatches web downloads; all state is touched
/// from the main thread via the QueueWorker coroutine.
/// </summary>
public class WWWManager : SingletonMonobehavior<WWWManager>
{
	/// <summary>
	/// At most this many WWW requests run at once; further requests wait in requestQueue.
	/// </summary>
	public int maxConcurrentRequests = 8;
	/// <summary>
	/// Caps listener callbacks per frame so a burst of completions spreads over several frames.
	/// </summary>
	public int maxDispatchPerFrame = 8;

	protected override void Awake()
	{
		base.Awake();
		
		this.completedQueue = new Queue<RunninOp>(32);
		this.requestQueue = new List<RunninOp>(32);
		this.runningOps = new List<RunninOp>(32);
		this.runningMap = new Dictionary<string, RunninOp>(32);
	}

	private void Start()
	{
		// Initialize the WWW URLCache
		urlCacheDiskStorage = new URLDiskStorageStrategy(Application.persistentDataPath + "/urlcache",
		                                                         10 * 1024 * 1024 /* 10 MB */,
		                                                         1024);
		urlCache = new URLCache(1 * 1024 * 1024 /* 1 MB */, "FbData", urlCacheDiskStorage);

		// Start the worker coroutine that deals with the requests queue
		StartCoroutine("QueueWorker");
	}

	public void GetURL(string url,
		HttpContentType content,
		bool cacheable,
		Action<string, bool, object> onCompletion)
	{
		// A cache hit never touches the network, but the callback still waits for the next frame's
		// dispatch pass, never firing inside GetURL.
		if (cacheable)
		{
			URLCacheMemoryInfo info = urlCache.GetCachedDataForRequest(url);
			if (info != null)
			{
				// Add an unqueued already completed operation
				RunninOp newOp = new RunninOp();
				if (content == HttpContentType.Binary)
				{
					newOp.result = info.rawData;
				}
				else
				{
					newOp.result = System.Text.Encoding.UTF8.GetString((byte[])info.rawData);
				}
				newOp.url = url;
				newOp.error = 0;
				newOp.contentType = content;
				newOp.listeners += onCompletion;
				// Not added to runningMap, so CancelOperation cannot remove a cache-hit callback.
				completedQueue.Enqueue(newOp);
				return;
			}
		}

		// Check for duplicates
		if (runningMap.ContainsKey(url))
		{
			RunninOp dupOp = runningMap[url];
			dupOp.listeners += onCompletion;
		}
		else
		{
			RunninOp newOp = new RunninOp();
			newOp.contentType = content;
			newOp.url = url;
			newOp.result = null;
			newOp.listeners += onCompletion;
			requestQueue.Add(newOp);
			runningMap.Add(url, newOp);
		}
	}

	public void CancelOperation(string url, Action<string, bool, object> onCompletion)
	{
		if (runningMap.ContainsKey(url))
		{
			RunninOp op = runningMap[url];
			op.listeners -= onCompletion;
			// The request is only dropped when no listener remains, so one caller cancelling never
			// stops another's download.
			if (!op.hasMoreListeners)
			{
				if (op.www != null)
				{
					op.www.Dispose();
					op.www = null;
				}
				requestQueue.Remove(op);
				runningOps.Remove(op);
				runningMap.Remove(url);
			}
		}
	}

	private IEnumerator QueueWorker()
	{
		while (true)
		{
			// Yielding first spreads the work: each frame starts at most one new request.
			yield return null;
			RunninOp op;

			// Check for new ones
			if (runningOps.Count < maxConcurrentRequests && requestQueue.Count > 0)
			{
				op = requestQueue[0];
				op.www = new WWW(op.url);
				runningOps.Add(op);
				// Removed only after the WWW is created, so the op stays findable in runningMap
				// throughout.
				requestQueue.RemoveAt(0);
			}
			
			// Sweep the running queue
			for (int queueIdx = 0; queueIdx < runningOps.Count;)
			{
				op = runningOps[queueIdx];
				// queueIdx only advances on a still-running op; removal shifts the next op into
				// the same index.
				if (!op.www.isDone)
				{
					queueIdx++;
					// Still running ... don't remove and skip
					continue;
				}

				// Completed remove from running and from the map, we don't want new clients
				// willing to listen at this to pick up this request instance as though it hasn't
				// been finished.
				runningOps.RemoveAt(queueIdx);
				runningMap.Remove(op.url);

				if (op.www.error == null)
				{
					// Pre-parse the result to honor the desired content type
					var headers = new System.Collections.Specialized.NameValueCollection();
					foreach (KeyValuePair<string, string> h in op.www.responseHeaders) headers.Add(h.Key, h.Value);
					urlCache.CacheRequest(op.url, op.www.bytes, op.www.bytes.Length, headers);
					if (op.contentType == HttpContentType.Binary)
					{
						op.result = op.www.bytes;
					}
					else
					{
						op.result = op.www.text;
					}
				}
				else
				{
					// On failure the body text is kept as the result so listeners and the error
					// log can show it.
					op.result = op.www.text;
					// Note that WWW doesn't give any numeric codes indicating the reason for the error, so we derive one ourselves
					op.error = ChallengeUtils.GetResultCode(op.www.error);
				}
				op.www.Dispose();
				op.www = null;
				completedQueue.Enqueue(op);
			}

			// Finally notify the completed ops
			if (completedQueue.Count > 0)
			{
				int dispatched = 0;
				// Ops left over stay queued in order and are dispatched on later frames.
				while (dispatched < maxDispatchPerFrame && completedQueue.Count > 0)
				{
					op = completedQueue.Dequeue();
					op.NotifyListeners();
					dispatched++;
				}
			}
		}
	}

	/// <summary>
	/// One download shared by every listener for the same URL; error is 0 on success.
	/// </summary>
	private class RunninOp
	{
		public HttpContentType contentType;
		public WWW www;
		public string url;
		public event Action<string, bool, object> listeners;
		public object result;
		public int error;

		public void NotifyListeners()
		{
			if (error != 0)
			{
				Debug.LogError("operation error: " + result);
			}
			if (listeners != null)
			{
				// Success is reported as error == 0; result is a byte array for Binary and a
				// string otherwise.
				listeners(url, error == 0, result);
			}
		}

		public bool hasMoreListeners
		{
			get
			{
				return listeners != null;
			}
		}
	}

	private List<RunninOp> requestQueue; // List of pending requests
	private List<RunninOp> runningOps; // Running ops, to be removed once they're done
	private Queue<RunninOp> completedQueue; // Completed ops, to be dispatched
	/// <summary>
	/// Holds only queued and running ops; an entry is removed as soon as the op completes or is
	/// cancelled.
	/// </summary>
	private Dictionary<string, RunninOp> runningMap; // Map with the same contents as the requests and running lists
	private URLCache urlCache; // HTTP response cache
	private URLDiskStorageStrategy urlCacheDiskStorage; // URLCache disk storage.
}
