/*
 * Scales a UIPanel clip area or a BoxCollider by UIRootExtended.aspectCorrection, always from the
 * size captured at Start, so repeated updates never compound. Start applies it once, then Update
 * reapplies it each frame unless onlyOnce has disabled the component.
 */
using UnityEngine;

public class AspectRatioCorrection : MonoBehaviour
{
    public enum Mode
    {
        ClipArea,
        Collider
    }

    public Mode correctionMode = Mode.ClipArea;
    public bool onlyOnce = false;
    public bool topLeftReference = true;

    /// <summary>
    /// Base size from Start: the clip range (x, y, z, w) for ClipArea, or the collider size with w
    /// zero for Collider; only clip width and height (z, w) or collider x and y are ever scaled.
    /// </summary>
    private Vector4 originalSize;

    void Start()
    {
        switch (correctionMode)
        {
            case Mode.ClipArea:
                var panel=GetComponent<UIPanel>();
                originalSize = panel.clipRange;
                UpdateClipRange();
                break;

            case Mode.Collider:
                var collider=GetComponent<Collider>() as BoxCollider;
                originalSize = collider.size;
                UpdateBoxCollider();
                break;
        }
        enabled = !onlyOnce;
    }

    void Update()
    {
        switch (correctionMode)
        {
            case Mode.ClipArea:
                UpdateClipRange();
                break;

            case Mode.Collider:
                UpdateBoxCollider();
                break;
        }
    }

    void UpdateClipRange()
    {
        var panel = GetComponent<UIPanel>();
        Vector4 newClip=panel.clipRange;
        newClip.z = originalSize.z * UIRootExtended.aspectCorrection.x;
        newClip.w = originalSize.w * UIRootExtended.aspectCorrection.y;
        // Assigns only on a real change, so an unchanged correction causes no clipRange write each
        // frame.
        if (!Mathf.Approximately(newClip.z,panel.clipRange.z) || !Mathf.Approximately(newClip.w,panel.clipRange.w))
            panel.clipRange = newClip;
    }
    void UpdateBoxCollider()
    {
        var collider = GetComponent<Collider>() as BoxCollider;
        Vector3 newSize;
        newSize.x = originalSize.x * UIRootExtended.aspectCorrection.x;
        newSize.y = originalSize.y * UIRootExtended.aspectCorrection.y;
        newSize.z = originalSize.z;
        var delta = newSize - collider.size;
        if (!Mathf.Approximately(delta.x, 0) || !Mathf.Approximately(delta.y,0))
        {
            collider.size = newSize;
            // Shifting the center by half the change keeps the top-left corner fixed: growing
            // width by 10 and height by 4 moves the center by +5 in x and -2 in y.
            if (topLeftReference)
            {
                Vector3 center = collider.center;
                center.x += delta.x * 0.5f;
                center.y -= delta.y * 0.5f;
                collider.center = center;
            }
        }
    }
}
