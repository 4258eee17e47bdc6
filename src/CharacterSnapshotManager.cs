/*
 * Serves character snapshot textures keyed by customization string and renders them through
 * CameraSnapshot. GetSnapshot returns a reference-counted entry, either from the cache or by
 * reusing the earliest-moved unused pooled entry, which it queues for rendering; ReleaseSnapshot
 * lowers the count. LateUpdate renders at most maxScreenshotPerFrame queued entries per frame, and
 * an entry is usable only once ready is true. The single instance is exposed through Instance and
 * survives scene loads.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(CameraSnapshot))]
public class CharacterSnapshotManager : MonoBehaviour
{
    /// <summary>
    /// Sets only the initial capacity of the collections; the pool grows whenever no entry is free.
    /// </summary>
    public int cachePoolSize = 30;
    public int textureSize = 256;
    public int maxScreenshotPerFrame = 2;
    public CameraSnapshot snapCam;
    public Texture2D placeholder;
    public Material faceMaterial;

    /// <summary>
    /// requested holds entries waiting to render, lruCache holds every pooled entry with the least
    /// recently touched first, and cached maps each key to its node.
    /// </summary>
    List<SnapshotData> requested; // size of screenshot per frame
    LinkedList<SnapshotData> lruCache; // size as pool
    Dictionary<string, LinkedListNode<SnapshotData>> cached; // size as pool

    public class SnapshotData
    {
        public string customization;
        public Texture texture;
        public Material faceMaterial;
        /// <summary>
        /// Reference count from GetSnapshot minus ReleaseSnapshot calls; at zero the entry can be
        /// reused.
        /// </summary>
        public int used;
        public bool ready;
    }

    static CharacterSnapshotManager _instance;
    public static CharacterSnapshotManager Instance { get { return _instance; } }

    void Awake()
    {
        // A later instance replaces the static reference.
        _instance = this;
        requested = new List<SnapshotData>(cachePoolSize);
        lruCache = new LinkedList<SnapshotData>();
        cached = new Dictionary<string, LinkedListNode<SnapshotData>>(cachePoolSize);
        DontDestroyOnLoad(this.gameObject);
    }

    void OnDestroy()
    {
        if (cached != null)
        {
            requested.Clear();
            foreach (KeyValuePair<string, LinkedListNode<SnapshotData>> pair in cached)
            {
                SnapshotData snapData = pair.Value.Value;
                if (snapData.faceMaterial != null)
                    Destroy(snapData.faceMaterial);

                if (snapData.texture != null)
                    Destroy(snapData.texture);

                pair.Value.Value.faceMaterial = null;
                pair.Value.Value.texture = null;
            }

            cached.Clear();
            lruCache.Clear();
        }
    }

    public void ReleaseSnapshot(string customization)
    {
        // Unknown keys are ignored.
        if (cached.ContainsKey(customization))
        {
            LinkedListNode<SnapshotData> link = cached[customization];
            link.Value.used--;
            if (link.Value.used == 0)
            {
                // Moved to the back, so entries released earlier are reused first by
                // FindFirstNotUsed.
                MoveLast(link);
                // An entry that was never rendered is taken off the render queue and unmapped; its
                // node stays in the pool for reuse.
                if (!link.Value.ready)
                {
                    ListUtils.RemoveIf(requested, obj => obj.customization == customization);
                    cached.Remove(customization);
                }
            }
        }
    }

    private void MoveLast(LinkedListNode<SnapshotData> link)
    {
        lruCache.Remove(link);
        lruCache.AddLast(link);
    }

    /// <summary>
    /// Each pooled entry owns a square RenderTexture with a 16-bit depth buffer and its own copy of
    /// faceMaterial; OnDestroy destroys those of entries still mapped.
    /// </summary>
    private LinkedListNode<SnapshotData> InstanceSnapData()
    {
        return new LinkedListNode<SnapshotData>(new SnapshotData()
        {
            texture = new RenderTexture(textureSize, textureSize, 16, RenderTextureFormat.ARGB32),
            faceMaterial = (Material)Instantiate(faceMaterial)
        });
    }

    public SnapshotData GetSnapshot(string customization)
    {
        if (customization == null)
            return null;

        if (cached.ContainsKey(customization))
        {
            LinkedListNode<SnapshotData> link = cached[customization];
            // A hit only adds a reference, even if the entry is still waiting to render.
            link.Value.used++;
            MoveLast(link);
            return link.Value;
        }

        // reuse Least Used Recently;
        LinkedListNode<SnapshotData> snapshot = FindFirstNotUsed();

        if (snapshot == null)
        {
            snapshot = InstanceSnapData();
            lruCache.AddLast(snapshot);
        }
        else
        {
            LinkedListNode<SnapshotData> mapped;
            // The old key is removed only while it still maps to this node, since releasing an
            // unrendered entry may already have unmapped it.
            if (cached.TryGetValue(snapshot.Value.customization, out mapped) && mapped == snapshot)
                cached.Remove(snapshot.Value.customization);
            MoveLast(snapshot); // move to last as Most Used Recently
        }

        cached[customization] = snapshot;

        snapshot.Value.ready = false;
        snapshot.Value.customization = customization;
        // The entry starts with one reference and stays not ready until LateUpdate renders it.
        snapshot.Value.used = 1;
        requested.Add(snapshot.Value);

        return snapshot.Value;
    }

    private LinkedListNode<SnapshotData> FindFirstNotUsed()
    {
        for (var cur = lruCache.First; cur != null; cur = cur.Next)
        {
            if (cur.Value.used == 0)
            {
                return cur;
            }
        }
        return null;
    }

    void LateUpdate()
    {
        if (requested != null)
        {
            // For example, 5 queued requests with maxScreenshotPerFrame 2 render as 2, 2, then 1
            // over three frames.
            int count = Mathf.Min(requested.Count, maxScreenshotPerFrame);
            if (count > 0)
            {
                // The snapshot camera is switched on only around the batch.
                snapCam.EnableSnapCamera();
                for (int i = 0; i < count; ++i)
                {
                    SnapshotData data = requested[i];
                    snapCam.TakeSnapshot(data.customization, data.texture as RenderTexture);
                    // Points the entry's material at the rendered texture.
                    data.faceMaterial.mainTexture = data.texture;
                    data.ready = true;
                }
                snapCam.DisableSnapCamera();

                requested.RemoveRange(0, count);
            }
        }
    }
}
