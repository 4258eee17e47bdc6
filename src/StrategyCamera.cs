using UnityEngine;

/// <summary>
/// The configurable fight camera used during rounds. SetKoTarget frames the given boxer as the
/// main target; the usual pair comes back the next time the camera is activated.
/// </summary>
public class StrategyCamera : ConfigurableBoxingCamera {

	Transform savedMain, savedSparring;

	public void SetKoTarget(BoxerGameController boxer) {
		if (savedMain == null) {
			savedMain = mainTarget;
			savedSparring = sparring;
		}
		mainTarget = boxer.transform;
		sparring = boxer.boxerOpponent.transform;
		ResetPosition();
	}

	public override void ActivateCamera() {
		if (savedMain != null) {
			mainTarget = savedMain;
			sparring = savedSparring;
			savedMain = null;
		}
		base.ActivateCamera();
	}
}
