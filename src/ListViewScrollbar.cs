/*
 * Scroll extent is the drag panel bounds' half-size along the scrolling axis.
 */
using UnityEngine;

public class ListViewScrollbar : WrappedScrollbar
{
    protected override float ComputeBounds()
    {
        Bounds b = dragPanel.bounds;
        if (horizontal)
            return b.extents.x;
        else
            return b.extents.y;
    }
}
