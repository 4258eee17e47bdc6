/*
 * On a click, converts the touch point into the target's local space and picks the target child
 * whose local position is closest. It stores that child in currentObject and, if a listener is
 * set, sends the listener the configured message with that child.
 */
using UnityEngine;

public class FindObjectOnClick : MonoBehaviour
{
    public Transform targetTransform;
    public GameObject listener;

    public string message = "OnItemClicked";

    public Transform currentObject { get; set; }

    void OnClick()
    {
        Vector3 pos = UICamera.currentTouch.pos;
        Vector3 worldPos = UICamera.currentCamera.ScreenToWorldPoint(pos);
        Vector3 childLocalPos = targetTransform.InverseTransformPoint(worldPos);

        float minDist = float.MaxValue;
        Transform foundChild = null;
        for (int i = 0; i < targetTransform.childCount; ++i)
        {
            Vector3 diff = targetTransform.GetChild(i).localPosition - childLocalPos;
            // Squared distance orders the children the same way as distance, without a square
            // root.
            float dist = diff.sqrMagnitude;
            if (dist < minDist)
            {
                foundChild = targetTransform.GetChild(i);
                minDist = dist;
            }
        }

        
        // Stays null when the target has no children, and that null is also what the listener
        // receives.
        currentObject = foundChild;
        if (listener != null)
        {
            listener.SendMessage(message, foundChild);
        }
    }
}
