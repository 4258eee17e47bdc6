using UnityEngine;

/// <summary>
/// Bottom tab bar under the UI root (UIManager.GetMenuBar). Each tab is a child named "tab_..."
/// carrying a UIImageButtonEx and an ActivateScreen that opens its panel. It listens for opened
/// screens so its notification badges refresh (Notifications.OnMenuBarShown).
/// </summary>
public class MenuBar : MonoBehaviour
{
	void Start()
	{
		UIManager.Instance.AddEvenListener(gameObject);
	}

	/// <summary>
	/// Tutorial mode disables every tab; the tutorial then enables the one it points at. Leaving
	/// it enables them all.
	/// </summary>
	public void SetTutorialMode(bool on)
	{
		foreach (UIImageButtonEx tab in GetComponentsInChildren<UIImageButtonEx>(true))
			tab.isEnabled = !on;
	}

	public void EnableTab(string tabName, bool enable)
	{
		transform.Find(tabName).GetComponent<UIImageButtonEx>().isEnabled = enable;
	}

	/// <summary>
	/// Opens the tab's panel as if it had been pressed.
	/// </summary>
	public void ActivateTab(string tabName)
	{
		transform.Find(tabName).GetComponent<ActivateScreen>().Activate();
	}

	void OnPanelOpened(GameObject view)
	{
		gameObject.BroadcastMessage("OnMenuBarShown", true, SendMessageOptions.DontRequireReceiver);
	}
}
