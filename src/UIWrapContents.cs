using System.Collections.Generic;
using UnityEngine;

namespace DIVVY
{
	/// <summary>
	/// Recycling list on the UIDraggablePanel above it: the children stand itemSize apart along the
	/// scroll axis (x going right, or y going down), and when the panel scrolls, a child that is
	/// farther than half the children's span from the view centre jumps across that span to the
	/// other end and is refilled by UpdateItem. Subclasses say when wrapping may run
	/// (CanWrapContents) and which positions hold data (CanWrap); by default the list is circular.
	/// </summary>
	public abstract class UIWrapContents : MonoBehaviour
	{
		public int itemSize = 100;

		protected UIDraggablePanel mScroll;
		protected bool mHorizontal;
		protected BetterList<Transform> mChildren = new BetterList<Transform>();

		public UIDraggablePanel scrollView { get { return mScroll; } }

		protected virtual void Start()
		{
			SortBasedOnScrollMovement();
			WrapContent();
			if (mScroll != null) {
				mScroll.panel.onClipMove = OnMove;
			}
		}

		protected void OnMove()
		{
			WrapContent();
		}

		/// <summary>
		/// Finds the panel, takes the axis from the directions it drags in and lays all children
		/// out in their current order along that axis.
		/// </summary>
		protected void SortBasedOnScrollMovement()
		{
			mScroll = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
			mHorizontal = mScroll != null && mScroll.scale.x != 0f;
			List<Transform> list = new List<Transform>();
			foreach (Transform t in transform) {
				list.Add(t);
			}
			list.Sort(mHorizontal ? (System.Comparison<Transform>)UIGrid.SortHorizontal : UIGrid.SortVertical);
			mChildren.Clear();
			foreach (Transform t in list) {
				mChildren.Add(t);
			}
			ResetChildPositions();
		}

		/// <summary>
		/// Puts child i at slot i: (i * itemSize, 0) horizontally, (0, -i * itemSize) vertically.
		/// </summary>
		protected void ResetChildPositions()
		{
			for (int i = 0; i < mChildren.size; ++i) {
				mChildren[i].localPosition = mHorizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
			}
		}

		public void WrapContent()
		{
			if (mScroll == null || mChildren.size == 0 || !CanWrapContents()) {
				return;
			}
			float extents = itemSize * mChildren.size * 0.5f;
			Vector3[] corners = mScroll.panel.worldCorners;
			Vector3 center = transform.InverseTransformPoint(Vector3.Lerp(corners[0], corners[2], 0.5f));
			Vector3 jump = mHorizontal ? new Vector3(extents * 2f, 0f, 0f) : new Vector3(0f, extents * 2f, 0f);

			for (int i = 0; i < mChildren.size; ++i) {
				Transform t = mChildren[i];
				bool moved = false;
				// A long scroll can need several jumps before the child is back in range.
				for (;;) {
					Vector3 pos = t.localPosition;
					float distance = mHorizontal ? pos.x - center.x : pos.y - center.y;
					if (distance < -extents) {
						pos += jump;
					} else if (distance > extents) {
						pos -= jump;
					} else {
						break;
					}
					if (!CanWrap(pos, i)) {
						break;
					}
					t.localPosition = pos;
					moved = true;
				}
				if (moved) {
					UpdateItem(t, i);
				}
			}
		}

		protected virtual bool CanWrapContents()
		{
			return true;
		}

		/// <summary>Whether a child may move to pos; index is its place in mChildren.</summary>
		protected virtual bool CanWrap(Vector3 itemPos, int index)
		{
			return true;
		}

		protected virtual void UpdateItem(Transform item, int index)
		{
		}
	}
}
