/*
 * Implements a drop-down of localized string keys on a BasicList inside a popup. texts must be set
 * before Start, which shows entries[currentSelection] on the label. Opening the popup starts a
 * coroutine that fills the list once and resets its scroll. A click inside it picks the row under
 * the touch, closes the popup and raises onSelectionChanged only on a change; losing selection
 * also closes it.
 */
using System;
using System.Collections;
using UnityEngine;

public class PopupList : MonoBehaviour {

	public GameObject popup;
	public UILabel label;
	public Transform listView;

	public Action onSelectionChanged;
	private string[] entries;
	private int currentSelection;

	public string Current {
		get { return entries[currentSelection]; }
	}

	public void SetCurrentSelection(string sel) {
		int i = Array.IndexOf(entries, sel);
		currentSelection = i;
		UITools.SetLocalizedText(label, entries[currentSelection]);
	}

	public string[] texts {
		set { entries = value; }
		get { return entries; }
	}

	void Start () {
		UIEventListener.Get(popup).onClick = OnMenuPopupClicked;
		UIEventListener.Get(popup).onSelect = OnMenuPopupSelected;
		UITools.SetLocalizedText(label, entries[currentSelection]);
	}

	void OnMenuPopupClicked (GameObject go) {
		int selection = currentSelection;

		Vector3 v = UICamera.currentTouch.pos;
		Vector3 clickedPoint = UICamera.currentCamera.ScreenToWorldPoint(v);
		// Half a cell's height: a row is hit when its centre is within this distance of the click
		// along y.
		float halfItemSize = listView.GetComponentInChildren<BasicList>().cellHeight * 0.5f;
		Vector3 clickInLocal = listView.InverseTransformPoint(clickedPoint);
		for (int i = 0; i < listView.transform.childCount; ++i) {
			Vector3 pos = listView.transform.GetChild(i).localPosition - clickInLocal;
			if (pos.y >= -halfItemSize && pos.y <= halfItemSize) {
				// The child index is used as the entry index, since PopulateList adds one item per
				// entry, in order.
				selection = i;
				break;
			}
		}

		popup.SetActive(false);

		if (selection != currentSelection) {
			currentSelection = selection;
			UITools.SetLocalizedText(label, entries[currentSelection]);
			if (onSelectionChanged != null) {
				onSelectionChanged.Invoke();
			}
		}
	}

	void OnClick() {
		
		if (popup.activeSelf == false) {
			popup.SetActive(true);
			UICamera.selectedObject = popup;
			StartCoroutine(PopulateList());
		} else {
			popup.SetActive(false);
		}
	}

	IEnumerator PopulateList() {
		// Waits out the frame the popup was activated in before reading the list; items are added
		// only while the list is empty, so later openings reuse them.
		yield return new WaitForEndOfFrame();
		BasicList popupList = listView.GetComponentInChildren<BasicList>();
		if (popupList.Count == 0) {
			popupList.ResetPosition(true);
			popupList.AddMulti(entries.Length);
			for (int i = 0; i < entries.Length; ++i) {
				UITools.SetLocalizedText(popupList.GetItem(i), entries[i]);
			}
		}

		// A second reset after another frame runs once the new items have been through a frame.
		yield return new WaitForEndOfFrame(); 
		popupList.ResetPosition(true);
	}

	void OnMenuPopupSelected(GameObject go, bool isSelected) {
		if (popup.activeSelf && !isSelected)
		{
			popup.SetActive(false);
		}
	}
}
