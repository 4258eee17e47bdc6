/*
 * Shows a data list as rows of numColPerRow cells in a wrapping scroll view, recycling a fixed
 * pool of row objects. Start records the pool, picks drag behaviour by whether a UICenterOnChild
 * is enabled, and runs Reset. Reset sizes the row count, activates just enough rows, lays them out
 * and fills each row through UpdateItem. A row's data always comes from its position, so recycled
 * rows show the right elements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DIVVY;

public class MultiColWrapped : UIWrapContents {

	private IList contents;
	/// <summary>
	/// Every pooled row captured in Start; after Reset, mChildren holds only the active subset.
	/// </summary>
	private BetterList<Transform> mAllChildrens = new BetterList<Transform>();
	private int mNumRows;
	private bool started;
	private bool resetting;
	public int numColPerRow = 2;
	/// <summary>
	/// -1 means no pending request; otherwise a row saved by MoveTo before the pool or scroll view
	/// existed, which ResetPanelPosition applies and clears.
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
				mScroll.dragEffect = UIDraggablePanel.DragEffect.Momentum;
			} else {
				mScroll.restrictWithinPanel = true;
				mScroll.dragEffect = UIDraggablePanel.DragEffect.MomentumAndSpring;
			}
		}

		foreach (Transform t in mChildren) {
			mAllChildrens.Add(t);
		}
		Reset();
		// Until this is set, SetContents only stores the data and the first Reset comes from
		// Start.
		started = true;
	}

	public void SetContents(IList data, bool forceRefresh = true) {
		// Count is only compared when contents has been set.
		if (contents != data || (contents != null && contents.Count != data.Count) || forceRefresh) {
			contents = data;
			if (started) {
				Reset();
			}
		}
	}

	public void MoveTo(int itemIndex, bool now = true) {
		if (scrollView == null || mAllChildrens.size == 0) {
			itemToCenter = itemIndex;
			return;
		}
		Vector3 v = Vector3.zero;
		if (mHorizontal) {
			// Going from the absolute target to the relative move MoveRelative wants: itemSize
			// 100, row 3, current x -50 gives v.x = -300 + 50 = -250.
			v.x = -itemIndex * itemSize - scrollView.transform.localPosition.x;
		} else {
			v.y = itemIndex * itemSize - scrollView.transform.localPosition.y;
		}
		scrollView.MoveRelative(v);
		if (mCenterOnChild != null) {
			mCenterOnChild.Recenter(null, now);
		}
	}

	public void EnableChildrens(bool enable) {
		EnableChildrens(0, mAllChildrens.size, enable);
	}

	public void EnableChildrens(int start, int count, bool enable) {
		// The end is clamped to the pool size, so an oversized count stops at the last pooled row.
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
			mNumRows = 0;
			EnableChildrens(0, mAllChildrens.size, false);
		} else {
			resetting = true;

			// Ceiling division: 5 items in 2 columns give 2 + 1 = 3 rows, the last one half
			// filled.
			if (contents.Count % numColPerRow == 0) {
				mNumRows = contents.Count / numColPerRow;
			} else {
				mNumRows = (contents.Count / numColPerRow) + 1;
			}

			// With at least as many rows as pooled objects, all stay active and wrapping cycles
			// them.
			if (mNumRows < mAllChildrens.size) {
				EnableChildrens(0, mNumRows, true);
				EnableChildrens(mNumRows, mAllChildrens.size - mNumRows, false);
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

			resetting = false;
			ResetPanelPosition();
		}
	}

	/// <summary>
	/// Scrolls back to the origin, then applies a pending MoveTo, or springs back within the panel,
	/// or recentres, to match the drag mode chosen in Start.
	/// </summary>
	private void ResetPanelPosition() {
		Vector3 viewPos = scrollView.transform.localPosition;
		Vector4 clipRange = scrollView.panel.clipRange;

		viewPos.x = viewPos.y = 0f;
		clipRange.x = clipRange.y = 0f;

		scrollView.transform.localPosition = viewPos;
		scrollView.panel.clipRange = clipRange;
		scrollView.UpdateScrollbars(true);

		if (itemToCenter >= 0) {	
			MoveTo(itemToCenter);
			itemToCenter = -1;
		} else if (mScroll.restrictWithinPanel) {
			mScroll.ResetPosition();
		} else {
			mCenterOnChild.Recenter(null, true);
		}
	}

	protected override bool CanWrapContents() {
		return !resetting && contents != null && mNumRows > 0;
	}

	/// <summary>
	/// A row may wrap only onto a non-negative position along the scroll axis whose slot is below
	/// mNumRows.
	/// </summary>
	protected override bool CanWrap(Vector3 itemPos, int index) {
		float v = mHorizontal ? itemPos.x : -itemPos.y;

		if (v < 0f) {
			return false;
		}

		int itemSlot = ItemSlot(itemPos);
		if (itemSlot < mNumRows) {
			return true;
		}
		return false;
	}

	protected override void UpdateItem(Transform item, int index) {
		int itemIndex = CalcItemIndex(item);
		GameObject go = item.gameObject;
		// The multi col is always arranged per row
		if (itemIndex < mNumRows) {
			// i is the row's first element, so row 2 with 3 columns starts at element 6.
			int i = itemIndex * numColPerRow;
			// A one-column row is the list element itself; otherwise child c of the row is cell c.
			if (numColPerRow == 1) {
				if (!go.activeSelf) {
					go.SetActive(true);
				}
				ListElementBehavior behavior = go.GetComponent<ListElementBehavior>();
				if (behavior != null) {
					behavior.RefreshData(contents[i]);
				} else {
					DbgUtil.Error("Cannot find listelement in " + go.name);
				}

			} else {
				for (int c = 0; c < numColPerRow; ++c, ++i) {
					GameObject columnelement = go.transform.GetChild(c).gameObject;
					// Cells past the data end, the tail of the last row, are hidden.
					if (i < contents.Count) {
						if (!columnelement.activeSelf) {
							columnelement.SetActive(true);
						}				
						ListElementBehavior behavior = columnelement.GetComponent<ListElementBehavior>();
						if (behavior != null) {
							behavior.RefreshData(contents[i]);
						} else {
							DbgUtil.Error("Cannot find listelement in " + columnelement.name);
						}
					} else {
						columnelement.SetActive(false);
					}
				} // for columns
			}
		}
	}

	private int ItemSlot(Vector3 position) {
		float v = mHorizontal ? position.x : -position.y;
		// Floor maps in-between positions to the lower slot: vertical y -250 with itemSize 100 is
		// slot 2.
		int itemSlot = Mathf.FloorToInt(v / itemSize);
		return itemSlot;
	}

	private int CalcItemIndex(Transform item) {
		int itemSlot = ItemSlot(item.localPosition);

		if (mNumRows == 0) {
			return 0;
		}

		// C# % keeps the dividend's sign, so with 4 rows slot -1 stays -1 and becomes 3.
		itemSlot = itemSlot % mNumRows;
		if (itemSlot < 0) {
			itemSlot += mNumRows;
		}
		return itemSlot;
	}
}
