using System;
using UnityEngine;

/// <summary>
/// Strip of tab buttons; each tab's id is its object's name (a category, a weight class...). A tap
/// selects the tab; a change of selection calls tabEventDelegate(old, false) then (new, true). The
/// selection is null until Start picks tabDefault (or the first enabled tab). A selected tab shows
/// its button toggled on; a disabled tab's button is disabled.
/// </summary>
public class TabBar : MonoBehaviour
{
	public GameObject[] tabs = new GameObject[0];
	public string tabDefault;
	public Action<string, bool> tabEventDelegate;

	string mSelection;

	public string selection { get { return mSelection; } }

	void Start()
	{
		foreach (GameObject tab in tabs) {
			UIEventListener.Get(tab).onClick += go => ActivateTabByName(go.name);
		}
		if (mSelection == null) {
			ResetBarState();
		}
	}

	public void SetCurrentSelection(string tab)
	{
		ActivateTabByName(tab);
	}

	public void ActivateTabByName(string tab)
	{
		if (tab == null || tab == mSelection) {
			return;
		}
		string old = mSelection;
		mSelection = tab;
		foreach (GameObject t in tabs) {
			UIImageButtonEx button = t.GetComponent<UIImageButtonEx>();
			if (button != null && button.isEnabled) {
				button.SetToggleState(t.name == tab);
			}
		}
		if (tabEventDelegate != null) {
			if (old != null) {
				tabEventDelegate(old, false);
			}
			tabEventDelegate(tab, true);
		}
	}

	/// <summary>
	/// Enables the tabs isEnabled accepts and disables the others; with selectEnabled a selection
	/// that got disabled moves to the first enabled tab.
	/// </summary>
	public void EnableTabs(Func<string, bool> isEnabled, bool selectEnabled)
	{
		string first = null;
		foreach (GameObject t in tabs) {
			bool on = isEnabled(t.name);
			SetTabEnabled(t, on);
			if (on && first == null) {
				first = t.name;
			}
		}
		if (selectEnabled && (mSelection == null || !isEnabled(mSelection))) {
			ActivateTabByName(first);
		}
	}

	/// <summary>Enables every tab and goes back to the default one.</summary>
	public void ResetBarState()
	{
		foreach (GameObject t in tabs) {
			SetTabEnabled(t, true);
		}
		ActivateTabByName(string.IsNullOrEmpty(tabDefault) && tabs.Length > 0 ? tabs[0].name : tabDefault);
	}

	void SetTabEnabled(GameObject tab, bool on)
	{
		UIImageButtonEx button = tab.GetComponent<UIImageButtonEx>();
		if (button != null) {
			button.isEnabled = on;
			if (on) {
				button.SetToggleState(tab.name == mSelection);
			}
		}
	}
}
