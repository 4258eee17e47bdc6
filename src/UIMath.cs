using UnityEngine;

/// <summary>
/// Layout helpers for NGUI widgets.
/// </summary>
public static class UIMath
{
	/// <summary>
	/// Moves widget along x so that its right edge stands spacing units left of anchor's left edge
	/// (edges taken from the widgets' bounds, in widget's parent space).
	/// </summary>
	public static void AnchorWidgetToLeft(Transform widget, Transform anchor, int spacing)
	{
		Vector3 left = anchor.TransformPoint(NGUIMath.CalculateRelativeWidgetBounds(anchor).min);
		if (widget.parent != null) {
			left = widget.parent.InverseTransformPoint(left);
		}
		Vector3 pos = widget.localPosition;
		pos.x = left.x - spacing - NGUIMath.CalculateRelativeWidgetBounds(widget).max.x * widget.localScale.x;
		widget.localPosition = pos;
	}
}
