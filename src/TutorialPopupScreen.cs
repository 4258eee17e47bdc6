/*
 * Holds the text and callbacks set before the popup opens; RefreshContents pushes the dark
 * overlay, shows the text and runs onOpen, and OnClosing pops it, runs onClose and clears both
 * callbacks so each fires once per opening.
 */
using UnityEngine;
using System;

public class TutorialPopupScreen : MonoBehaviour
{
	public UILabel tutorialText;
	private String text;
	private Action onOpen;
	private Action onClose;

	public void SetText(String t)
	{
		text = t;
	}

	public void SetDelegates(Action tutorOpenedDelegate, Action tutorClosedDelegate)
	{
		onOpen = tutorOpenedDelegate;
		onClose = tutorClosedDelegate;
	}

	public void RefreshContents()
	{
		UIManager.Instance.BlackEffect.Push();
		UITools.SetLabelText(tutorialText, text, true);
        if (onOpen != null) {
            onOpen();
        }
	}

	public void OnClosing()
	{
		UIManager.Instance.BlackEffect.Pop();
		if (onClose != null) {
			onClose();
		}
		onClose = null;
		onOpen = null;
	}

	private void OnClick()
	{
		UIManager.CloseView(gameObject);
	}
}
