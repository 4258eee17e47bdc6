/*
 * A first-person camera that uses a head transform as its follow target and rotates each late
 * update to face that target's forward direction. Activating hides the head object and enables the
 * camera, and disabling shows the head again.
 */
using UnityEngine;

public class FirstPersonCamera : FollowPosition {
    public Transform headTarget;
    public Transform lookAt;
    public bool smoothSlerp = true;
    public float slerpSpeed = 1.0f;

	// Use this for initialization
	void Start () {
        if (targetCamera == null)
        {
            targetCamera = GetComponentInChildren<Camera>();
        }
	}
    public override void ActivateCamera()
    {
        headTarget.gameObject.SetActive(false);
        this.target = headTarget;
        targetCamera.enabled = true;
    }

    public override void DisableCamera()
    {
        headTarget.gameObject.SetActive(true);
        targetCamera.enabled = false;
    }

    public override void ResetPosition()
    {
        transform.rotation = Quaternion.LookRotation(target.forward, Vector3.up);
    }
	
	// Update is called once per frame
	protected override void LateUpdate () {
        base.LateUpdate();

        if (targetCamera == null || !targetCamera.enabled) { return; }

        // Only the target's forward is used, with world up, so head roll never tilts the camera.
        Quaternion qTarget = Quaternion.LookRotation(target.forward, Vector3.up);
        if (smoothSlerp)
        {
            // The fraction is deltaTime times slerpSpeed, for example about 0.016 at 60 fps with
            // speed 1, so rotation eases in rather than snapping.
            transform.rotation = Quaternion.Slerp(transform.localRotation, qTarget, Time.deltaTime * slerpSpeed);
        } 
        else
        {
            transform.rotation = qTarget;
        }
	}
}
