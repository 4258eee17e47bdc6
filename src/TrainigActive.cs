/*
 * Allows the button only after the tutorial is completed and while the current character has no
 * running challenge. The tip text is returned only after the tutorial; otherwise it is null.
 */
using UnityEngine;

public class TrainigActive : ButtonActiveCondtion {
	protected override bool Condition () {
		if(!Singleton<PlayerData>.Instance.Tutorial.Completed)
			return false;

		return !Singleton<ChallengeManager>.Instance.HasRunningChallenge(CharacterManager.CurrentCharacter());
	}

	protected override string GetTipMessage () {
		if(Singleton<PlayerData>.Instance.Tutorial.Completed)
			return TextManager.GetText("TXT_training_disabled");
		else
			return null;
	}
}
