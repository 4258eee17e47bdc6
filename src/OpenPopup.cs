/*
 * ShowPopup instantiates popupPrefab under parentAnchor (this object when unset) and shifts it by
 * popupOffset, but only while this object is active and the component is enabled.
 */
using UnityEngine;

public class OpenPopup : MonoBehaviour {

	public GameObject parentAnchor;
	public GameObject popupPrefab;
	public Vector3 popupOffset = Vector3.back;

	void Start() {
		if(parentAnchor == null)
			parentAnchor = gameObject;
	}

	void ShowPopup() {
		if(gameObject.activeSelf && enabled) {
			GameObject popup = NGUITools.AddChild(parentAnchor, popupPrefab, true);
			popup.transform.localPosition += popupOffset;
		}
	}
}
