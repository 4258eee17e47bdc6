/*
 * Shows the current boxer's new level and consumes that boxer's level-up event. The redeem button
 * sends AfterLevelUp up the parent chain so the next step can run.
 */
using UnityEngine;

public class BoxerLevelUp : MonoBehaviour {
	public UIImageButtonEx ibtnRedeem;
	public UILabel levelText;

	void RefreshContents() {
		Character boxer = CharacterManager.CurrentCharacter();
		levelText.text = boxer.level.ToString();
		GameManager.Instance.Events.ConsumeEvent(GameEvents.BoxerEvent.LEVEL_UP, boxer);
	}
	
	void Start() {
		UIEventListener.Get(ibtnRedeem.gameObject).onClick = Proceed;
	}
	
	void Proceed(GameObject btn) {	
		SendMessageUpwards("AfterLevelUp");
	}

}
