using UnityEngine;

public class TestRupie : MonoBehaviour {

	public string json = "⃙";
	// Use this for initialization
	void Start () {
		// Puts the serialized string on the first UILabel on this object or its children; with
		// none present this throws.
		GetComponentInChildren<UILabel>().text = json;
	}
}
