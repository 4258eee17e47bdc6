/*
 * Shows a wrapping, centre-snapping carousel of sprites with captions, recycling a fixed pool of
 * children. SetInfo must run before Start, since Start captures the pool and calls Reset, which
 * reads spriteList. Reset activates at most one child per sprite, lays them out, fills them,
 * returns the view to its origin and wraps once. An item's sprite index always comes from its
 * position modulo the sprite count, so currentSelection reads the centred child and SetSelection
 * scrolls by index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DIVVY;

public class SpritePicker : UIWrapContents {

	private List<string> spriteList;
	/// <summary>
	/// Captions matching spriteList by index; it needs at least as many entries, since UpdateItem
	/// reads both lists at one index.
	/// </summary>
	private List<string> spriteNames;
	private List<Transform> mAllChildrens;
	private bool resetting;
	private UICenterOnChild centerOnChild;

	public string currentSelection {
		get {
			if (spriteList.Count == 0) {
				return null;
			}
			// Null until UICenterOnChild has centred an object.
			if (centerOnChild.centeredObject == null) {
				return null;
			}

			int itemIndex = CalcItemIndex(centerOnChild.centeredObject.transform);
			return spriteList[itemIndex];
		}
	}

	public void SetInfo(List<string> sprites, List<string> texts) {
		spriteList = sprites;
		spriteNames = texts;
	}

	public void Reset() {

		if (mAllChildrens.Count == 0) {
			return;
		}

		if (spriteList.Count == 0) {
			foreach (Transform t in mAllChildrens) {
				t.gameObject.SetActive(false);
			}
			return;
		}

		// Makes CanWrapContents refuse wrapping while children are toggled and repositioned.
		resetting = true;

		// Populate the Childrens
		mChildren.Clear();
		if (spriteList.Count < mAllChildrens.Count) {
			for (int item = 0; item < spriteList.Count; ++item) {
				mAllChildrens[item].gameObject.SetActive(true);
				mChildren.Add(mAllChildrens[item]);
			}
			for (int item = spriteList.Count; item < mAllChildrens.Count; ++item) {
				mAllChildrens[item].gameObject.SetActive(false);
			}
		} else {
			for (int item = 0; item < mAllChildrens.Count; ++item) {
				mAllChildrens[item].gameObject.SetActive(true);
				mChildren.Add(mAllChildrens[item]);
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

		// Runs a wrap pass now that CanWrapContents allows it again.
		WrapContent();
	}

	public void SetSelection(string item) {
		// A sprite not in the list gives -1, so MoveTo targets the slot just before the first.
		int itemIndex = spriteList.IndexOf(item);
		MoveTo(itemIndex);
	}

	protected override void Start() {
		base.Start();

		centerOnChild = GetComponent<UICenterOnChild>();

		mAllChildrens = new List<Transform>();
		foreach (Transform t in mChildren) {
			mAllChildrens.Add(t);
		}
		Reset();
	}

	protected override bool CanWrapContents() {
		return (spriteList != null) && (spriteList.Count > 0) && !resetting;
	}

	protected override void UpdateItem(Transform item, int index) {
		int itemIndex = CalcItemIndex(item);
		GameObject go = item.gameObject;
		go.GetComponentInChildren<UISprite>().spriteName = spriteList[itemIndex];
		go.GetComponentInChildren<UILabel>().text = spriteNames[itemIndex];
	}

	/// <summary>
	/// Turns the absolute slot target into the relative move MoveRelative needs, then snaps to the
	/// nearest child.
	/// </summary>
	private void MoveTo(int itemIndex) {
		Vector3 v = Vector3.zero;
		if (mHorizontal) {
			v.x = -itemIndex * itemSize - scrollView.transform.localPosition.x;
		} else {
			v.y = itemIndex * itemSize - scrollView.transform.localPosition.y;
		}
		scrollView.MoveRelative(v);
		centerOnChild.Recenter(null, true);
	}

	private int ItemSlot(Transform item) {
		float v = mHorizontal ? item.transform.localPosition.x : -item.transform.localPosition.y;
		int itemSlot = Mathf.FloorToInt(v / itemSize);
		return itemSlot;
	}

	private int CalcItemIndex(Transform item) {
		int itemSlot = ItemSlot(item);
		// With 5 sprites, slot 7 becomes 2 and slot -2 becomes -2 + 5 = 3.
		itemSlot = itemSlot % spriteList.Count;
		if (itemSlot < 0) {
			itemSlot += spriteList.Count;
		}
		return itemSlot;
	}
}
