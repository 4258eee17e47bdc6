/*
 * Counts down to an end time measured against ChallengeClient.Now, shows the remaining seconds on
 * a label, and disables itself when the time runs out.
 */
using System;
public class SyncroTimer : UnityEngine.MonoBehaviour
{
    public UILabel timerText;
    public System.Action OnTimerComplete = null;

    DateTime endDate;
    int remainingSeconds;
    int lastTime;

    public void StartTimer(DateTime endTime)
    {
        endDate = endTime;
        remainingSeconds = DateTimeUtils.CeilDeltaSeconds(endDate, ChallengeClient.Now);
        UITools.SetLabelTime(timerText, remainingSeconds);
        // Enabling the component is what lets Update run.
        enabled = true;
    }

    void Update()
    {
        remainingSeconds = DateTimeUtils.CeilDeltaSeconds(endDate, ChallengeClient.Now);

        if (remainingSeconds >= 0)
        {
            // The label is rewritten only when the shown time changes.
            if (TimerHelper.CheckTimeChanged(lastTime, remainingSeconds))
            {
                UITools.SetLabelTime(timerText, remainingSeconds);
                lastTime = remainingSeconds;
            }
        }
        else
        {
            // Once the time has passed, the label shows zero, the component disables itself and
            // OnTimerComplete fires. Because Update then stops running, it fires once.
            UITools.SetLabelTime(timerText, 0);
            enabled = false;
            if (OnTimerComplete != null)
                OnTimerComplete();
        }
    }

    public void Stop()
    {
        enabled = false;
    }

    /// <summary>
    /// Only clears the end time and the count; the component keeps whatever enabled state it had.
    /// </summary>
    public void Reset()
    {
        endDate = DateTime.MinValue;
        remainingSeconds = 0;
    }
}
