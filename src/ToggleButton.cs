/*
 * Two-state checkbox whose state is simply which of the checkOn and checkOff children is active. A
 * press flips it and then calls onCheckStatusChanged, while Set changes it without the callback.
 */
using System;
using UnityEngine;

public class ToggleButton : MonoBehaviour
{

    public Action onCheckStatusChanged;

    public bool isChecked()
    {
        return transform.FindChild("checkOn").gameObject.activeSelf;
    }

    public void Set(bool state) {
        UpdateState(state);
    }

    private void UpdateState(bool check)
    {
        if (check)
        {
            UITools.SetActive(transform, "checkOn", true);
            UITools.SetActive(transform, "checkOff", false);
        }
        else
        {
            UITools.SetActive(transform, "checkOff", true);
            UITools.SetActive(transform, "checkOn", false);
        }
    }

	void OnPress (bool pressed) {
		// Only the press down toggles; the release is ignored.
		if (pressed) {
			UpdateState(!isChecked());
			if(onCheckStatusChanged != null) {
				onCheckStatusChanged();
			}
		}
	}
}
