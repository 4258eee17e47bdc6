/*
 * Keeps a pool of child GameObjects under an NGUI grid and lays them out. items holds every pooled
 * child, while size counts how many are in use. Add, AddMulti and Populate treat the first size
 * entries as live and the rest as inactive spares; Add reactivates those spares in order before it
 * instantiates prefab. Remove and Clear either destroy items or deactivate them and keep them for
 * reuse. Reposition, ResetPanelPosition and CenterNearest only set flags until the grid has
 * started, and Update acts on those flags once per frame, in that order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BasicList : UIGrid, IDynamicList
{
    /// <summary>
    /// When set, disabling the component runs Clear, which destroys or deactivates all items
    /// depending on destroyItemsOnClear.
    /// </summary>
    public bool clearOnDisable = true;
    public bool destroyItemsOnClear = true;
    public GameObject prefab;
    /// <summary>
    /// Selects the widget-bounds layout in RepositionChild instead of fixed cellWidth/cellHeight
    /// steps; padding is used only by that layout.
    /// </summary>
    public bool useDynamicCellSize;

    public float padding;

    protected List<GameObject> items;
    /// <summary>
    /// Number of live items; it can be less than items.Count, and the remaining entries are
    /// inactive spares.
    /// </summary>
    protected int size;
    protected bool resetPanelPos;
    protected GameObject centerTarget;
    private bool centerPending;

    private void Awake()
    {
        items = new List<GameObject>();
    }

    private void OnDisable()
    {
        if (clearOnDisable)
        {
            Clear();
        }
        centerTarget = null;
        centerPending = false;
    }

    /// <summary>
    /// Adopts existing children as pool entries but leaves size at zero, so they count as spares
    /// that Add hands out first.
    /// </summary>
    public void Populate()
    {
        foreach (Transform t in transform)
        {
            items.Add(t.gameObject);
        }
        size = 0;
    }

    public int Count
    {
        get { return size; }
    }

    /// <summary>
    /// Counts every pooled item, live or spare, unlike Count.
    /// </summary>
    public int Capacity
    {
        get { return items.Count; }
    }

    /// <summary>
    /// Cell extent along the arrangement axis: cellWidth for horizontal, cellHeight otherwise.
    /// </summary>
    public float elementSize()
    {
        if (arrangement == Arrangement.Horizontal)
            return cellWidth;
        else
            return cellHeight;
    }

    public int numElements()
    {
        return size;
    }

    /// <summary>
    /// Enumerates all pooled items, including inactive spares beyond size.
    /// </summary>
    public IEnumerator<GameObject> GetEnumerator()
    {
        return items.GetEnumerator();
    }

    /// <summary>
    /// Growing instantiates count - items.Count new items and raises size by the same amount.
    /// Shrinking destroys the items from index count to the end; for example, with 5 items,
    /// Resize(3) destroys indices 4 and 3.
    /// </summary>
    public void Resize(int count)
    {
        if (count >= items.Count)
        {
            AddMulti(count - items.Count);
        }
        else
        {
            RemoveRange(count, items.Count - 1);
        }
    }

    /// <summary>
    /// Only grows; a smaller count leaves the pool untouched.
    /// </summary>
    public void ResizeIfNeeded(int count)
    {
        if (count >= items.Count)
        {
            AddMulti(count - items.Count);
        }
    }

    public void Clear(bool force = false)
    {
        // Guards against Clear running before Awake has created the list.
        if (items != null)
        {
            // The destroy path empties the pool; otherwise items stay pooled but inactive, so
            // later Add calls reuse them.
            if (destroyItemsOnClear || force)
            {
                for (int i = 0; i < items.Count; ++i)
                {
                    UnityEngine.Object.Destroy(items[i]);
                    items[i] = null;
                }
                items.Clear();
            }
            else
            {
                for (int i = 0; i < items.Count; ++i)
                {
                    items[i].SetActive(false);
                }
            }
            size = 0;
        }
    }

    public GameObject Add()
    {
        GameObject go = null;
        // When the pool is exhausted, a new child is instantiated; otherwise the first spare after
        // the live items is reactivated.
        if (size == items.Count)
        {
            go = NGUITools.AddChild(gameObject, prefab, true);
            items.Add(go);
        }
        else
        {
            go = items[size];
            go.SetActive(true);
        }
        ++size;
        return go;
    }

    public GameObject Insert(int insPos, int itemPoolIndex, bool activate = true)
    {
        GameObject go = null;
        // An itemPoolIndex of -1, or no spare left, makes a new child. Otherwise the pooled item
        // is taken out of its slot and moved to insPos, or appended when insPos is negative. size
        // rises in both cases.
        if (size == items.Count || itemPoolIndex == -1)
        {
            go = NGUITools.AddChild(gameObject, prefab, true);
            go.SetActive(activate);
        }
        else
        {
            go = items[itemPoolIndex];
            items.RemoveAt(itemPoolIndex);
            go.SetActive(activate);
        }
        if (insPos < 0)
        {
            items.Add(go);
        }
        else
        {
            items.Insert(insPos, go);
        }
        ++size;
        return go;
    }

    /// <summary>
    /// Always instantiates customPrefab and appends it without reusing spares, so when spares are
    /// present it sits past them in the list.
    /// </summary>
    public GameObject Add(GameObject customPrefab)
    {
        GameObject go = NGUITools.AddChild(gameObject, customPrefab, true);
        items.Add(go);
        ++size;
        return go;
    }

    /// <summary>
    /// Always instantiates, never reusing spares.
    /// </summary>
    public void AddMulti(int count)
    {
        for (int i = 0; i < count; ++i)
        {
            GameObject go = NGUITools.AddChild(gameObject, prefab, true);
            items.Add(go);
            ++size;
        }
    }

    public void Remove(int index, bool updateNow = false, bool destroy = true)
    {
        // Only the upper bound is checked; an index at or past items.Count is ignored.
        if (index < items.Count)
        {
            GameObject go = items[index];
            items.RemoveAt(index);
            if (destroy)
            {
                UnityEngine.Object.Destroy(go);
            }
            else
            {
                // With destroy false, the item moves to the end of the list and is deactivated,
                // becoming a spare.
                items.Add(go);
                go.SetActive(false);
            }
            // A true updateNow makes Update call Reposition on the next frame; false clears any
            // pending request.
            repositionNow = updateNow;
            --size;
        }
    }

    public void Remove(GameObject go, bool updateNow = false, bool destroy = true)
    {
        int index = items.IndexOf(go);
        if (index >= 0)
        {
            Remove(index, updateNow, destroy);
        }
    }

    /// <summary>
    /// Both indices are inclusive; walking backwards keeps lower indices valid while size is
    /// decremented once per live item.
    /// </summary>
    public void RemoveRange(int startIndex, int lastIndex)
    {
        for (int i = lastIndex; i >= startIndex; --i)
        {
            GameObject go = items[i];
            UnityEngine.Object.Destroy(go);
            items[i] = null;
            // Only entries below size were live. For example, with 5 items and size 3,
            // RemoveRange(2, 4) decrements only at i = 2, leaving size 2.
            if (i < size) --size;
        }
        // Skips List.RemoveRange when the range is empty and its count would be zero or negative.
        if (lastIndex >= startIndex)
        {
            items.RemoveRange(startIndex, lastIndex - startIndex + 1);
        }
    }

    /// <summary>
    /// Unlike RemoveRange, lastIndex is exclusive here; each disabled item lowers size and stays
    /// pooled.
    /// </summary>
    public void DisableRange(int startIndex, int lastIndex)
    {
        for (int i = startIndex; i < lastIndex; ++i)
        {
            GameObject go = items[i];
            go.SetActive(false);
            --size;
        }
    }

    public void DisableRange(int startIndex)
    {
        // size is read once as the argument, so the loop bound does not shrink as size drops. For
        // example, with size 5, DisableRange(2) disables 2, 3 and 4 and leaves size 2.
        DisableRange(startIndex, size);
    }

    public int FindItemIndex(GameObject go)
    {
        return items.IndexOf(go);
    }

    public int FindItemIndex(Predicate<GameObject> pred)
    {
        return items.FindIndex(pred);
    }

    public GameObject GetItem(int index)
    {
        return items[index];
    }

    public void ResetPanelPosition()
    {
        // Before Start has run, the reset is deferred to Update through resetPanelPos.
        if (!mStarted)
        {
            resetPanelPos = true;
            return;
        }

        // Requires a UIDraggablePanel among the parents.
        UIDraggablePanel panel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        panel.ResetPosition();
    }

    protected override void Update()
    {
        // Reposition runs first so that centering below reads the new item positions.
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }

        if (resetPanelPos)
        {
            resetPanelPos = false;
            UIDraggablePanel panel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
            panel.ResetPosition();
        }

        if (centerTarget != null || centerPending)
        {
            CenterPanel();
        }
    }

    public void ResetPosition(bool resetPanelPosition = true)
    {
        Reposition();

        if (resetPanelPosition)
            ResetPanelPosition();
    }

    public void CenterTo(int index)
    {
        if (index < items.Count)
        {
            CenterNearest(items[index]);
        }
    }

    /// <summary>
    /// A null argument makes CenterPanel pick the item nearest the panel's centre instead.
    /// </summary>
    public void CenterNearest(GameObject objectToCenter = null)
    {
        centerTarget = objectToCenter;
        centerPending = true;
    }

    /// <summary>
    /// Computes the clip area's centre in world space and moves the panel so the chosen item lands
    /// on it. The request is cleared afterwards even if no item was found.
    /// </summary>
    private void CenterPanel()
    {
        UIDraggablePanel panel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        Vector4 clip = panel.panel.clipRange;
        Transform pt = panel.panel.cachedTransform;
        Vector3 panelEdge = pt.localPosition;

        // clipRange x and y give the clip centre relative to the panel. Adding them to the panel's
        // local position and transforming by the parent yields the world-space centre.
        panelEdge.x += clip.x;
        panelEdge.y += clip.y;
        panelEdge = pt.parent.TransformPoint(panelEdge);

        panel.DisableSpring();
        GameObject closest = centerTarget;
        if (closest == null)
        {
            // Only items closer than 100000 in squared world distance qualify, and inactive spares
            // are searched too.
            float closestValue = 100000f;
            for (int i = 0; i < items.Count; i++)
            {
                Vector3 diff = items[i].transform.position - panelEdge;
                float sqrLen = diff.sqrMagnitude;
                if (sqrLen < closestValue)
                {
                    closest = items[i];
                    closestValue = sqrLen;
                }
            }
        }

        if (closest != null)
        {
            // Zeroes drag momentum before moving.
            panel.currentMomentum = Vector3.zero;
            Vector3 localCell = panel.transform.InverseTransformPoint(closest.transform.position);
            Vector3 localCenter = panel.transform.InverseTransformPoint(panelEdge);

            Vector3 offset = localCenter - localCell;

            // Axes on which the draggable panel's scale is zero get no offset.
            if (panel.scale.x == 0f) offset.x = 0f;
            if (panel.scale.y == 0f) offset.y = 0f;
            if (panel.scale.z == 0f) offset.z = 0f;

            panel.MoveRelative(offset);
        }

        centerTarget = null;
        centerPending = false;
    }

    public override void Reposition()
    {
        // Before Start, only flags the request; Update then calls Reposition again.
        if (!mStarted)
        {
            repositionNow = true;
            return;
        }
        RepositionChildren();
    }

    /// <summary>
    /// Lays out the grid's transform children rather than the items list, so every child is placed.
    /// Columns advance per child and wrap to a new line after maxPerLine when it is above zero;
    /// zero keeps everything on one line.
    /// </summary>
    public void RepositionChildren()
    {
        // Get a sorted list of children
        Transform myTrans = transform;
        Vector3 cellOffset = Vector3.zero;

        int x = 0, y = 0;
        // Run through all children and position them properly
        if (sorted)
        {
            List<Transform> list = new List<Transform>();
            for (int i = 0; i < myTrans.childCount; ++i)
            {
                Transform t = myTrans.GetChild(i);
                if (t)
                {
                    // With hideInactive, inactive children never enter the list, so the later
                    // check in the loop skips none.
                    if (hideInactive)
                    {
                        if (NGUITools.GetActive(t.gameObject))
                        {
                            list.Add(t);
                        }
                    }
                    else
                    {
                        list.Add(t);
                    }
                }
            }
            // Sorts by name through UIGrid.SortByName, so index i is the position in name order.
            list.Sort(UIGrid.SortByName);

            for (int i = 0, imax = list.Count; i < imax; ++i)
            {
                Transform t = list[i];
                if (!NGUITools.GetActive(t.gameObject) && hideInactive) continue;

                RepositionChild(t, i, x, y, ref cellOffset);
                if (++x >= maxPerLine && maxPerLine > 0)
                {
                    x = 0;
                    ++y;
                }
            }
        }
        else
        {
            for (int i = 0; i < myTrans.childCount; ++i)
            {
                Transform t = myTrans.GetChild(i);
                if (!NGUITools.GetActive(t.gameObject) && hideInactive) continue;

                // i counts every child, so inactive children skipped above still advance the index
                // passed on.
                RepositionChild(t, i, x, y, ref cellOffset);
                if (++x >= maxPerLine && maxPerLine > 0)
                {
                    x = 0;
                    ++y;
                }
            }
        }

        // Update the scroll bars to reflect changes -- causes side effecs.
        UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        // Refreshes the scrollbars of the enclosing draggable panel, if there is one.
        if (drag != null) drag.UpdateScrollbars(true);
    }

    /// <summary>
    /// offset carries the running edge of the dynamic layout across calls within one pass; it
    /// starts at zero in RepositionChildren.
    /// </summary>
    private void RepositionChild(Transform t, int index, int x, int y, ref Vector3 offset)
    {
        float depth = t.localPosition.z;

        if (useDynamicCellSize)
        {
            // Bounds of the child's widgets, scaled by its local scale.
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t);

            Vector3 halfsize = b.extents;
            Vector3 center = b.center;
            halfsize.Scale(t.localScale);
            center.Scale(t.localScale);

            if (arrangement == Arrangement.Horizontal)
            {
                // Starts from the grid's own local position, so z comes from the grid rather than
                // from the child's depth.
                Vector3 pos = transform.localPosition;
                if (index > 0)
                {
                    // The first child sits at the current edge, and the edge moves past its right
                    // half. Each later child is centred a half-width plus half the padding past
                    // the edge, which then advances one full width plus padding. Widths 40,
                    // centres 0 and padding 10 give x = 0, 50, 100.
                    pos.x = offset.x + halfsize.x - center.x + padding * 0.5f;
                    offset.x += halfsize.x * 2f + padding;
                }
                else
                {
                    pos.x = offset.x;
                    offset.x += halfsize.x + center.x + padding * 0.5f;
                }
                pos.y = -cellHeight * y;
                t.localPosition = pos;
            }
            else
            {
                Vector3 pos = transform.localPosition;
                if (index > 0)
                {
                    // Vertical mirror of the horizontal layout, going downward: height 40 and
                    // padding 10 give y = 0, -50, -100.
                    pos.y = offset.y - halfsize.y - padding * 0.5f;
                    offset.y -= halfsize.y * 2f + padding;
                }
                else
                {
                    pos.y = -offset.y;
                    offset.y -= halfsize.y + padding * 0.5f;
                }
                // In the vertical dynamic layout, the line index y sets x.
                pos.x = cellWidth * y;
                t.localPosition = pos;
            }
        }
        else
        {
            if (arrangement == Arrangement.Horizontal)
            {
                // The fixed layout keeps the child's depth. With cellWidth 100, cellHeight 50 and
                // maxPerLine 3, the fifth child (x 1, y 1) goes to (100, -50); vertical
                // arrangement swaps the axes.
                t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, depth);
            }
            else t.localPosition = new Vector3(cellWidth * y, -cellHeight * x, depth);
        }
    }
}
