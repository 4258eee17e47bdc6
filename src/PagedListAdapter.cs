/*
 * Keeps a sliding window of world-market listings, fetched page by page through one reusable HTTP
 * command that carries cursor arguments. Reading the item at either edge of the loaded array
 * fetches the next or previous page, and fetchingPage allows only one request at a time. Each
 * reply adds items and a Page record at the back or front. When the array grows past
 * numPageToCache pages, the page at the opposite end is dropped. Each Page stores its cursors and
 * item count so it can be removed exactly.
 */
using System.Collections.Generic;
using BC_Json;
using System;

public class PagedListAdapter : ArrayListAdapter<WorldMarketData>
{ 
    public Action onDataFetched;

    private bool pagingEnabled;
    private int numPageCachable;
    private bool fetchingPage;
    private string listName;
    private HttpCommand queryCommand;

    private int pageSize;
    private int cacheCapacity;

    List<Page> pages;

    /// <summary>
    /// The base capacity is set to the full cache size, numPageToCache * page_size items.
    /// </summary>
    public PagedListAdapter(HttpCommand query, string dataListName, int page_size, int numPageToCache) : base(numPageToCache * page_size)
    {
        numPageCachable = numPageToCache;
        pageSize = page_size;
        pagingEnabled = true;

        pages = new List<Page>();
        listName = dataListName;
        queryCommand = query;
        // The handlers are attached once, and every later Send on this command reports back
        // through them.
        queryCommand.OnComplete += HandleOnComplete;
        queryCommand.OnFailure += HandleOnFailure;
        ResetPageCache();
    }

    void ResetPageCache()
    {
        fetchingPage = false;
        pages.Clear();
        cacheCapacity = numPageCachable * pageSize;
    }

    public override void Clear()
    {
        base.Clear();
        ResetPageCache();
    }

    public override object getItem(int index)
    {
        // Reading the last loaded item fetches the next page if the last page has a next cursor.
        // For example, with 40 items loaded, reading index 39 does this. Reading index 0 fetches
        // the previous page when the first page has a previous cursor. Nothing is fetched before
        // any page has loaded or while a request is in flight.
        if (pages.Count > 0 && index >= array.Count - 1 && !fetchingPage)
        {
            if (pages[pages.Count - 1].hasNext)
            {
                FetchNextPage();
            }
        } 
        else if (pages.Count > 0 && index <= 0 && !fetchingPage && pages[0].hasPrev)
        {
            FetchPrevPage();
        }
        // The item is returned at once; fetched pages appear later through NotifyDataChanged.
        return array[index];
    }

    public override bool CanWrap(int itemIdx)
    {
        return (itemIdx >= 0) && (itemIdx < array.Count);
    }

    public bool paging { set { pagingEnabled = value;} get {return pagingEnabled;} }
    public HttpCommand query { get { return queryCommand; } }

    public void FetchPrevPage()
    {
        fetchingPage = true;
        // HandleOnComplete reads this prev argument back from the same command to decide whether
        // to prepend or append.
        queryCommand.SetArg("prev", "True");
        if (pages.Count > 0)
        {
            // Uses the first page's previous cursor, or an empty cursor when nothing has been
            // loaded yet.
            queryCommand.SetArg("cursor", pages[0].prevCursor);
        }
        else
        {
            queryCommand.SetArg("cursor", string.Empty);
        }
        queryCommand.SetArg("limits", pageSize);
        queryCommand.Send();
    }

    public void FetchNextPage()
    {
        fetchingPage = true;
        queryCommand.SetArg("prev", "False");
        if (pages.Count > 0)
        {
            // Uses the last page's next cursor, or an empty cursor for the first request.
            queryCommand.SetArg("cursor", pages[pages.Count - 1].nextCursor);
        }
        else
        {
            queryCommand.SetArg("cursor", string.Empty);
        }
        queryCommand.SetArg("limits", pageSize);
        queryCommand.Send();
    }

    private void HandleOnFailure(AsyncCommand obj)
    {
        // Clearing the flag lets the next edge read retry the fetch.
        fetchingPage = false;
    }

    void HandleOnComplete(AsyncCommand obj)
    {
        Dictionary<string, object> resp = query.GetJsonObject();

        // l stays null when the reply has no list under listName; the page is then neither added
        // nor counted.
        IList<object> l = resp.ContainsKey(listName) ? resp[listName] as IList<object> : null;
        Page newPage = new Page();
        newPage.ParseFromJSON(resp);
        // Cleared before parsing items, so an empty reply also ends the fetch.
        fetchingPage = false;
        if (resp.ContainsKey(listName))
        {
            newPage.pageSize = l.Count;
            if (l.Count > 0)
            {
                List<WorldMarketData> ppk = new List<WorldMarketData>(l.Count);
                foreach (object o in l)
                {
                    WorldMarketData data = new WorldMarketData();
                    data.ParseFromJSON(o);
                    ppk.Add(data);
                }
                if (query.GetArg("prev") == "False")
                {
                    AddItemsBack(newPage, ppk);
                }
                else
                {
                    AddItemsFront(newPage, ppk);
                }
                // A full refresh is forced only when the first page has just been loaded.
                NotifyDataChanged(pages.Count == 1);
            }
        }
        // Called on every reply that parses, including one with an empty list.
        if (onDataFetched != null)
        {
            onDataFetched();
        }
    }

    void AddItemsBack(Page page, List<WorldMarketData> items)
    {
        array.AddRange(items);
        page.pageIndex = pages.Count;
        pages.Add(page);
        // For example, with 20 items per page and 3 pages cached, capacity is 60. A fourth page
        // makes 80 items, so the oldest front page's 20 are dropped.
        if (array.Count > cacheCapacity)
        {
            RemoveFromCache(true);
        }
    }
    
    void AddItemsFront(Page page, List<WorldMarketData> items)
    {
        // Reversing and then inserting at 0 puts the reply's last item first in the array.
        items.Reverse();
        array.InsertRange(0, items);
        // Front pages get an index one below the current first page, so indices can become
        // negative.
        page.pageIndex = pages.Count > 0 ? pages[0].pageIndex - 1 : 0;
        pages.Insert(0, page);
        if (array.Count > cacheCapacity)
        {
            RemoveFromCache(false);
        }
    }

    void RemoveFromCache(bool front)
    {
        if (front)
        {
            // Removes exactly as many items as the dropped page recorded, keeping array and pages
            // in step.
            array.RemoveRange(0, pages[0].pageSize);
            pages.RemoveAt(0);
        }
        else
        {
            int pageSize = pages[pages.Count - 1].pageSize;
            array.RemoveRange(array.Count - pageSize, pageSize);
            pages.RemoveAt(pages.Count - 1);
        }
    }

    class Page
    {
        public string prevCursor;
        public string nextCursor;
        public int pageSize;
        public int pageIndex;

        public Page()
        {

        }

        public void ParseFromJSON(object data)
        {
            JsonObject jdata = data as JsonObject;
            prevCursor = jdata.ParseString("prevCursor");
            nextCursor = jdata.ParseString("nextCursor");
        }

        /// <summary>
        /// An empty cursor means there is no page in that direction.
        /// </summary>
        public bool hasNext { get { return nextCursor != string.Empty; } }
        public bool hasPrev { get { return prevCursor != string.Empty; } }
    }
}
