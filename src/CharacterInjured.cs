/*
 * Each frame, while the item's data is marked injured, rechecks the character's injury and shows
 * the formatted time left until InjuryRecovery; once the character has healed, it refreshes the
 * item and hides this object.
 */
using UnityEngine;

public class CharacterInjured : MonoBehaviour
{
  public GameObject item;
  public UILabel timerText;
  
  void Update() {
    CharacterSelectionItem behaviour = item.GetComponent<CharacterSelectionItem>();
    if (behaviour.data != null && behaviour.data.injured) {
      behaviour.data.injured = behaviour.data.character.Injured;
      if(behaviour.data.injured) {
        string timeText = TimerHelper.FormatTime(
          DateTimeUtils.CeilDeltaSeconds(behaviour.data.character.InjuryRecovery, ChallengeClient.Now)
        );
        timerText.text = timeText;
      } else {
        behaviour.RefreshState();
        gameObject.SetActive(false);
      }
    }
  }
}
