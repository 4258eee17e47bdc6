/*
 * Opens an unlock popup and counts as completed only once IsCompleted has seen the popup active
 * and later inactive; Execute resets that seen flag.
 */
using UnityEngine;

internal class ShowUnlockScreenAction : GameEventAction
{
    public GameObject mPopup;
    private bool mShown;

    public ShowUnlockScreenAction(GameObject popup)
    {
        mPopup = popup;
    }

    public override void Execute(GameEventsTrigger ge)
    {
        UIManager.ShowPopup(mPopup);
        mShown = false;
    }

    public override bool IsCompleted()
    {
        if (!mShown) {
            mShown = mPopup.activeSelf;
        }
        return mShown && !mPopup.activeSelf;
    }
}
