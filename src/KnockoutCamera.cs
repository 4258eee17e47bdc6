/*
 * Knockout camera that, on activation, applies its field of view and on the next LateUpdate places
 * the camera at the boxer plus targetOffset, aimed at lookTarget. Later frames only turn it toward
 * lookTarget with a lerp scaled by rotSpeed and frame time. Disabling the component stops these
 * updates.
 */
using UnityEngine;

public class KnockoutCamera : TVCamera {

	public Transform boxer;
	public Transform lookTarget;
	public float rotSpeed;
	public Vector3 targetOffset;
	public float fov;
	
	bool resetPosition;
	
	public override void ActivateCamera() {
		enabled = true;
		targetCamera.fieldOfView = fov;
		resetPosition = true;
	}

	
	public override void DisableCamera() {
		enabled = false;
	}
	
	public override void ResetPosition() {
		targetCamera.transform.position = boxer.position;
		// The offset is added to localPosition, so it is measured in the parent's space, not world
		// space.
		targetCamera.transform.localPosition += targetOffset;
		targetCamera.transform.localRotation = Quaternion.LookRotation(lookTarget.position - targetCamera.transform.position);
		resetPosition = false;
	}
	
	void LateUpdate() {
		if(lookTarget != null && boxer != null) {
			if(resetPosition) {
				ResetPosition();
			}
			else {
				Quaternion rot = Quaternion.LookRotation(lookTarget.position - targetCamera.transform.position);
				targetCamera.transform.localRotation = Quaternion.Lerp(targetCamera.transform.localRotation, rot, Time.deltaTime * rotSpeed);
			}
		}
	}
}
