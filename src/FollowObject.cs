/*
 * Keeps a UI element over a world object: each LateUpdate, while a target is set, the target's
 * position goes through the world camera to viewport coordinates and back out through the UI
 * camera, plus an x/y offset.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour {
	
	public GameObject target;
	public Camera worldCamera;
	public Camera uiCamera;
	public Vector3 offset = Vector3.zero;
	public float delta = 0.001f;

	void Start () 
	{
		GetCameras();
	}
	
	void GetCameras() {
		// Each camera is looked up by tag when it is not assigned.
		if (!worldCamera) {
			worldCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		}
		if (!uiCamera) {
			uiCamera    = GameObject.FindGameObjectWithTag("HudCamera").GetComponent<Camera>();
		}
	}
	
	public void SyncPosition() {
		GetCameras();

		// Viewport coordinates run 0 to 1 across the screen, so mapping them through the UI camera
		// puts the element where the target appears on screen.
		Vector3 pos = worldCamera.WorldToViewportPoint(target.transform.position);
		pos = uiCamera.ViewportToWorldPoint (pos);
		pos.x += offset.x;
		pos.y += offset.y;
		// Depth comes from this object, so its layer in the UI does not change.
		pos.z = transform.position.z;
		
		transform.position = pos;
	}
	
	void LateUpdate() 
	{
		if (target != null) {
			SyncPosition();
		}
	}
}
