/*
 * Data sources for ListView: the abstract adapter reports changes through three events, and the
 * array-backed and paging subclasses hold the items and fill pooled views. Mutators of the array
 * adapter set refreshNeeded instead of raising events, except RemoveAt, which raises onItemRemoved
 * at once. Callers then call NotifyDataChanged, which sends a pending refresh to listeners as a
 * forced one and clears it. The endless adapter asks its pager for another page when an item
 * beyond a fraction of the loaded items is read, and the caller ends the load with AddPageData or
 * EndAddPage.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class ListAdapter {

    /// <summary>
    /// Set by invalidation, by a first add to an empty list, by Set and by Sort; it turns the next
    /// NotifyDataChanged into a full refresh.
    /// </summary>
    private bool needRefresh = false;


    public abstract int Count
    {
        get;
    }

    public event Action<bool> onDataSetChanged;
    public event Action onDataSetInvalidated;
    public event Action<int> onItemRemoved;

    public virtual void NotifyDataChanged(bool forceRefresh = false)
    {
        if(onDataSetChanged != null)
        {
            // Listeners receive true when either flag is set, and the pending flag is cleared even
            // when nobody listens.
            onDataSetChanged(forceRefresh | needRefresh);
        }
        needRefresh = false;
    }

    public virtual void NotifyDataInvalidated()
    {
        // Flagged before listeners run, so the next NotifyDataChanged forces a full rebuild.
        needRefresh = true;

        if(onDataSetInvalidated != null)
        {
            onDataSetInvalidated();
        }
    }

    public virtual void NotifyItemRemoved(int itemIndex)
    {
        if (onItemRemoved != null)
        {
            onItemRemoved(itemIndex);
        }
    }

    public bool refreshNeeded
    {
        get { return needRefresh; }
        set { needRefresh = value; }
    }

    public abstract bool CanWrap(int itemIdx);

    public abstract object getItem(int index);
    public abstract GameObject getView(int index, GameObject view);
}

public class ArrayListAdapter<T> : ListAdapter
    where T: class, new()
{
    protected List<T> array;

    public ArrayListAdapter()
        : base()
    {
        array = new List<T> ();
    }

    public ArrayListAdapter(int capacity)
        : base()
    {
        array = new List<T>(capacity);
    }

    public void Add(T obj)
    {
        // Only the first items added to an empty list request a full refresh; later additions
        // leave the flag as it is.
        if (array.Count == 0)
            refreshNeeded = true;
        array.Add(obj);
    }

    public void Add(List<T> collection)
    {
        if (array.Count == 0)
            refreshNeeded = true;
        array.AddRange (collection);
    }

    public void Add(T[] collection)
    {
        if (array.Count == 0)
            refreshNeeded = true;
        array.AddRange (collection);
    }

    public void Set(List<T> data)
    {
        refreshNeeded = true;
        // Keeps the caller's list itself rather than a copy, so later changes the caller makes to
        // it show through this adapter.
        array = data;
    }

    public void Sort(Comparison<T> comparison)
    {
        refreshNeeded = true;
        array.Sort(comparison);
    }

    public void Sort()
    {
        refreshNeeded = true;
        array.Sort();
    }

    public void Remove(T obj)
    {
        var index = array.IndexOf(obj);
        if (index >= 0)
        {
            RemoveAt(index);
        }
    }

    public void RemoveAt(int index)
    {
        // Removes before notifying, so listeners already see the reduced Count together with the
        // old index.
        array.RemoveAt(index);
        NotifyItemRemoved(index);
    }

    public T this[int index]
    {
        get
        {
            return array[index];
        }
    }

    public int IndexOf(T value)
    {
        return array.IndexOf(value);
    }

    public int FindIndex(Predicate<T> pred)
    {
        return array.FindIndex(pred);
    }

    public void ForEach(Action<T> mapFunc)
    {
        array.ForEach(mapFunc);
    }

    /// <summary>
    /// Raises no event and sets no refresh flag; callers notify on their own.
    /// </summary>
    public virtual void Clear()
    {
        array.Clear();
    }

    public override int Count
    {
        get { return array.Count; }
    }

    public override bool CanWrap(int itemIdx)
    {
        return itemIdx >= 0 && itemIdx < array.Count;
    }

    public override object getItem(int index)
    {
        return array[index];
    }

    public override GameObject getView(int index, GameObject view)
    {
        var data = getItem(index);
        // Passes the item to the view in a RefreshData message; a view with no receiver is left
        // unchanged without an error.
        view.SendMessage("RefreshData", data, SendMessageOptions.DontRequireReceiver);
        return view;
    }
}


public class EndlessListAdapter<T> : ArrayListAdapter<T>
    where T: class, new()
{
    int loadedPages;
    bool hasMoreDataToLoad;
    bool isLoadingData;
    bool pagingEnabled;

    /// <summary>
    /// Fraction of the loaded item count beyond which reading an item requests the next page; it
    /// defaults to 0.5.
    /// </summary>
    float scrollPosThreshold;

    Func<bool> dataPager;

    public EndlessListAdapter()
        : base()
    {
        hasMoreDataToLoad = false;
        loadedPages = 0;
        dataPager = null;
        pagingEnabled = true;
        scrollPosThreshold = 0.5f;
    }

    public EndlessListAdapter(int capacity)
        : base(capacity)
    {
        hasMoreDataToLoad = false;
        loadedPages = 0;
        dataPager = null;
        pagingEnabled = true;
        scrollPosThreshold = 0.5f;
    }

    public Func<bool> pager
    {
        get { return dataPager; }
        set { dataPager = value; }
    }

    public float scrollThreshold
    {
        get { return scrollPosThreshold; }
        set { scrollPosThreshold = value; }
    }

    public bool hasMoreData
    {
        get { return hasMoreDataToLoad; }
        set { hasMoreDataToLoad = value; }
    }

    public bool paging
    {
        get { return pagingEnabled; }
        set { pagingEnabled = value; }
    }

    public bool isLoading
    {
        get { return isLoadingData; }
        set { isLoadingData = value; }
    }

    public void AddPageData(List<T> rawData, bool moreData)
    {
        // Records the page and ends the loading state. No event is raised here, so listeners learn
        // of the new items only through NotifyDataChanged.
        loadedPages += 1;
        hasMoreDataToLoad = moreData;
        isLoading = false;
        Add(rawData);
    }

    public void BeginAddPage()
    {
    }

    public void EndAddPage(bool moreData)
    {
        // Ends a load without adding items or counting a page.
        hasMoreDataToLoad = moreData;
        isLoadingData = false;
    }

    public override void Clear()
    {
        base.Clear();

        // Also stops further paging until hasMoreData is set again; isLoading keeps its value.
        hasMoreDataToLoad = false;
        loadedPages = 0;
    }

    public override bool CanWrap(int itemIdx)
    {
        return itemIdx >= 0 && itemIdx < array.Count;
    }

    public override object getItem(int index)
    {
        // With 20 items and a threshold of 0.5 the trigger is 10, so reading item 11 or later
        // starts a load when paging is on, more data exists and no load is running. The pager's
        // result becomes isLoadingData, so when it returns false the next read tries again.
        int threshold = Mathf.CeilToInt(array.Count * scrollPosThreshold);
        if (pagingEnabled && hasMoreData && index > threshold && !isLoadingData)
        {
            if(dataPager != null)
                isLoadingData = dataPager();
        }
        return array[index];
    }

}

/// <summary>
/// Base for list item views; getView reaches RefreshData by message, so the method name must stay
/// as it is.
/// </summary>
public abstract class ListElementBehavior : MonoBehaviour {
    
    public abstract void RefreshData(object data);
}
