/*
 * Moves this object onto target's position at Start, then each LateUpdate either snaps or eases
 * there with SmoothDamp.
 */
using UnityEngine;

public class FollowPosition : TVCamera {

	public Transform target;
	public bool snap = false;
	public float smoothSpeed;
	
	/// <summary>
	/// Velocity that SmoothDamp carries between frames; it must persist across calls.
	/// </summary>
	private Vector3 targetSpeed;
	// Use this for initialization
	void Start () {
		transform.position = target.position;
		targetSpeed = Vector3.zero;
	}

	protected virtual void LateUpdate () {
		if (snap)
		{
			transform.position = target.position;
		}
		else
			transform.position = Vector3.SmoothDamp(transform.position, target.position, ref targetSpeed, smoothSpeed*Time.deltaTime);

	}
}
