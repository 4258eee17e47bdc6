/*
 * Keeps a widget's edges tied to anchor transforms. RecomputeRelativeAnchoring stores the widget's
 * lower corner in the local space of the left and bottom anchors, and its upper corner in the
 * spaces of the right and top anchors. UpdateSize maps these points back and sets the widget's
 * scale to the distance between them. RelativeAnchor applies the serialized anchoring on Start,
 * and UpdateAnchors captures a new one from the current layout.
 */
using UnityEngine;

public static class RelativeAnchorUtils {

	// ----------------------------------------------- //
	public static Anchoring RecomputeRelativeAnchoring(UIWidget w, Transform l, Transform r, Transform t, Transform b) {
		// Retrieve parent below which we are going to compute relative anchors
		var p = w.cachedTransform.parent;

		// Compute position size in local coordinates
		var widgetPos = w.cachedTransform.localPosition;
		// Widget size is its scale times relativeSize, so a widget of scale 100 and relativeSize 1
		// spans 50 on either side of its position.
		var widgetSize = w.transform.localScale;
		widgetSize.x *= w.relativeSize.x;
		widgetSize.y *= w.relativeSize.y;

		// Retrieve figures
		var anc = new Anchoring();

		// Corners go to world space through the parent. Without a parent, the local values are
		// used as they are.
		var H1 = p != null ? p.TransformPoint(widgetPos - widgetSize/2) : widgetPos - widgetSize/2;
		var H2 = p != null ? p.TransformPoint(widgetPos + widgetSize/2) : widgetPos + widgetSize/2;
		var V2 = p != null ? p.TransformPoint(widgetPos + widgetSize/2) : widgetPos + widgetSize/2;
		var V1 = p != null ? p.TransformPoint(widgetPos - widgetSize/2) : widgetPos - widgetSize/2;

		// Compute positions
		if(l != null)
			anc.l = l.InverseTransformPoint(H1);
		else
			anc.l = Vector3.zero;

		// A missing anchor stores zero, which UpdateSize never reads because it then falls back to
		// the widget's own size.
		if(r != null)
			anc.r = r.InverseTransformPoint(H2);
		else
			anc.r = Vector3.zero;

		if(t != null)
			anc.t = t.InverseTransformPoint(V2);
		else
			anc.t = Vector3.zero;

		if(b != null)
			anc.b = b.InverseTransformPoint(V1);
		else
			anc.b = Vector3.zero;

		return anc;
	}

	// ----------------------------------------------- //
	public static void UpdateSize(UIWidget w, Transform l, Transform r, Transform t, Transform b, Anchoring an) {
		var widgetPos = w.cachedTransform.localPosition;
		var widgetSize = w.transform.localScale;
		widgetSize.x *= w.relativeSize.x;
		widgetSize.y *= w.relativeSize.y;

		// Retrieve positions
		var H1 = widgetPos;
		var H2 = widgetPos;
		var V2 = widgetPos;
		var V1 = widgetPos;
		if(l != null) {
			H1 = l.TransformPoint(an.l);
			H1 = w.cachedTransform.InverseTransformPoint(H1);
		} else {
			// Without an anchor the edge sits half the current size from the position, so an axis
			// with both anchors missing keeps its size.
			H1.x -= widgetSize.x/2;
		}

		if(r != null) {
			H2 = r.TransformPoint(an.r);
			H2 = w.cachedTransform.InverseTransformPoint(H2);
		} else {
			// Like the other fallbacks this starts from the widget position.
			H2 = widgetPos;
			H2.x += widgetSize.x/2;
		}

		if(t != null) {
			V2 = t.TransformPoint(an.t);
			V2 = w.cachedTransform.InverseTransformPoint(V2);
		} else {
			V2.y += widgetSize.y/2;
		}

		if(b != null) {
			V1 = b.TransformPoint(an.b);
			V1 = w.cachedTransform.InverseTransformPoint(V1);
		} else {
			V1.y -= widgetSize.y/2;
		}

		// Compute difference HP and VP and set them as new size
		var h = H2 - H1;
		var v = V2 - V1;
		widgetSize.x = h.x;
		widgetSize.y = v.y;
		w.cachedTransform.localScale = widgetSize;
	}
}

public class RelativeAnchor : MonoBehaviour {

	public Transform left;
	public Transform right;
	public Transform top;
	public Transform bottom;
	public Anchoring anchoring;

	private void Start() {
		var w = GetComponentInChildren<UIWidget>();
		RelativeAnchorUtils.UpdateSize(w, left, right, top, bottom, anchoring);
	}

	public void UpdateAnchors() {
		var w = GetComponentInChildren<UIWidget>();
		anchoring = RelativeAnchorUtils.RecomputeRelativeAnchoring(w, left, right, top, bottom);
	}

	public void UpdateSize() {
		var w = GetComponentInChildren<UIWidget>();
		RelativeAnchorUtils.UpdateSize(w, left, right, top, bottom, anchoring);
	}
}
