/*
 * Turns a head node toward an opponent's head target, covering only part of the remaining rotation
 * on each LateUpdateFunction call.
 */
using UnityEngine;

public class BoxerHeadAlignment : MonoBehaviour {
		
	public Transform opponentHeadTarget;
	public Transform headNode;
	
	public float headRotSpeed = 0.15f;
	
	public void LateUpdateFunction () {
		
		if( opponentHeadTarget != null && headNode != null)
		{
			Vector3 directionToLook = (opponentHeadTarget.position - headNode.position).normalized;
			// Using this object's up as the up hint keeps the head upright relative to the body.
			Quaternion lookRotation = Quaternion.LookRotation (directionToLook, transform.up);
			
			// With headRotSpeed 0.15, each call closes 15% of the remaining angle, so the head
			// eases into place rather than snapping.
			headNode.rotation = Quaternion.Slerp(headNode.rotation, lookRotation, headRotSpeed);
		}
	}
}
