/*
 * Popup that shows a message and a gem price, and runs a confirm or cancel callback. SetPopupData
 * must be called before RefreshContents shows anything; RefreshContents pushes input control and
 * OnClosing pops it only when initialized, which keeps the pair balanced and clears the data on
 * close. Both buttons close the popup before invoking their callback, and either callback may be
 * null.
 */
using UnityEngine;
using System;

public class CompleteActivityDialog : MonoBehaviour
{
    public GameObject btnAction;
    public GameObject btnCancel;
    public GameObject dialogText;
    bool initialized;

    private Action mOnConfirmCallback;
    private Action mOnCancelCallback;
    private string mText;
    private VirtualCurrency.Credits mCurrency;


	// Use this for initialization
	void Start ()
    {
        UIEventListener.Get(btnAction).onClick = OnBtnAction;
        UIEventListener.Get(btnCancel).onClick = OnBtnCancel;
	}

    public void SetPopupData(string mainText, VirtualCurrency.Credits credits,  Action onConfirmCallback, Action onCancelCallback)
    {
        mText = mainText;
        mCurrency = credits;
        mOnConfirmCallback = onConfirmCallback;
        mOnCancelCallback = onCancelCallback;
        // Gates RefreshContents and the matching Pop in OnClosing.
        initialized = true;
    }
   
    void RefreshContents()
    {
        if(!initialized)
            return;

        UITools.SetLabelText(dialogText, mText, true);
        // Only the gem amount is shown on the action button; coins in the credits are not
        // displayed.
        UITools.SetLabelValue(btnAction, mCurrency.gems);

        UIManager.Instance.InputControl.Push();
    }

    void OnClosing ()
    {
        if (initialized)
        {
            UIManager.Instance.InputControl.Pop();
        }

        initialized = false;
    }

    void OnBtnAction(GameObject btn)
    {
        // The popup is closed before the confirm callback runs.
        UIManager.ClosePopup(false);

        if(mOnConfirmCallback != null)
            mOnConfirmCallback();
    }

    void OnBtnCancel(GameObject btn)
    {
        UIManager.ClosePopup(false);

        if (mOnCancelCallback != null)
            mOnCancelCallback();
    }
}
