/*
 * Sends the hit message to the target when an entering collider holds a glove with an active
 * punch.
 */
using UnityEngine;

public class PlayAnimationTrigger : MonoBehaviour {
    public GameObject target;
    public string hitMessage;


    void OnTriggerEnter(Collider other)
    {
        if (other.GetComponentInChildren<GloveCollider>().punchActive)
        {
            target.SendMessage(hitMessage, SendMessageOptions.RequireReceiver);
        }
    }
}
