using System;
using System.Collections.Generic;

/// <summary>
/// Pool of reusable items indexed by url.
/// Released items are kept in a least recently used list and
/// recycled when a new item is requested.
/// </summary>
public class LRUCache<T> where T : IDisposable, LRUCacheAdapter, new()
{
    /// <summary>
    /// Upper bound on creating new items, compared against the count of released items.
    /// </summary>
    private int poolSize;
    /// <summary>
    /// Every item handed out or still reusable, keyed by url.
    /// </summary>
    private Dictionary<string, LinkedListNode<T>> cached;
    /// <summary>
    /// Released items, oldest release first.
    /// </summary>
    private LinkedList<T> lruCache;

    public LRUCache(int itemPoolSize)
    {
        poolSize = itemPoolSize;
        cached = new Dictionary<string, LinkedListNode<T>>(itemPoolSize);
        lruCache = new LinkedList<T>();
    }

    /// <summary>
    /// Get the item for the url and take it out of the released list
    /// </summary>
    public T GetNode(string url)
    {
        LinkedListNode<T> node = null;
        if (cached.TryGetValue(url, out node))
        {
            // node.List is non-null only while the item sits in the released list.
            if (node.List != null)
            {
                lruCache.Remove(node);
            }
            return node.Value;
        }
        return default(T);
    }

    public T FindNode(string url)
    {
        LinkedListNode<T> node = null;
        if (cached.TryGetValue(url, out node))
        {
            return node.Value;
        }
        return default(T);
    }

    public bool HasNode(string url)
    {
        return cached.ContainsKey(url);
    }

    /// <summary>
    /// Reuse a released item that is not in use or create a new one if the pool allows it
    /// </summary>
    public T AddNode(string url)
    {
        LinkedListNode<T> node = null;
        if (lruCache.Count > 0)
        {
            LinkedListNode<T> candidate = lruCache.First;
            while (candidate != null && candidate.Value.useCount > 0)
            {
                candidate = candidate.Next;
            }

            if (candidate != null)
            {
                LinkedListNode<T> existing;
                if (cached.TryGetValue(candidate.Value.url, out existing) && existing == candidate)
                {
                    cached.Remove(candidate.Value.url);
                }
                lruCache.Remove(candidate);
                candidate.Value.PrepareForReuse();
                node = candidate;
            }
        }

        // A new item is created only when nothing can be recycled and fewer than poolSize items
        // are released; otherwise default(T) is returned.
        if (node == null && lruCache.Count < poolSize)
        {
            node = new LinkedListNode<T>(new T());
        }

        if (node != null)
        {
            T item = node.Value;
            item.url = url;
            // Throws if url is already present, so callers check HasNode first.
            cached.Add(url, node);
            return node.Value;
        }
        return default(T);
    }

    /// <summary>
    /// The url must be present or the indexer throws; with removeFromCached false the item can
    /// still be found by url until it is recycled.
    /// </summary>
    public void ReleaseNode(string url, bool removeFromCached)
    {
        LinkedListNode<T> node = cached[url];
        if (removeFromCached)
        {
            cached.Remove(url);
        }
        lruCache.AddLast(node);
    }

    /// <summary>
    /// An item that is in both collections is disposed twice.
    /// </summary>
    public void Clear()
    {
        foreach (LinkedListNode<T> node in cached.Values)
        {
            node.Value.Dispose();
        }
        foreach (T item in lruCache)
        {
            item.Dispose();
        }
        lruCache.Clear();
        cached.Clear();
    }
}
