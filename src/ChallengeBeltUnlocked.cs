/*
 * Shows the player's last achieved belt. RefreshContents sets the belt icon and localized text,
 * then consumes the BELT_EARNED event. Start wires the redeem button and shows the tutor text.
 * Proceed broadcasts the belts-changed event and asks parents to run AfterBeltUnlocked.
 */
using UnityEngine;

public class ChallengeBeltUnlocked : MonoBehaviour {
  public UIImageButtonEx  ibtnRedeem;
  public UILabel          mainText;

  void RefreshContents() {
    var player = CharacterManager.CurrentCharacter();
    var belt = player.career.belts.LastAchieved();
    UITools.ChangeSpriteAtPath(transform, "img_belt", belt.icon, true);
    var beltName = TextManager.GetText(belt.id);
    UITools.SetLocalizedFormattedText(mainText, "TXT_belt_unlocked", beltName);
    GameManager.Instance.Events.ConsumeEvent(GameEvents.BoxerEvent.BELT_EARNED, player);
  }

  void Start () {
    UIEventListener.Get(ibtnRedeem.gameObject).onClick =
      new UIEventListener.VoidDelegate(Proceed);
    Tutorial.Instance.ShowTutor(TextManager.GetText("TXT_BeltWon"), null, null);
  }

  /// <summary>
  /// Notifies listeners of the belt change before handing control upward.
  /// </summary>
  void Proceed(GameObject btn) {
    EventPublisher.Instance.notifyEvent(GameEvent.CHARACTER_BELTS_CHANGED);
    SendMessageUpwards("AfterBeltUnlocked");
  }
}
