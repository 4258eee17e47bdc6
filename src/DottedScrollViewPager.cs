/*
 * Shows one dot per page of a scrollable list and moves a highlight dot onto the dot of the page
 * currently scrolled to. Start finds the highlight sprite and the dot grid among the children and
 * picks the list source, preferring the wrapped list over the ListView. OnContentsChanged
 * recomputes the page count through SetupNumPages, then shows, hides and centres the dots. A
 * change reported too early is remembered in contentChanged and replayed by Start or the next
 * Update. Each frame Update maps the scroll position to a page and moves the highlight only when
 * that page changes.
 */
using UnityEngine;

public class DottedScrollViewPager : MonoBehaviour {

	public float pageSize;
	public UIDraggablePanel dragPanel;
	public UIArrayListWrapped wrapped;
	public ListView listView;

	bool started = false;
	IDynamicList dynamicList;

	protected bool contentChanged = false;
	protected int numPages;
	protected UISprite currentPageDot;
	protected UIGrid dotGrid;
	protected int currentPage;

	void Start () {
		currentPageDot = transform.FindChild ("img_pageCurrent").GetComponent<UISprite>();
		dotGrid = GetComponentInChildren<UIGrid>();
		numPages = 0;
		// -1 matches no page, so the first Update with more than one page always places the
		// highlight dot.
		currentPage = -1;
		started = true;
		if (wrapped != null)
			dynamicList = wrapped;
		else if(listView != null)
			dynamicList = listView;
		else
			dynamicList = null;
		if (contentChanged) {
			OnContentsChanged ();
		}
	}
	public void OnContentsChanged() {
		// dotGrid and currentPageDot exist only after Start, and SetupNumPages reads dragPanel, so
		// the change waits until both are available.
		if (!started || dragPanel == null) {
			contentChanged = true;
			return;
		}
		// Fails only with no list source and no grid under the panel; the dots are then hidden.
		if (!SetupNumPages ()) {
			dotGrid.gameObject.SetActive (false);
			currentPageDot.gameObject.SetActive (false);
			return;
		}
		else if (numPages > 1) {
			dotGrid.gameObject.SetActive (true);
			currentPageDot.gameObject.SetActive (true);
			dotGrid.gameObject.SetActive (true);
			currentPageDot.gameObject.SetActive (true);
			for (int i = 0; i < numPages; i++) 
				dotGrid.transform.GetChild (i).gameObject.SetActive (true);
			for (int i = numPages; i < dotGrid.transform.childCount; i++) 
				dotGrid.transform.GetChild (i).gameObject.SetActive (false);
			dotGrid.Reposition ();
			Vector3 gridPos = dotGrid.transform.localPosition;
			// Centres the row of visible dots: 5 pages with a cell width of 20 put the grid at x =
			// -floor(20 * 4 * 0.5) = -40.
			gridPos.x = -Mathf.Floor ((dotGrid.cellWidth * (numPages - 1)) * 0.5f);
			dotGrid.transform.localPosition = gridPos;
		} else {
			dotGrid.gameObject.SetActive (false);
			currentPageDot.gameObject.SetActive (false);
		}
		currentPage = -1;
		contentChanged = false;
	}
	protected bool SetupNumPages() {
		float totalSize;
		if (dynamicList != null) {
			// With a list source, one element is one page: 7 elements of 300 give totalSize 2100
			// and 7 pages.
			pageSize = dynamicList.elementSize ();
			totalSize = dynamicList.elementSize () * dynamicList.numElements ();
		} else {
			UIGrid panelGrid = dragPanel.GetComponentInChildren<UIGrid>();
			if (panelGrid == null)
				return false;
			pageSize = panelGrid.cellWidth;
			totalSize = dragPanel.bounds.max.x - dragPanel.bounds.min.x;
		}
		if (pageSize < 1f)
			pageSize = dragPanel.panel.clipRange.z;
		numPages = Mathf.CeilToInt(totalSize / pageSize);
		// The page count is capped at the number of dot children and the pages are widened to fit:
		// 12 pages over 10 dots gives pageSize = totalSize / 10.
		if (numPages > dotGrid.transform.childCount) {
			numPages = dotGrid.transform.childCount;
			pageSize = (totalSize/(float)numPages);
		}
		return true;
	}
	int GetCurrentPage() {
		Vector2 scrollPos = dragPanel.GetScrollPos ();
		scrollPos.x /= pageSize;
		// Rounds to the nearest page: with pageSize 100, a scroll of 149 gives page 1 and 151
		// gives page 2, clamped to the last page.
		return Mathf.Clamp(Mathf.FloorToInt(scrollPos.x + 0.5f), 0, numPages - 1);
	}
	void Update () {
		if (contentChanged) {
			OnContentsChanged ();
		}
		if (numPages <= 1) {
		} else {
			int newPage = GetCurrentPage ();
			if (currentPage != newPage) {
				currentPage = newPage;
				currentPageDot.transform.localPosition = dotGrid.transform.GetChild(newPage).localPosition + dotGrid.transform.localPosition;
			}
		}
	}
}
