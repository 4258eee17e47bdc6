/*
 * Provides a drop-down for picking a Nation: NationPickerEntry draws one nation in a wrapped list,
 * and NationPicker holds the nations, the selected index and the label. SetContents must run
 * before Start, because Start reads entries[currentSelection] for the label. Clicking the picker
 * opens the popup scrolled to the current nation. A click inside it picks the row under the touch
 * and closes it, and onSelectionChanged fires only on a change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DIVVY;


public class NationPickerEntry : MonoBehaviour {

	/// <summary>
	/// Called through UIArrayListWrapped's RefreshData message with one Nation; sets the icon
	/// sprite and the name localized from its id.
	/// </summary>
	public void RefreshData(object data) {
		Nation n = data as Nation;
		string iconname = n.icon;
		UITools.ChangeSprite(this.transform, iconname, false, true);
		UITools.SetLocalizedText(this.transform, n.id, 0);
	}
}

public class NationPicker : MonoBehaviour {

	public GameObject popup;
	public UILabel label;
	public Transform listView;

	public Action onSelectionChanged;
	private List<Nation> entries;
	private int currentSelection;

	public Nation Current {
		get { return entries[currentSelection]; }
	}

	public void SetCurrentSelection(Nation sel) {
		// A nation absent from entries gives -1 here.
		int i = entries.IndexOf(sel);
		currentSelection = i;
		UITools.SetLocalizedText(label, entries[currentSelection].id, 0);
	}

	public void SetContents(List<Nation> content) {
		entries = content;
		listView.GetComponent<UIArrayListWrapped>().Contents = entries; 
	}

	private void Start() {
		UIEventListener.Get(popup).onClick = OnMenuPopupClicked;
		UIEventListener.Get(popup).onSelect = OnMenuPopupSelected;
		SetLabelText();
	}

	private void OnMenuPopupClicked(GameObject go) {
		int selection = currentSelection;

		Vector3 v = UICamera.currentTouch.pos;
		Vector3 clickedPoint = UICamera.currentCamera.ScreenToWorldPoint(v);
		// A row counts as hit when its centre lies within half a row of the click along y.
		float halfItemSize = listView.GetComponentInChildren<UIArrayListWrapped>().itemSize * 0.5f;
		Vector3 clickInLocal = listView.InverseTransformPoint(clickedPoint);

		for (int i = 0; i < listView.transform.childCount; ++i) {
			Vector3 pos = listView.transform.GetChild(i).localPosition - clickInLocal;
			if (pos.y >= -halfItemSize && pos.y <= halfItemSize) {
				// After wrapping, sibling order no longer matches data order, so the index is
				// taken from the row's position.
				selection = listView.GetComponent<UIArrayListWrapped>().IndexOf(
					listView.transform.GetChild(i));
				break;
			}
		}

		popup.SetActive(false);

		if (selection != currentSelection) {
			currentSelection = selection;
			if (onSelectionChanged != null) {
				onSelectionChanged.Invoke();
			}
			SetLabelText();
		}
	}

	private void SetLabelText() {
		UITools.SetLocalizedText(label, entries[currentSelection].id, 0);
	}

	private void OnClick() {
		if (popup.activeSelf == false) {
			popup.SetActive(true);
			UICamera.selectedObject = popup;
			listView.GetComponent<UIArrayListWrapped>().MoveTo(currentSelection);
		} else {
			popup.SetActive(false);
		}
	}

	void OnMenuPopupSelected(GameObject go, bool isSelected) {
		if (popup.activeSelf && !isSelected)
		{
			popup.SetActive(false);
		}
	}
}
