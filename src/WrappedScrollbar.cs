using UnityEngine;

/// <summary>
/// Scroll position of a recycled (wrapped) list, whose panel holds only a few children: the
/// subclass gives the half length of the whole content (ComputeBounds), and each frame value
/// (0 at the start, 1 at the end) and barSize (visible share) are worked out from the clip area.
/// </summary>
public abstract class WrappedScrollbar : MonoBehaviour
{
	public UIDraggablePanel dragPanel;
	public bool horizontal;
	public float value;
	public float barSize = 1f;

	protected abstract float ComputeBounds();

	void LateUpdate()
	{
		if (dragPanel == null) {
			return;
		}
		Vector4 clip = dragPanel.panel.clipRange;
		float view = horizontal ? clip.z : clip.w;
		float length = ComputeBounds() * 2f;
		// The wrapped lists reset the clip offset to 0 at their start; it grows as the view scrolls on.
		float scrolled = horizontal ? clip.x : -clip.y;
		barSize = length > view ? view / length : 1f;
		value = length > view ? Mathf.Clamp01(scrolled / (length - view)) : 0f;
	}
}
