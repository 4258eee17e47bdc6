/*
 * Moves each active, enabled collider to a fixed offset from its root node whenever SyncCollider
 * is called.
 */
using UnityEngine;

public class BoxerCollisionHandler : MonoBehaviour
{
	[System.Serializable]
	public class ColliderInfo
	{
		public Collider collider;
		public Transform rootNode;
		public Vector3 offset;
	}

	public ColliderInfo[] colliders;

	public bool managedExternally = true;

	public void SyncCollider ()
	{
		foreach( ColliderInfo ci in colliders )
		{
			if( ci.collider.gameObject.activeSelf && ci.collider.enabled ) {
				
				// The offset is in the root node's local space, so it follows that node's rotation
				// and scale as well as its position.
				ci.collider.transform.position = ci.rootNode.TransformPoint(ci.offset);
			}
		}
	}
}
