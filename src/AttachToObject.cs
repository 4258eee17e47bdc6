using UnityEngine;

/** This class simply attaches a widget to a specific game object,
ensuring that it always appears above it (as if attached to it). */
public class AttachToObject : MonoBehaviour
{
    /** Target object that will be attached to. */
	public Transform target;
    /** Offset at which the object will be placed, depending of the value of "relativeOffset". */
	public Vector3 offset;
    /** Whether the offset is relative to the target object or just an absolute offset. */
	public bool relativeOffset = false;
    /** Whether the the offset is relative in size to the element. */
	public bool relativeToWidget = false;

	//PER PODER SETEJAR EL TARGET AMB UN EVENT
	void SetTarget(Transform targetObject)
	{
		target=targetObject;
	}
	
	// Update is called once per frame
	void LateUpdate ()
	{
		UpdatePosition();
	}

	// Update the widget's position
	void UpdatePosition ()
	{
		// With no target the widget keeps its last position.
		if(target==null)
			return;

		Vector3 newPos = target.position;
		// Keeps its own depth so the widget stays in its UI plane.
		newPos.z = transform.position.z;

		if (!relativeOffset) {
			Vector3 dir = transform.TransformDirection(offset);
			transform.position = newPos + dir;
		} else {
			transform.position = newPos;

			if (!relativeToWidget) {
				transform.localPosition += offset;
			}
			else {
				// Edge alignment uses rotation: at 0 degrees the offset starts at the top of the
				// target, at 180 the bottom, at 90 and 270 the sides. Other angles get the plain
				// offset.
				Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(target);
				float angle = transform.eulerAngles.z;
				Vector3 ofs = offset;
				if (Mathf.Approximately(angle, 90)) {
					ofs.x += bounds.min.x;
				}
				else if (Mathf.Approximately(angle, 270.0f)) {
					ofs.x += bounds.max.x;
				}
				else if (Mathf.Approximately(angle, 180.0f)) {
					ofs.y += bounds.min.y;
				}
				else if (Mathf.Approximately(angle, 0)) {
					ofs.y += bounds.max.y;
				}
				transform.localPosition += ofs;
			}
		 }
	}
}
