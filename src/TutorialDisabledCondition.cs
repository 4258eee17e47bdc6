/*
 * Allows the button when the main tutorial isn't running, or, while it runs, once IsPhaseGTE holds
 * for enableAfterPhase.
 */
using UnityEngine;

public class TutorialDisabledCondition : ButtonActiveCondtion {

	public TutorialPhase enableAfterPhase = TutorialPhase.Step20_PopupEndTutorial;

	protected override bool Condition() {
		if(SingletonMonobehavior<Tutorial>.Instance.MainTutorial.IsRunning) {
			return SingletonMonobehavior<Tutorial>.Instance.MainTutorial.IsPhaseGTE(enableAfterPhase);
		}

		return true;
	}
}
