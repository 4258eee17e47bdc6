/*
 * Shows the new-challenge title with the current character's level. Confirming consumes that
 * character's NEW_CHALLENGES event and tells a parent through ChallengePresentationShown, which
 * must have a receiver.
 */
using UnityEngine;

public class ChallengeNewChallengeLevel : MonoBehaviour
{
	public UILabel title;

	public UILabel level;

	private void RefreshContents()
	{
		UITools.SetLocalizedText(this.title, "TXT_new_challenge_title", TextAlignment.Left);
		UITools.SetLocalizedFormattedText(this.level, "TXT_new_challenge_level", new object[]
		{
			CharacterManager.CurrentCharacter().level
		});
	}

	private void OnConfirm(GameObject go)
	{
		GameManager.Instance.Events.ConsumeEvent(GameEvents.BoxerEvent.NEW_CHALLENGES, CharacterManager.CurrentCharacter());
		base.SendMessageUpwards("ChallengePresentationShown", SendMessageOptions.RequireReceiver);
	}
}
