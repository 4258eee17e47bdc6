/*
 * Shows the current character's running challenge count: every direct child is activated when the
 * count is above zero, with the number written to the first UILabel found under this object, and
 * deactivated otherwise.
 */
using UnityEngine;

public class ArenaPendindEventsCounter : MonoBehaviour {

    public ChallengeCategory.Type categoryType;

    public void RefreshNote()
    {
        int count = Singleton<ChallengeManager>.Instance.GetNumRunningChallenge(CharacterManager.CurrentCharacter());

        var anyRunning = count > 0;
        Show(anyRunning);
        if (anyRunning)
            GetComponentInChildren<UILabel>().text = count.ToString();
    }
    public void Show(bool activate)
    {
        for (int n = transform.childCount, i = 0; i < n; ++i)
            transform.GetChild(i).gameObject.SetActive(activate);
    }
}
