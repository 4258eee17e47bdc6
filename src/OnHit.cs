/*
 * Disables its own collider on the first trigger entry when asked, then sends OnHit up the
 * hierarchy without needing a receiver.
 */
using UnityEngine;

public class OnHit : MonoBehaviour {

	public bool disableColliderOnHit = true;

	void OnTriggerEnter(Collider other) {
		if (disableColliderOnHit) {
			GetComponent<Collider>().enabled = false;
		}

		SendMessageUpwards("OnHit", SendMessageOptions.DontRequireReceiver);
	}

}
