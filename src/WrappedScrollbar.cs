using UnityEngine;

/// <summary>
/// Scrollbar of a recycled (wrapped) list, whose panel holds only a few children: the subclass
/// gives the half length of the whole content along the scroll axis (ComputeBounds).
/// </summary>
public abstract class WrappedScrollbar : MonoBehaviour
{
	public UIDraggablePanel dragPanel;
	public bool horizontal;

	protected abstract float ComputeBounds();
}
