/*
 * Forwards this object's trigger enter and exit events to a separate receiver and its children, by
 * configurable message names, passing the other collider.
 */
using UnityEngine;
// This little class forward collisions on non-child objects.
public class CollisionSignaler : MonoBehaviour
{
    public GameObject receiver;
    public string onEnter;
    public string onExit;

    void OnTriggerEnter(Collider other)
    {
        // An empty or null message name disables forwarding.
        if (receiver != null && onEnter != null && onEnter.Length > 0)
        {
            receiver.BroadcastMessage(onEnter, other, SendMessageOptions.DontRequireReceiver);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (receiver != null && onExit != null && onExit.Length > 0)
        {
            receiver.BroadcastMessage(onExit, other, SendMessageOptions.DontRequireReceiver);
        }
    }
}
