/*
 * Adds a page title from the current character's running challenge to the standard character view.
 */
using UnityEngine;

public class ChallengeOpponentView : CharacterView
{
	public override void RefreshContents()
	{
		base.RefreshContents();
		Challenge runningChallenge = Singleton<ChallengeManager>.Instance.GetRunningChallenge(CharacterManager.CurrentCharacter());
		base.GetComponent<ChallengePageTitle>().SetTitle(runningChallenge);
	}
}
