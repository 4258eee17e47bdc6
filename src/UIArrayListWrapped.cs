/*
 * Shows an IList of any objects in a wrapping scroll view, one recycled child per visible element,
 * and reports its size and scroll position. Assigning Contents runs Reset, which activates at most
 * Count children, lays them out, sends each child RefreshData with its element and returns the
 * view to the origin. An element index always comes from a child's position modulo Count, so
 * IndexOf and CenteredItem work on recycled children. A MoveTo made before the view is ready is
 * kept in itemToCenter and retried each Update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DIVVY;

public class UIArrayListWrapped : UIWrapContents, IDynamicList {

	public IList Contents {
		get { return contents; }
		set { 
			contents = value;
			Reset();
		}
	}

	public int numElements() {
		if (contents != null) {
			return contents.Count;
		} else {
			return 0;
		}
	}

	public float elementSize() {
		return itemSize;
	}

	private IList contents;

	private bool resetting;
	private BetterList<Transform> mAllChildrens = new BetterList<Transform>();
	/// <summary>
	/// -1: nothing requested yet, so Update recentres once; -2: settled; 0 or more: a MoveTo target
	/// retried every frame.
	/// </summary>
	private int itemToCenter = -1;
	private UICenterOnChild mCenterOnChild;

	protected override void Start() {
		SortBasedOnScrollMovement();

		if (mScroll != null) {
			mScroll.GetComponent<UIPanel>().onClipMove = OnMove;
			mCenterOnChild = GetComponent<UICenterOnChild>();
			if (mCenterOnChild != null && mCenterOnChild.enabled) {
				mScroll.restrictWithinPanel = false;
				// A drag effect chosen in the editor is kept unless it is MomentumAndSpring, which
				// becomes Momentum.
				if (mScroll.dragEffect ==  UIDraggablePanel.DragEffect.MomentumAndSpring) {
					mScroll.dragEffect = UIDraggablePanel.DragEffect.Momentum;
				}
			} else {
				mScroll.restrictWithinPanel = true;
				mScroll.dragEffect = UIDraggablePanel.DragEffect.MomentumAndSpring;
			}
		}

		foreach (Transform t in mChildren) {
			mAllChildrens.Add(t);
		}
		Reset();
	}

	private void Update() {
		if (itemToCenter >= 0) {
			MoveTo(itemToCenter);
		}
		else if (itemToCenter == -1 && mCenterOnChild && mCenterOnChild.enabled) {
			itemToCenter = -2;
			mCenterOnChild.Recenter(null, true);
		}
	}
	
	public void EnableChildrens(bool enable) {
		EnableChildrens(0, mAllChildrens.size, enable);
	}
	
	public void EnableChildrens(int start, int count, bool enable) {
		int max = Mathf.Min(start + count, mAllChildrens.size);
		for (int i = start; i < max; ++i) {
			mAllChildrens[i].gameObject.SetActive(enable);
		}		
	}
	
	public void Refresh() {
		for (int x = 0; x < mChildren.size; ++x) {
			UpdateItem(mChildren[x], x);
		}
	}
	
	public void Reset() {
		if (mAllChildrens.size == 0) {
			return;
		}

		if (contents == null) {
			mChildren.Clear();
			EnableChildrens(0, mAllChildrens.size, false);
		} else {
			resetting = true;

			// Only as many children as elements are active; with a larger list every pooled child
			// stays active and is recycled.
			if (contents.Count < mAllChildrens.size) {
				EnableChildrens(0, contents.Count, true);
				EnableChildrens(contents.Count, mAllChildrens.size - contents.Count, false);
			} else {
				EnableChildrens(true);
			}

			mChildren.Clear();
			for (int i = 0; i < mAllChildrens.size; ++i) {
				if (mAllChildrens[i].gameObject.activeSelf) {
					mChildren.Add(mAllChildrens[i]);
				}
			}

			ResetChildPositions();
			
			for (int x = 0; x < mChildren.size; ++x) {
				UpdateItem(mChildren[x], x);
			}

			Vector3 viewPos = scrollView.transform.localPosition;
			Vector4 clipRange = scrollView.panel.clipRange;
			
			viewPos.x = viewPos.y = 0f;
			clipRange.x = clipRange.y = 0f;

			scrollView.transform.localPosition = viewPos;
			scrollView.panel.clipRange = clipRange;
			scrollView.UpdateScrollbars(true);

			resetting = false;
		}
	}
	
	public void MoveTo(int itemIndex) {
		if (scrollView == null || mAllChildrens.size == 0 || contents == null) {
			itemToCenter = itemIndex;
			return;
		}
		Vector3 v = Vector3.zero;
		if (mHorizontal) {
			v.x = -itemIndex * itemSize - scrollView.transform.localPosition.x;
		} else {
			v.y = itemIndex * itemSize - scrollView.transform.localPosition.y;
		}
		scrollView.MoveRelative(v);
		if (mCenterOnChild && mCenterOnChild.enabled) {
			mCenterOnChild.Recenter(null, true);
		}

		// Stops Update from retrying and from its one-off initial recentre.
		itemToCenter = -2;
	}
	
	public int CenteredItem() {
		if (contents == null || contents.Count == 0) {
			return 0;
		}
		// centeredObject can be null before any recentre, and index 0 is returned then.
		GameObject centered = mCenterOnChild != null ? mCenterOnChild.centeredObject : null;
		if (centered == null) {
			return 0;
		}
		return CalcItemIndex(centered.transform);
	}

	public int IndexOf(Transform x) {
		return CalcItemIndex(x);
	}

	protected override bool CanWrapContents() {
		return !resetting && contents != null && contents.Count > 0;
	}
	
	/// <summary>
	/// A child may wrap only onto a non-negative position along the scroll axis whose slot is below
	/// Count.
	/// </summary>
	protected override bool CanWrap(Vector3 itemPos, int index) {
		float v = mHorizontal ? itemPos.x : -itemPos.y;
		
		if (v < 0f) {
			return false;
		}
		
		int itemSlot = ItemSlot(itemPos);
		if (itemSlot < contents.Count) {
			return true;
		}

		return false;
	}
	
	protected override void UpdateItem(Transform item, int index) {
		int itemIndex = CalcItemIndex(item);
		
		GameObject go = item.gameObject;
		if (itemIndex < contents.Count) {
			// SendMessage calls RefreshData on every component of the child that defines it, such
			// as NationPickerEntry.
			go.SendMessage("RefreshData", contents[itemIndex]);
		}		
	}
	
	private int ItemSlot(Vector3 position) {
		float v = mHorizontal ? position.x : -position.y;
		int itemSlot = Mathf.FloorToInt(v / itemSize);
		return itemSlot;
	}
	
	private int CalcItemIndex(Transform item) {
		int itemSlot = ItemSlot(item.localPosition);

		if (contents.Count == 0) {
			return 0;
		}
		// With 4 elements, slot -1 becomes -1 + 4 = 3.
		itemSlot = itemSlot % contents.Count;
		if (itemSlot < 0) {
			itemSlot += contents.Count;
		}
		
		return itemSlot;
	}

	/// <summary>
	/// Clip centre offset along the scroll axis; Reset sets it to 0.
	/// </summary>
	public float GetScrollPos() {
		if (mHorizontal) {
			return scrollView.panel.clipRange.x;
		}
		else {
			return scrollView.panel.clipRange.y;
		}
	}
	
	public void UpdateItems() {
		for (int x = 0; x < mChildren.size; ++x) {
			UpdateItem(mChildren[x], x);
		}
	}
	
	/// <summary>
	/// Bounds spanning the whole list along the scroll axis, with half the panel's cross size
	/// across it. Vertically, 10 items of 50 give size.y 500 and centre y -250, covering 0 to -500.
	/// </summary>
	public Bounds GetExtents(Vector4 clipRange) {
		Vector3 max = Vector3.zero;
		Vector3 min = Vector3.zero;
		Vector4 clipPanelRange = scrollView.panel.clipRange;
		
		if(mHorizontal) {
			max.x = itemSize * contents.Count;
			max.y = clipPanelRange.w * 0.5f;
			
			min.x = max.x * 0.5f;
			min.y = 0;
		} else {
			max.y = itemSize * contents.Count;
			max.x = clipPanelRange.z * 0.5f;
			
			min.y = -max.y * 0.5f;
			min.x = 0;
		}
		
		return new Bounds(min, max);
	}
}
