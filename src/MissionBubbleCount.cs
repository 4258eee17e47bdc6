/*
 * Shows a badge with the number of missions waiting to be redeemed. It hides the badge when there
 * are none, or while the main tutorial is running and has not yet reached the reward step. The
 * count is refreshed on Start, on each later OnEnable, and on an OnMenuBarShown message with
 * active set.
 */
using UnityEngine;

public class MissionBubbleCount : MonoBehaviour
{
    /// <summary>
    /// Keeps OnEnable from refreshing before Start, which runs after the first OnEnable.
    /// </summary>
    bool started = false;

    void UpdateMissionCompletedCounter()
    {
        if (enabled && gameObject.activeInHierarchy)
        {
            // If the MissionManager instance is null, the count is treated as zero and the badge
            // is hidden.
            int numMissions = (Singleton<MissionManager>.Instance != null) ? Singleton<MissionManager>.Instance.GetNumMissionToRedeem() : 0;

            bool isVisible = (numMissions > 0) && (!SingletonMonobehavior<Tutorial>.Instance.MainTutorial.IsRunning || SingletonMonobehavior<Tutorial>.Instance.MainTutorial.IsPhaseGTE(TutorialPhase.Step16_Reward));
            
            if (isVisible)
            {
                GetComponentInChildren<UISprite>().enabled = true;
                GetComponentInChildren<UILabel>().enabled = true;
                GetComponentInChildren<UILabel>().text = numMissions.ToString();
            }
            else
            {
                GetComponentInChildren<UISprite>().enabled = false;
                GetComponentInChildren<UILabel>().enabled = false;
            }
        }
    }

    void OnEnable()
    {
        if (started)
        {
            UpdateMissionCompletedCounter();
        }
    }

    void Start()
    {
        started = true;
        UpdateMissionCompletedCounter();
    }

    /// <summary>
    /// MenuBar broadcasts this whenever a screen opens, so missions completed or redeemed in the
    /// session show without a reboot.
    /// </summary>
    void OnMenuBarShown(bool active)
    {
        if (active && started)
        {
            UpdateMissionCompletedCounter();
        }
    }

}
