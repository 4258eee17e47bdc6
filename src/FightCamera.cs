/*
 * Frames two boxers like a broadcast camera each LateUpdate while its camera is enabled. It takes
 * the midpoint between mainTarget and sparring, shifted by centerOffset, and sets the camera along
 * a side or inline axis at a distance chosen by distanceMode. A height tier follows from that
 * distance, and position, height and rotation ease toward their goals. ResetPosition makes the
 * next frame snap instead.
 */
using UnityEngine;

public class FightCamera : TVCamera {
	
	public Transform mainTarget;
	public Transform sparring;
	
	public float cameraTransVel;
	public float cameraRotationVel;

	public float cameraHeightFar;
	public float cameraHeightMiddle;
	public float cameraHeightNear;

	public float cameraDistFar;
	public float cameraDistMiddle;
	public float cameraDistNear;
	
	public float cameraHeightLerpVel;
	
	public float centerOffset;
	public float upOffset;
	/// <summary>
	/// invert measures the midpoint from sparring instead and negates the placement axis, putting
	/// the camera on the opposite side.
	/// </summary>
	public bool invert;
	public bool lateral;
	
	public enum DistanceMode {NEAR, MEDIUM, FAR, AUTO};

	// Control the distance of the camera to the center
	public float minCameraDist = 10;
	public DistanceMode distanceMode = DistanceMode.AUTO;
	
	// Control the onset of the camera towards where the camera is looking
	public Vector3 lookAtOffset = Vector3.zero;
	
	
	// Look at on the pair center

	
	private Vector3 lookAt = Vector3.zero;
	
	/// <summary>
	/// Raised by ResetPosition and consumed by the next LateUpdate, which then snaps position,
	/// rotation and height instead of easing.
	/// </summary>
	bool resetPosition;
	bool resetHeight;
	
	public void Start() {
		invert = false;
		resetPosition = false;
		lateral = true;
		// Falls back to a child Camera when none is assigned.
		if (!targetCamera) {
			targetCamera = GetComponentInChildren<Camera>();
		}
	}
	
	
	public override void ResetPosition() {
		resetPosition = true;
		resetHeight = true;
	}
	
	public override void ActivateCamera() {
		targetCamera.enabled = true;
	}
	
	public override void DisableCamera() {
		targetCamera.enabled = false;
	}
	
	// Update is called once per frame
	public void LateUpdate () {
		
		if (targetCamera == null || !targetCamera.enabled) return;
		
		Vector3 axis = Vector3.zero;
		Vector3 center = Vector3.zero;
		
		Vector3 lateralAxis;
		
		if (!invert) {
			axis = sparring.position - mainTarget.position;		
			Vector3 axisNorm = axis.normalized;
			
			// Half the separation plus centerOffset; boxers 4 apart with centerOffset 0.5 put
			// center 2.5 from the first boxer.
			float distance = axis.magnitude / 2f + centerOffset; 
			center = mainTarget.position + axisNorm * distance;
			
			// Crossing with up gives a horizontal direction perpendicular to the boxers' line for
			// a side view; with lateral off the camera sits on the line itself, out past the
			// second boxer.
			Vector3 crossAxis = Vector3.Cross(axisNorm, Vector3.up);
			
			if(lateral) lateralAxis = crossAxis;
			else lateralAxis = axisNorm;

		}
		else {
			axis = mainTarget.position - sparring.position;		
			Vector3 axisNorm = axis.normalized;
			
			float distance = axis.magnitude / 2f + centerOffset; 
			center = sparring.position + axisNorm * distance;
			
			Vector3 crossAxis = Vector3.Cross(axisNorm, Vector3.up);
			
			if(lateral) lateralAxis = -crossAxis;
			else lateralAxis = -axisNorm;
		}

		float dist = axis.magnitude;
		
		float finalDist;
		switch (distanceMode)
		{
		case DistanceMode.FAR:
			finalDist = cameraDistFar;
			break;
		case DistanceMode.MEDIUM:
			finalDist = cameraDistMiddle;
			break;
		case DistanceMode.NEAR:
			finalDist = cameraDistNear;
			break;
		case DistanceMode.AUTO:
		default:
			// AUTO follows the separation but never closer than minCameraDist; separation 6 with
			// minimum 10 gives 10.
			finalDist = Mathf.Max(dist, minCameraDist);
			break;
		}
		
		float finalHeight;
		
		// The tier uses the distance before the field-of-view correction; with near 5 and middle
		// 10, a distance of 8 picks cameraHeightMiddle.
		if(finalDist <= cameraDistNear)
			finalHeight = cameraHeightNear;
		else if(finalDist <= cameraDistMiddle)
			finalHeight = cameraHeightMiddle;
		else
			finalHeight = cameraHeightFar;
		
		
		if (resetHeight)
		{
			upOffset = finalHeight;
			resetHeight = false;
		}
		else
			upOffset = Mathf.Lerp(upOffset, finalHeight, Time.deltaTime * cameraHeightLerpVel);
		
		
		// Calculate correction due the angle simulated in the aspect ratio
		float newAngle = Mathf.Tan(Mathf.Deg2Rad * targetCamera.fieldOfView);
		
		// Distance is divided by tan(fov) of targetCamera: fov 45 leaves it
		// unchanged, fov 30 multiplies it by about 1.73.
		finalDist /= newAngle;
		
		Vector3 pos = center + lateralAxis * finalDist;		
		pos.y += upOffset;
		
		// lookAtOffset x shifts along the boxers' line, z along the placement axis and y
		// vertically; subtracting pos turns the point into a direction for LookRotation.
		lookAt = center + axis.normalized * lookAtOffset.x + lateralAxis * lookAtOffset.z;		
		lookAt.y += lookAtOffset.y;		
		lookAt -= pos;
		
		if(!resetPosition) {
			// Lerp clamps its factor, so a speed times deltaTime of 1 or more jumps straight to
			// the goal.
			transform.position = Vector3.Lerp(transform.position, pos, cameraTransVel * Time.deltaTime);
			
			Quaternion newCameraRotation = Quaternion.LookRotation(lookAt);
			transform.rotation = Quaternion.Slerp(transform.rotation, newCameraRotation, cameraRotationVel * Time.deltaTime);
		}
		else
		{
			transform.position = pos;
			transform.rotation = Quaternion.LookRotation(lookAt);
			resetPosition = false;
		}
	}
}
