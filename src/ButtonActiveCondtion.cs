using UnityEngine;

/// <summary>
/// Base of the conditions that gate a menu button: every frame Condition() is checked; while it is
/// false the button looks disabled and its ActivateScreen ignores taps, and a tap shows
/// GetTipMessage() (null or empty: no tip).
/// </summary>
public abstract class ButtonActiveCondtion : MonoBehaviour
{
	int state = -1;

	protected abstract bool Condition();

	protected virtual string GetTipMessage()
	{
		return null;
	}

	void Update()
	{
		bool active = Condition();
		if (state == (active ? 1 : 0)) {
			return;
		}
		state = active ? 1 : 0;
		ActivateScreen screen = GetComponent<ActivateScreen>();
		if (screen != null) {
			screen.enabled = active;
		}
		UIImageButtonEx button = GetComponent<UIImageButtonEx>();
		if (button != null) {
			if (active) {
				button.SetNormal();
			} else {
				button.SetDisabled();
			}
		}
	}

	void OnClick()
	{
		if (state != 0) {
			return;
		}
		string tip = GetTipMessage();
		if (!string.IsNullOrEmpty(tip)) {
			UIManager.ShowAlert(tip, null, "OnDialogClosed");
		}
	}
}
