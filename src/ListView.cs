/*
 * Shows a long list on a fixed pool of child views under a grid inside a draggable panel,
 * recycling the views as the panel scrolls. SetScrollView must run after Awake and before data
 * arrives: it takes the grid's children as the pool, hides them and hooks the panel's clip-move
 * and drag-finished callbacks. Setting adapter subscribes to its events: a forced change rebuilds
 * through SetNewContents, a plain change adjusts through UpdateContents, a removal shifts or
 * recycles views, and an invalidation hides everything. OnClipMove moves views that leave the
 * visible span to the other end and refills them. OnDragFinished springs to a cell, and Update
 * carries out queued panel resets and recentering.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ListView : MonoBehaviour, IDynamicList
{
    ListAdapter listAdapter;
    UIDraggablePanel scrollView;
    UIGrid listView;
    /// <summary>
    /// These three flags queue work for the next Update: a reset of the panel, a recenter, and
    /// whether that recenter jumps instead of springing.
    /// </summary>
    bool needReposition;
    bool needRecenter;
    bool needRecenterNow;
    public bool autoCenter = true;
    public float springStrength = 8f;
    public SpringPanel.OnFinished onCentered;
    /// <summary>
    /// List index of the item last moved to; it is -1 after a rebuild or an invalidation.
    /// </summary>
    public int centeredItem = -1;
    /// <summary>
    /// Item that the queued recenter targets; -1 means the view nearest the origin.
    /// </summary>
    int itemIndexToCenter;
    /// <summary>
    /// Cell width for a horizontal grid or cell height for a vertical one, read once in
    /// SetScrollView and used by all index math.
    /// </summary>
    float cellSize;

    public UIDraggablePanel dragPanel
    {
        get{return scrollView;}
        set {scrollView = value;}
    }
    public ListAdapter adapter
    {
        get { return listAdapter; }
        set
        {
            // Detaches the handlers from a previous, different adapter so that only the current
            // adapter drives this view.
            if (listAdapter != value && listAdapter != null)
            {
                listAdapter.onDataSetChanged -= onDataChanged;
                listAdapter.onDataSetInvalidated -= onDataInvalidate;
                listAdapter.onItemRemoved -= onRemovingItem;
            }
            listAdapter = value;
            if (listAdapter != null)
            {
                listAdapter.onDataSetChanged += onDataChanged;
                listAdapter.onDataSetInvalidated += onDataInvalidate;
                listAdapter.onItemRemoved += onRemovingItem;
            }
        }
    }
    /// <summary>
    /// allChildrens is the whole pool taken from the grid; activeChildrens is the subset that is
    /// shown and filled with data.
    /// </summary>
    List<Transform> activeChildrens;
    List<Transform> allChildrens;
    public List<Transform> childs
    {
        get { return activeChildrens; }
    }

    /// <summary>
    /// fa scales the release momentum into a projected travel distance, and fb is the minimum drag
    /// that still steps one cell when that projection stays in the same cell.
    /// </summary>
    public float fa = 0.1f;
    public float fb = 40f;

    public int numElements()
    {
        if (adapter != null)
            return adapter.Count;
        else return 0;
    }
    public float elementSize()
    {
        return cellSize;
    }
    void Awake()
    {
        needReposition = false;
        needRecenter = false;
        needRecenterNow = false;
        itemIndexToCenter = -1;
        // An empty list lets the handlers run before SetScrollView; allChildrens stays null until
        // SetScrollView runs.
        activeChildrens = new List<Transform>();
    }
    public void SetScrollView(GameObject go)
    {
        scrollView = go.GetComponent<UIDraggablePanel>();
        listView = go.GetComponentInChildren<UIGrid>();
        cellSize = (listView.arrangement == UIGrid.Arrangement.Horizontal) ? listView.cellWidth : listView.cellHeight;

        // Assigned with =, so it replaces any clip-move handler already set on the panel.
        scrollView.panel.onClipMove = OnClipMove;
        scrollView.onDragFinished += OnDragFinished;

        activeChildrens = new List<Transform>(listView.transform.childCount);
        allChildrens = new List<Transform>(listView.transform.childCount);
        foreach (Transform child in listView.transform)
        {
            allChildrens.Add(child);
            // Pool views start hidden until data arrives.
            child.gameObject.SetActive(false);
        }
    }
    public void Recenter(int itemIndex = -1, bool instant = true)
    {
        // Nothing is queued for an empty adapter.
        if (listAdapter.Count == 0)
            return;

        needRecenter = true;
        // The request is only queued; RepositionView carries it out in the next Update.
        needRecenterNow = instant;
        itemIndexToCenter = itemIndex;
    }
    public void Move(int itemIndex, bool now)
    {
        if (itemIndex > listAdapter.Count)
            return;

        Vector3 finalPos = Vector3.zero;
        centeredItem = itemIndex;

        if (listView.arrangement == UIGrid.Arrangement.Horizontal)
        {
            // The panel moves against the scroll direction: item 3 with 100-unit cells puts the
            // target at x = -300. In a vertical list the items run downward, so the target is y =
            // +300.
            finalPos.x = -itemIndex*cellSize;
            MoveView(finalPos, itemIndex, now);
        }
        else
        {
            finalPos.y = itemIndex*cellSize;
            MoveView(finalPos, itemIndex, now);
        }
    }
    void MoveView(Vector3 finalPos, int itemIdx, bool now)
    {
        // Combined grid and panel offset; MoveRelative moves by the difference, so grid and panel
        // together end at finalPos.
        Vector3 gPos = listView.transform.localPosition + scrollView.transform.localPosition;
        centeredItem = itemIdx;
        if (now)
        {
            scrollView.MoveRelative(finalPos - gPos);
            // Stops any running spring so it cannot pull the panel back after the jump; onCentered
            // fires at once.
            scrollView.DisableSpring();
            if (onCentered != null)
                onCentered();
        }
        else
        {
            // On the animated path, onCentered is attached to the spring and fires when the spring
            // finishes.
            scrollView.Spring(finalPos, springStrength).onFinished = onCentered;
        }
    }
    void MoveNearest(bool now)
    {
        Vector3 gPos = listView.transform.localPosition + scrollView.transform.localPosition;
        int nearestIdx = -1;
        float smallestSqrDist = System.Single.MaxValue;
        for (int i=0; i < activeChildrens.Count; i++)
        {
            // localPosition + gPos is the view's offset from the panel origin, so the smallest
            // squared value marks the view nearest that origin.
            var sqrDist = Vector3.SqrMagnitude(activeChildrens[i].localPosition + gPos);
            if (sqrDist < smallestSqrDist)
            {
                smallestSqrDist = sqrDist;
                nearestIdx = i;
            }
        }
        int nearestListIdx = GetListItemIndex(activeChildrens[nearestIdx]);
        centeredItem = nearestListIdx;
        // Moving the panel to minus that view's position brings the view to the origin.
        MoveView(-activeChildrens[nearestIdx].localPosition,nearestListIdx, now);
    }
    public GameObject GetObject(int listIndex)
    {
        if (activeChildrens.Count == 0)
            return null;
        // Views sit at +index*cellSize horizontally and -index*cellSize vertically, so the view
        // showing item k is found by its exact slot.
        float pos = (listView.arrangement == UIGrid.Arrangement.Horizontal) ? (listIndex * cellSize) : (-listIndex * cellSize);
        int idx = GetObjectIndex(pos);
        if (idx >= 0)
        {
            return activeChildrens[idx].gameObject;
        }
        return null;
    }
    public int GetObjectIndex(float pos)
    {
        if (listView.arrangement == UIGrid.Arrangement.Horizontal)
        {
            for (int i = 0; i < activeChildrens.Count; i++)
            {
                if (Mathf.Approximately(activeChildrens[i].localPosition.x, pos))
                    return i;
            }
            return -1;
        }
        for (int i = 0; i < activeChildrens.Count; i++)
        {
            if (Mathf.Approximately(activeChildrens[i].localPosition.y, pos))
                return i;
        }
        return -1;
    }
    public int GetListItemIndex(Transform go)
    {
        int listIndex;
        if (listView.arrangement == UIGrid.Arrangement.Horizontal)
        {
            // The item index is read from the view's position: x = 250 with 100-unit cells is item
            // 2. Vertical positions are negated first because items run downward.
            listIndex = CalcListIndex(go.localPosition.x);
        }
        else
        {
            listIndex = CalcListIndex(-go.localPosition.y);
        }
        return listIndex;
    }
    public float GetScrollPos()
    {
        var clipRange = dragPanel.panel.clipRange;        
        return listView.arrangement == UIGrid.Arrangement.Horizontal ? clipRange.x : clipRange.y;
    }
    /// <summary>
    /// Bounds of the whole list as if every item had a view: 10 items of width 100 give size.x 1000
    /// centred at x = 450, because item 0 is centred on 0. The cross axis takes half the clip size.
    /// </summary>
    public Bounds GetExtents(Vector4 clipRange)
    {
        Vector3 size = Vector3.zero;
        Vector3 center = Vector3.zero;
        var clip = scrollView.panel.clipRange;
        if (listView.arrangement == UIGrid.Arrangement.Horizontal)
        {
            size.x = listView.cellWidth * listAdapter.Count;
            size.y = clip.w * 0.5f;
            center.x = (size.x - listView.cellWidth) * 0.5f;
            center.y = 0;
        }
        else
        {
            size.y = listView.cellHeight * listAdapter.Count;
            size.x = clip.z * 0.5f;
            center.y = -(size.y - listView.cellHeight) * 0.5f;
            center.x = 0;
        }
        return new Bounds(center, size);
    }
    void OnClipMove()
    {
        // Recycling is needed only when the adapter has more items than there are active views.
        if (adapter == null || listAdapter.Count <= activeChildrens.Count)
            return;
        // Half the span the active views cover: 5 views of 100 give 250. A view farther than this
        // from the visible centre jumps by the full 500.
        var hw = cellSize * activeChildrens.Count / 2f;
        var corners = scrollView.panel.worldCorners;
        for (int i = 0; i < 4; ++i)
        {
            {
                Vector3 v = corners[i];
                // Panel corners are brought into grid space so that the centre can be compared
                // with the views' local positions.
                v = listView.transform.InverseTransformPoint(v);
                corners[i] = v;
            }
        }
        Vector3 center = Vector3.Lerp(corners[0], corners[2], 0.5f);

        if (listView.arrangement == UIGrid.Arrangement.Horizontal)
        {
            WrapContentsHorizontal(center, hw);
        }
        else
        {
            WrapContentsVertical(center, hw);
        }
    }
    void ResetPanelPosition()
    {
        // Springs are stopped first so a pending animation cannot undo the reset.
        scrollView.DisableSpring();
        {
            Vector4 clip = scrollView.panel.clipRange;
            // Zeroing both the clip offset and the panel position returns the list to its start,
            // where the views laid out from zero line up.
            clip.x = 0;
            clip.y = 0;
            scrollView.panel.clipRange = clip;
            scrollView.transform.localPosition = Vector3.zero;
        }

        if (!autoCenter && scrollView.restrictWithinPanel)
        {
            scrollView.ResetPosition();
        }
        else
        {
            scrollView.UpdateScrollbars(true);
        }
        needReposition = false;
    }
    void RepositionView()
    {
        if (needReposition)
        {
            ResetPanelPosition();
        }
        if (needRecenter)
        {
            // -1 recenters on the nearest view and any other index moves to that item; the flags
            // are cleared after a single attempt.
            if (itemIndexToCenter < 0)
                MoveNearest(needRecenterNow);
            else if (itemIndexToCenter >= 0)
            {
                Move(itemIndexToCenter, needRecenterNow);
            }

            itemIndexToCenter = -1;
            needRecenter = false;
            needRecenterNow = false;
        }
    }
    int CalcListIndex(float pos)
    {
        // Wraps negative positions into the list: with 10 items of 100, x = -150 gives floor -2,
        // then -2 % 10 + 10 = 8.
        int idx = Mathf.FloorToInt(pos / cellSize);
        if (idx < 0)
        {
            idx %= listAdapter.Count;
            idx += listAdapter.Count;
        }
        return idx;
    }
    int ListIdxNoWrap(float pos)
    {
        // Unlike CalcListIndex, this clamps at 0 and rounds to the nearest cell: 149 with 100-unit
        // cells is 1 and 151 is 2.
        if (pos < 0)
            pos = 0;
        return Mathf.RoundToInt(pos / cellSize);
    }
    void OnDragFinished()
    {
        if (autoCenter)
        {
            // Projects the release momentum forward: destPos is roughly where the panel would
            // coast, scaled by fa.
            var dMagnitude = scrollView.momentumAmount * fa;
            Vector3 deltaMomentum = scrollView.currentMomentum * dMagnitude;
            Vector3 curPos = scrollView.transform.localPosition;
            Vector3 toPos = Vector3.zero;
            Vector3 destPos = curPos + deltaMomentum;
            Vector2 dragDelta = UICamera.currentTouch.totalDelta;

            if (listView.arrangement == UIGrid.Arrangement.Horizontal)
            {
                var targetListIndex = ListIdxNoWrap(-curPos.x);
                var destListIndex = ListIdxNoWrap(-destPos.x);

                // If the projection stays in the starting cell but the finger moved more than fb,
                // the list still steps one cell in the momentum direction, so a short flick
                // changes the item.
                if (targetListIndex == destListIndex && Mathf.Abs(dragDelta.x) > fb)
                {
                    //momentum direction
                    if (deltaMomentum.x < 0)
                        destListIndex++;
                    else
                        destListIndex--;
                }

                // Clamped to real items, then sprung to that cell, and the momentum is cleared so
                // the panel stops drifting on its own.
                destListIndex = Mathf.Clamp(destListIndex, 0, listAdapter.Count-1);

                toPos.x = -destListIndex * cellSize;
                MoveView(toPos, destListIndex, false);
                scrollView.currentMomentum = Vector3.zero;
            }
            else
            {
                // Vertical panel positions grow with the index, so curPos.y is used without
                // negation.
                var targetListIndex = ListIdxNoWrap(curPos.y);
                var destListIndex = ListIdxNoWrap(destPos.y);

                if (targetListIndex == destListIndex && Mathf.Abs(dragDelta.y) > fb)
                {
                    //momentum direction
                    if (deltaMomentum.y > 0)
                        destListIndex++;
                    else
                        destListIndex--;
                }
                destListIndex = Mathf.Clamp(destListIndex, 0,listAdapter.Count-1);

                toPos.y = destListIndex * cellSize;
                MoveView(toPos, destListIndex, false);
                scrollView.currentMomentum = Vector3.zero;
            }
        }
    }

    void Update()
    {
        // Queued work runs here, so several requests in one frame collapse into a single reset and
        // recenter.
        if (needReposition || needRecenter)
        {
            RepositionView();
        }
    }
    void onDataChanged(bool forceRefresh)
    {
        // forceRefresh is true when NotifyDataChanged was asked for a refresh or had one pending.
        if (forceRefresh)
        {
            SetNewContents();
        }
        else
        {
            UpdateContents();
        }
    }
    void onRemovingItem(int listIndex)
    {
        // When the list is emptied, the whole pool is hidden.
        if (listAdapter.Count == 0)
        {
            activeChildrens.Clear();
            for (int i = 0 ; i < allChildrens.Count ; i++)
            {
                allChildrens[i].gameObject.SetActive(false);
            }
            return;
        }
        // With fewer items than views, the view at the removed slot is hidden and dropped. The
        // sort puts activeChildrens in the grid's order, which RepositionChildrens then uses to
        // pack the remaining views from zero.
        if (listAdapter.Count < activeChildrens.Count)
        {
            if (listView.arrangement == UIGrid.Arrangement.Horizontal)
            {
                float objPos = listIndex*cellSize;
                activeChildrens.Sort(UIGrid.SortHorizontal);
                var objIdx = GetObjectIndex(objPos);
                activeChildrens[objIdx].gameObject.SetActive(false);
                activeChildrens.RemoveAt(objIdx);
            }
            else
            {
                float objPos = -listIndex*cellSize;
                activeChildrens.Sort(UIGrid.SortVertical);
                var objIdx = GetObjectIndex(objPos);
                activeChildrens[objIdx].gameObject.SetActive(false);
                activeChildrens.RemoveAt(objIdx);
            }
            RepositionChildrens();
            scrollView.UpdateScrollbars(true);
            scrollView.RestrictWithinBounds(false);//do not use true to avoid shaking
            return;
        }
        // Otherwise every view stays in use. A removal after the last view changes nothing on
        // screen, one before the first view lays all views out again from one cell in, and one
        // inside the shown range recycles the removed item's view.
        if (listView.arrangement == UIGrid.Arrangement.Horizontal)
        {
            float objPos = listIndex*cellSize;
            activeChildrens.Sort(UIGrid.SortHorizontal);
            if (objPos > activeChildrens[activeChildrens.Count-1].localPosition.x)
                return;
            else if (objPos < activeChildrens[0].localPosition.x)
            {
                RepositionChildrens(cellSize);
                scrollView.UpdateScrollbars(true);
            }
            else
            {
                // The removed item's view is taken out and each later view moves back one cell, so
                // those views keep their data, which now sits at one index lower.
                var objIdx =GetObjectIndex(objPos);
                var selectedGO = activeChildrens[objIdx];
                activeChildrens.RemoveAt(objIdx);
                for(int i = objIdx;i < activeChildrens.Count;i++)
                {
                    Vector3 p = activeChildrens[i].localPosition;
                    p.x -= cellSize;
                    activeChildrens[i].localPosition = p;
                }
                // If items remain beyond the views, the freed view goes one cell past the last
                // view, or one cell before the first at the end of the data, and is refilled. For
                // example, with 10 items and views at 0..400, removing item 2 leaves views at
                // 0..300, and the freed view moves to 400 and shows item 4.
                if (listAdapter.Count > activeChildrens.Count)
                {
                    var lastObj = activeChildrens[activeChildrens.Count-1].localPosition;
                    lastObj.x += cellSize;
                    if (CanWrap(lastObj.x))
                    {
                        selectedGO.localPosition = lastObj;
                        activeChildrens.Add(selectedGO);
                        listAdapter.getView(CalcListIndex(lastObj.x),selectedGO.gameObject);
                    }
                    else
                    {
                        lastObj = activeChildrens[0].localPosition;
                        lastObj.x -= cellSize;
                        selectedGO.localPosition = lastObj;
                        activeChildrens.Insert(0,selectedGO);
                        listAdapter.getView(CalcListIndex(lastObj.x),selectedGO.gameObject);
                    }
                }
                scrollView.UpdateScrollbars(true);
                scrollView.RestrictWithinBounds(false);//do not use true to avoid shaking
            }
        }
        else
        {
            // Mirrors the horizontal case with y negated: slots run downward, so the last view has
            // the lowest y.
            float objPos = -listIndex*cellSize;
            activeChildrens.Sort(UIGrid.SortVertical);
            if (objPos < activeChildrens[activeChildrens.Count-1].localPosition.y)
                return;
            else if (objPos > activeChildrens[0].localPosition.y)
            {
                RepositionChildrens(cellSize);
                scrollView.UpdateScrollbars(true);
            }
            else
            {
                var objIdx =GetObjectIndex(objPos);
                var selectedGO = activeChildrens[objIdx];
                activeChildrens.RemoveAt(objIdx);
                for(int i = objIdx;i < activeChildrens.Count;i++)
                {
                    Vector3 p = activeChildrens[i].localPosition;
                    p.y += cellSize;
                    activeChildrens[i].localPosition = p;
                }
                if (listAdapter.Count > activeChildrens.Count)
                {
                    var lastObj = activeChildrens[activeChildrens.Count-1].localPosition;
                    lastObj.y -= cellSize;
                    if(CanWrap(-lastObj.y))
                    {
                        selectedGO.localPosition = lastObj;
                        activeChildrens.Add(selectedGO);
                        listAdapter.getView(CalcListIndex(-lastObj.y),selectedGO.gameObject);
                    }
                    else
                    {
                        lastObj = activeChildrens[0].localPosition;
                        lastObj.y += cellSize;
                        selectedGO.localPosition = lastObj;
                        activeChildrens.Insert(0,selectedGO);
                        listAdapter.getView(CalcListIndex(-lastObj.y),selectedGO.gameObject);
                    }
                }
                scrollView.UpdateScrollbars(true);
                scrollView.RestrictWithinBounds(false);//do not use true to avoid shaking
            }
        }
    }
    void onDataInvalidate()
    {
        // Drops queued work and hides the pool without refilling it. The adapter sets its refresh
        // flag before raising this event, so the next NotifyDataChanged rebuilds.
        needReposition = false;
        needRecenter = false;
        centeredItem = -1;
        itemIndexToCenter = -1;
        if (activeChildrens != null)
            activeChildrens.Clear();
        if (allChildrens != null)
        {
            foreach (Transform child in allChildrens)
            {
                // Unity's null checks skip pool views that have been destroyed.
                if (child != null && child.gameObject != null)
                    child.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Full rebuild: fill up to the pool size, lay out from zero, refill data, and queue a reset
    /// plus, with autoCenter and some data, an instant recenter.
    /// </summary>
    private void SetNewContents()
    {
        activeChildrens.Clear();
        // The pool caps the views: 50 items on a 12-view pool activate all 12, while 5 items
        // activate the first 5.
        if (adapter.Count > allChildrens.Count)
        {
            activeChildrens.AddRange(allChildrens);
        }
        else
        {
            for (int i = 0; i < adapter.Count; i++)
            {
                activeChildrens.Add(allChildrens[i]);
            }
        }
        for (int i = 0; i < allChildrens.Count; i++)
        {
            allChildrens[i].gameObject.SetActive(i < activeChildrens.Count);
        }
        // Layout must come before the data fill, because each view's item index is read from its
        // position.
        RepositionChildrens();
        UpdateItemData();
        itemIndexToCenter = -1;
        needReposition = true;
        needRecenter = autoCenter && adapter.Count > 0;
        needRecenterNow = autoCenter;
        centeredItem = -1;
    }
    private void UpdateContents()
    {
        // Shrinking hides and drops views from the end of activeChildrens and packs the rest from
        // zero. Growing takes the next pool views in order until either the items or the pool run
        // out.
        if (adapter.Count < activeChildrens.Count)
        {
            for (int i = adapter.Count; i < activeChildrens.Count; i++)
            {
                activeChildrens[i].gameObject.SetActive(false);
            }
            activeChildrens.RemoveRange(adapter.Count, activeChildrens.Count - adapter.Count);
            RepositionChildrens();
        }
        else if (activeChildrens.Count < allChildrens.Count)
        {
            while(adapter.Count > activeChildrens.Count && activeChildrens.Count < allChildrens.Count)
            {
                // Added views are still hidden at this point; UpdateItemData activates them.
                var activeChild = allChildrens[activeChildrens.Count];
                activeChildrens.Add(activeChild);
            }
            RepositionChildrens();
        }
        UpdateItemData();
    }
    private void UpdateItemData()
    {
        for (int i = 0; i < activeChildrens.Count; i++)
        {
            if (!activeChildrens[i].gameObject.activeSelf)
            {
                activeChildrens[i].gameObject.SetActive(true);
            }
            // Each view is filled with the item at its position, whatever order activeChildrens is
            // in.
            adapter.getView(GetListItemIndex(activeChildrens[i]), activeChildrens[i].gameObject);
        }
    }
    void RepositionChildrens(float offset = 0f)
    {
        if (listView.arrangement == UIGrid.Arrangement.Horizontal)
        {
            for (int i=0 ; i<activeChildrens.Count ; i++)
            {
                Transform t = activeChildrens[i];
                Vector3 vector3 = t.localPosition;
                // Positions start at zero in list order, ignoring the scroll; offset shifts all of
                // them along the axis, so offset 100 puts the first view at 100.
                vector3.x = i * listView.cellWidth + offset;
                vector3.y = 0;
                t.localPosition = vector3;
            }
        }
        else
        {
            for (int i=0 ; i<activeChildrens.Count ; i++)
            {
                Transform t = activeChildrens[i];
                Vector3 vector3 = t.localPosition;
                vector3.y = -i * listView.cellHeight + offset;
                vector3.x = 0;
                t.localPosition = vector3;
            }
        }
    }
    /// <summary>
    /// A target is allowed only at a non-negative position whose cell index the adapter accepts, so
    /// recycling stops at both ends of the data.
    /// </summary>
    bool CanWrap(float pos)
    {
        if (pos < 0)
            return false;
        int idx = Mathf.FloorToInt(pos / cellSize);
        if (idx < 0)
            return false;
        return adapter.CanWrap(idx);
    }
    void WrapContentsHorizontal(Vector3 center,float extents)
    {
        // A view more than half the span behind the centre jumps ahead by the whole span,
        // repeatedly if needed, and a view too far ahead jumps back. A jump is refused at the ends
        // of the data, leaving the view where it is. With extents 250 and the centre at 600, a
        // view at 300 lies 300 behind and moves to 800.
        Vector3 extent = new Vector3(extents * 2,0,0);
        for (int i=0; i < activeChildrens.Count; ++i)
        {
            Transform obj = activeChildrens[i];
            float distance = obj.localPosition.x - center.x;
            var wrapped = false;
            if (distance < -extents)
            {
                Vector3 newPos = obj.localPosition + extent;

                while(distance < -extents)
                {
                    if (CanWrap(newPos.x))
                    {
                        obj.localPosition = newPos;
                        distance = newPos.x - center.x;
                        newPos += extent;
                        wrapped = true;
                    }
                    else
                        break;
                }
            }
            else if (distance > extents)
            {
                Vector3 newPos = obj.localPosition - extent;
                while(distance > extents)
                {
                    if (CanWrap(newPos.x))
                    {
                        obj.localPosition = newPos;
                        distance = newPos.x - center.x;
                        newPos -= extent;
                        wrapped = true;
                    }
                    else
                        break;
                }
            }
            // Only moved views are refilled, with the item for their new slot.
            if (wrapped)
                listAdapter.getView(CalcListIndex(obj.localPosition.x),obj.gameObject);
        }
    }
    void WrapContentsVertical(Vector3 center,float extents)
    {
        // The vertical version reads the index from -y; the same span and end checks apply.
        Vector3 extent = new Vector3(0,extents * 2,0);
        for (int i=0; i < activeChildrens.Count; ++i)
        {
            Transform obj = activeChildrens[i];
            float distance = obj.localPosition.y - center.y;
            var wrapped = false;
            if (distance < -extents)
            {
                Vector3 newPos = obj.localPosition + extent;

                while(distance < -extents)
                {
                    if (CanWrap(-newPos.y))
                    {
                        obj.localPosition = newPos;
                        distance = newPos.y - center.y;
                        newPos += extent;
                        wrapped = true;
                    }
                    else
                        break;
                }
            }
            else if (distance > extents)
            {
                Vector3 newPos = obj.localPosition - extent;

                while(distance > extents)
                {
                    if (CanWrap(-newPos.y))
                    {
                        obj.localPosition = newPos;
                        distance = newPos.y - center.y;
                        newPos -= extent;
                        wrapped = true;
                    }
                    else
                        break;
                }
            }
            if (wrapped)
                listAdapter.getView(CalcListIndex(-obj.localPosition.y),obj.gameObject);
        }
    }
}
