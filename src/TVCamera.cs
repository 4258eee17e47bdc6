using UnityEngine;

/// <summary>
/// Base of the fight's broadcast cameras: CameraManager switches between them by child name,
/// disabling the previous one, then activating and resetting the new one.
/// </summary>
public abstract class TVCamera : MonoBehaviour {

	public Camera targetCamera;

	public virtual void ActivateCamera() {
		targetCamera.enabled = true;
	}

	public virtual void DisableCamera() {
		targetCamera.enabled = false;
	}

	public virtual void ResetPosition() {
	}
}
