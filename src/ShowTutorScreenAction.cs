/*
 * Queued game-event action that fills the tutorial popup with text, hands it open and close
 * callbacks, and opens it after a delay. Execute marks the dialog as shown and the popup's close
 * callback clears that mark, which is what IsCompleted waits for, so the action stays pending from
 * Execute until the popup reports closing. Custom text wins over the localized text looked up by
 * the tutor enum's name.
 */
using UnityEngine;
using System;

internal class ShowTutorScreenAction : GameEventAction
{
    /// <summary>
    /// Nullable so the plain-text constructor can leave it unset; when null, no shown flag is
    /// recorded and no localized lookup happens.
    /// </summary>
    private TutorText? mTutorText;
    private String mCustomText;
    private Action mTutorClosed;
    private Action mTutorOpened;

    private bool mSetHelpFlag;
    /// <summary>
    /// -1 means no custom delay, so Execute falls back to the trigger's popupDelay; SetDelay(0)
    /// still counts as custom because the test is greater than -1.
    /// </summary>
    private float mCustomDelay;

    private bool mDialogShown;

    public ShowTutorScreenAction(String text, Action tutorOpened, Action tutorClosed)
    {
        mTutorText = null;
        mCustomText = text;
        mTutorClosed = tutorClosed;
        mTutorOpened = tutorOpened;
        mSetHelpFlag = false;
        mCustomDelay = -1f;
    }

    public ShowTutorScreenAction(TutorText tutorTex, Action tutorOpened, Action tutorClosed, bool setFlag = true)
    {
        mTutorText = tutorTex;
        mCustomText = null;
        mTutorClosed = tutorClosed;
        mTutorOpened = tutorOpened;
        mSetHelpFlag = setFlag;
        mCustomDelay = -1f;
    }

    public ShowTutorScreenAction(TutorText tutorTex, String customText, Action tutorOpened, Action tutorClosed, bool setFlag = true)
    {
        mTutorText = tutorTex;
        mCustomText = customText;
        mTutorClosed = tutorClosed;
        mTutorOpened = tutorOpened;
        mSetHelpFlag = setFlag;
        mCustomDelay = -1f;
    }

    public void SetDelay(float delay)
    {
        mCustomDelay = delay;
    }

    public override void Execute(GameEventsTrigger ge)
    {
        Tutorial tut = Tutorial.Instance;
        TutorialPopupScreen popup = tut.tutorPopup.GetComponent<TutorialPopupScreen>();
        if (mTutorText.HasValue && mSetHelpFlag) {
            tut.tutorialStatus.SetTutorShown(mTutorText.Value);
        }
        if (mCustomText != null) {
            popup.SetText(mCustomText);
        } else if (mTutorText.HasValue) {
            popup.SetText(TextManager.GetText(mTutorText.Value.ToString()));
        }
        popup.SetDelegates(OnTutorOpened, OnTutorClosed);
        if (mCustomDelay > -1.0f) {
            UIManager.ShowViewWithDelay(tut.tutorPopup, UIManager.OpenMode.View, mCustomDelay);
        } else {
            UIManager.ShowViewWithDelay(tut.tutorPopup, UIManager.OpenMode.View, ge.popupDelay);
        }
        mDialogShown = true;
    }
    /// <summary>
    /// True both before Execute has run and after OnTutorClosed clears the flag.
    /// </summary>
    public override bool IsCompleted()
    {
        return mDialogShown == false;
    }

    private void OnTutorClosed()
    {
        if (mTutorClosed != null) {
            mTutorClosed();
        }
        mDialogShown = false;
    }

    private void OnTutorOpened()
    {
        if (mTutorOpened != null) {
            mTutorOpened();
        }
        if (!Tutorial.Instance.TutorialInProgress) {
            Tutorial.Instance.tutorialStatus.SyncHelpStatus();
        }
    }
}
