/*
 * Forwards glove trigger enter and exit events to every component under receiver; nothing is sent
 * while receiver is unset, and no listener is required.
 */
using UnityEngine;

public class GloveCollider : MonoBehaviour {

	public GameObject receiver;
	public bool punchActive;
	
	void OnTriggerEnter(Collider other)
	{
		if (receiver != null) {
			receiver.BroadcastMessage("OnGloveHitboxEnter", other, SendMessageOptions.DontRequireReceiver);	
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (receiver != null) {
			receiver.BroadcastMessage("OnGloveHitboxExit", other, SendMessageOptions.DontRequireReceiver);	
		}
	}
}
