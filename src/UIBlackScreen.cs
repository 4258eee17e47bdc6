/*
 * Stays up at least minDuration seconds after Show: OnNotifyClose only sets a flag, and Update
 * deactivates the object once both conditions hold. Time counts only while the object is active.
 */
using UnityEngine;

public class UIBlackScreen : MonoBehaviour {
	public UILabel text;
	public float minDuration = 0.5f;
	
	private bool shouldClose = false;
	private float elapsedTime = 0f;
	
	void Start () {
		elapsedTime = 0f;
	}
	
	public void Show(string loc) {
		elapsedTime = 0f;
		shouldClose = false;
		UITools.SetLocalizedText(text, loc);
	}

	public void OnNotifyClose() {
		shouldClose = true;
	}
	
	void Update() {
		
		elapsedTime += Time.deltaTime;
		if(elapsedTime > minDuration && shouldClose) {
			gameObject.SetActive(false);
			shouldClose = false;
		}
	}
}
