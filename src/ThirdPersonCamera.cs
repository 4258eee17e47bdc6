/*
 * Each LateUpdate eases a tracking point toward the target and builds far and close offset
 * positions around it. It then eases a distance toward the gap between those positions, places the
 * camera along that line and faces it along the target's forward axis.
 */
using UnityEngine;

public class ThirdPersonCamera : MonoBehaviour {
	public Transform target;
	
	public Vector3 cameraOffset;
	public Vector3 cameraCloseOffset;
	public Vector3 cameraPivot;
		
	public float moveSpeed = 1f;
	public float farToCloseSpeed = 3f;
	
	private Vector3 targetSpeed;
	private float maxCameraDist = 3.0f;
	
	private Vector3 smoothPosition = Vector3.zero;
	
	void Start () 
	{
		if(target != null) 
		{
			smoothPosition = target.position;
			maxCameraDist = 3.0f;
			targetSpeed = Vector3.zero;
		}
	}

	private void ResetPosition ()
	{
		smoothPosition = target.position;
		maxCameraDist = 3.0f;
		targetSpeed = Vector3.zero;
	}

	void LateUpdate () 
	{
		if(target != null) 
		{
			// The smoothing time is moveSpeed × deltaTime, so it shrinks as frame time shrinks.
			smoothPosition = Vector3.SmoothDamp(smoothPosition, target.position, ref targetSpeed, moveSpeed * Time.deltaTime);
			
			Vector3 farPos = smoothPosition + target.InverseTransformDirection(cameraOffset);
			Vector3 closePos = smoothPosition + target.InverseTransformDirection(cameraCloseOffset);
			Vector3 closeDir = closePos - farPos;
			
			float targetDist = closeDir.magnitude;
			// Moves a deltaTime × farToCloseSpeed fraction of the gap each frame, which is 6% at
			// 0.02 s and speed 3; once it equals targetDist the camera sits exactly at farPos.
			maxCameraDist = Mathf.Lerp(maxCameraDist, targetDist, Time.deltaTime * farToCloseSpeed);
			
			
			// The camera sits beyond closePos along the close-to-far direction, scaled by the
			// eased distance. A targetDist of 0, which happens when both offsets are equal,
			// leaves it at closePos.
			transform.localPosition = targetDist > 0.0f ? (closePos) - closeDir * maxCameraDist / targetDist : closePos;
			
			transform.localRotation = Quaternion.LookRotation(target.forward);
		}
	}
}
