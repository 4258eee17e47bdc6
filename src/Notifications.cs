/*
 * Base for badges that show a count from ActivateNote. The sprite and label are shown only when
 * the count is above zero, the tutorial is completed and the component is enabled. The count is
 * reread on Start, on re-enabling after Start, and when the menu bar is shown.
 */
using UnityEngine;

public abstract class Notifications : MonoBehaviour {

	private bool started;
	private bool showNote;

	protected abstract int ActivateNote();

	private void OnEnable() {
		if(started)
			RefreshNote();
	}

	void Start() {
		started = true;
		showNote = false;
		OnStart();
		RefreshNote();
	}

	protected virtual void OnStart() { }

	public void OnMenuBarShown(bool active) {
		if(active)
			RefreshNote();
	}

	public virtual void Toggle(bool activated) {
		// Enabling a disabled component also triggers OnEnable, which refreshes the count.
		enabled = activated;
		Show();
	}

	public void RefreshNote () {
		if(!gameObject.activeInHierarchy)
			return;

		int noteValue = ActivateNote();
		showNote = noteValue > 0 && Singleton<PlayerData>.Instance.Tutorial.Completed;

		if(showNote)
			GetComponentInChildren<UILabel>().text = noteValue.ToString();

		Show();
	}

	protected void Show() {
		if(!gameObject.activeInHierarchy)
			return;

		GetComponentInChildren<UISprite>().enabled = enabled && showNote;
		GetComponentInChildren<UILabel>().enabled = enabled && showNote;
	}
}
