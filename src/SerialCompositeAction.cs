/*
 * Composite action that runs its children one at a time in list order and completes after the last
 * child ends; with no children it completes as soon as it starts.
 */
using System;
using UnityEngine;

/// <summary>
/// Execute child actions in order
/// </summary>
public class SerialCompositeAction : AbstractCompositeAction {
    /// <summary>
    /// Index of the running child; equals the child count once all are done.
    /// </summary>
    private int mCurrent;

    public SerialCompositeAction() {
    }

    public override void OnStart() {
        StartAction(0);
    }

    public override void OnUpdate(float dt) {
        if( mCompleted )
            return;

        mActions[mCurrent].OnUpdate(dt);
        if (mActions[mCurrent].isCompleted) {
            mActions[mCurrent].OnEnd();
            // The next child is started now but first updated on the following frame.
            StartAction(mCurrent+1);
        }
    }

    private void StartAction(int actionNum) {
        mCurrent = actionNum;
        if (mCurrent < mActions.Count)
            mActions[mCurrent].Start();
        else mCompleted = true;
    }
}
