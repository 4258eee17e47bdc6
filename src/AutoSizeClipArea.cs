/*
 * Sizes a UIPanel's clip area, this object's local position and an optional BoxCollider to fit
 * four edges in the parent's space. Each edge follows its anchor transform plus a stored offset,
 * or stays at the current clip edge when it has no anchor. RecomputeRelativeAnchoring captures
 * those offsets from the present layout, and UpdateClipRange, also run at Start, turns them back
 * into edges, so calling the first then the second with unmoved anchors leaves the layout
 * unchanged.
 */
using UnityEngine;

public class AutoSizeClipArea : MonoBehaviour
{
    private UIPanel panel;

    public Transform leftAnchor = null;
    public Transform rightAnchor = null;
    public Transform topAnchor = null;
    public Transform bottomAnchor = null;

    /// <summary>
    /// Offsets from each anchor to its edge in parent-local units; with a null anchor they hold the
    /// absolute edge instead, which UpdateClipRange ignores.
    /// </summary>
    public float leftAnchorRel = 0;
    public float rightAnchorRel = 0;
    public float topAnchorRel = 0;
    public float bottomAnchorRel = 0;

    public bool recomputeRelative = false;

    void Start()
    {
        UpdateClipRange();
    }

    public void RecomputeRelativeAnchoring()
    {
        panel = GetComponentInChildren<UIPanel>();
        var clipRange    = panel.clipRange;
        var pos          = transform.localPosition;
        var parent       = transform.parent;

        // Left anchor
        if (leftAnchor != null)
        {
            // Anchor positions are converted into the parent's space, the same space as
            // localPosition, so they compare with pos directly; pos.x 100, clip width 200 and an
            // anchor at x 0 give leftAnchorRel 0.
            var localPos = parent.InverseTransformPoint(leftAnchor.position);
            leftAnchorRel = pos.x - clipRange.z * 0.5f - localPos.x;
        }
        else
        {
            leftAnchorRel = pos.x - clipRange.z * 0.5f;
        }

        // Right anchor
        if (rightAnchor != null)
        {
            var localPos = parent.InverseTransformPoint(rightAnchor.position);
            rightAnchorRel = pos.x + clipRange.z * 0.5f - localPos.x;
        }
        else
        {
            rightAnchorRel = pos.x + clipRange.z * 0.5f;
        }

        // Top anchor
        if (topAnchor != null)
        {
            var localPos = parent.InverseTransformPoint(topAnchor.position);
            topAnchorRel = pos.y + clipRange.w * 0.5f - localPos.y;
        }
        else
        {
            topAnchorRel = pos.y + clipRange.w * 0.5f;
        }

        // Bottom anchor
        if (bottomAnchor != null)
        {
            var localPos = parent.InverseTransformPoint(bottomAnchor.position);
            bottomAnchorRel = pos.y - clipRange.w * 0.5f - localPos.y;
        }
        else
        {
            bottomAnchorRel = pos.y - clipRange.w * 0.5f;
        }
    }

    public void UpdateClipRange()
    {
        panel = GetComponentInChildren<UIPanel>();
        var clipRange    = panel.clipRange;
        var pos          = transform.localPosition;
        var parent       = transform.parent;

        float left, right, top, bottom;

        // Left anchor
        if (leftAnchor != null) 
        {
            var localPos = parent.InverseTransformPoint(leftAnchor.position);
            left = localPos.x + leftAnchorRel;
        }
        else
        {
            left = pos.x - clipRange.z * 0.5f;    
        }

        // Right anchor
        if (rightAnchor != null)
        {
           var localPos = parent.InverseTransformPoint(rightAnchor.position);
            right = localPos.x + rightAnchorRel;
        }
        else
        {
            right = pos.x + clipRange.z * 0.5f;
        }

        // Top anchor
        if (topAnchor != null)
        {
            var localPos = parent.InverseTransformPoint(topAnchor.position);
            top = localPos.y + topAnchorRel;
        }
        else
        {
            top = pos.y + clipRange.w * 0.5f;
        }

        // Bottom anchor
        if (bottomAnchor != null)
        {
            var localPos = parent.InverseTransformPoint(bottomAnchor.position);
            bottom = localPos.y + bottomAnchorRel;
        }
        else
        {
            bottom = pos.y - clipRange.w * 0.5f;
        }

        // Width and height are the distances between edges and the position is their midpoint:
        // left 0 and right 300 give width 300 and pos.x 150; the clip's own x and y offsets keep
        // their values.
        clipRange.z = right-left;
        clipRange.w = top-bottom;
        panel.clipRange = clipRange;
        pos.x = (right+left) * 0.5f;
        pos.y = (top+bottom) * 0.5f;
        transform.localPosition = pos;

        // A BoxCollider on this same object takes the new clip width and height, while its center
        // and depth stay as they were.
        var collider = GetComponent<BoxCollider>();
        if (collider)
        {
            var size = collider.size;
            size.x = clipRange.z;
            size.y = clipRange.w;
            collider.size = size;
        }
    }
}
