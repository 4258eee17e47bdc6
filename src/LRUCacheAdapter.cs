/// <summary>
/// An item that LRUCache can hand out again: keyed by url, in use while useCount &gt; 0, and cleared
/// by PrepareForReuse before it serves another url.
/// </summary>
public interface LRUCacheAdapter {
	string url { get; set; }
	int useCount { get; }
	void PrepareForReuse();
}
