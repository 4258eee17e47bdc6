/*
 * Shows a badge for one character counting completed trainings plus running challenges, each only
 * when its flag is set; the first sprite and label under activityObject show only when the sum is
 * nonzero.
 */
using UnityEngine;

public class ActivitiesBubble : MonoBehaviour
{
    public GameObject activityObject;
    public bool countTrainings = true;
    public bool countChallenges = true;

    public void RefreshData(Character character)
    {
        // Skipped while inactive in the hierarchy, so the badge keeps whatever state it last had.
        if (!gameObject.activeInHierarchy)
            return;
        if (activityObject == null)
            activityObject = gameObject;

        bool hasNotes;
        int numNotes = 0;

        ChallengeManager cMan = Singleton<ChallengeManager>.Instance;
        TrainingManager tMan = Singleton<TrainingManager>.Instance;

        if (countTrainings)
            numNotes = tMan.GetCompletedCount(task => task.character == character);
        if (countChallenges)
        {
            int cs = cMan.GetNumRunningChallenge(character);
            // A zero or negative challenge count adds nothing.
            if (cs > 0)
                numNotes += cs;
        }
        hasNotes = numNotes>0;

        activityObject.GetComponentInChildren<UISprite>().enabled = hasNotes;
        activityObject.GetComponentInChildren<UILabel>().enabled = hasNotes;
        if (hasNotes)
            activityObject.GetComponentInChildren<UILabel>().text = numNotes.ToString();
    }
}
