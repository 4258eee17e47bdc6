/*
 * Keeps its first child hidden for idleTime seconds after Activate, then shows it and disables
 * itself so Update stops. Disable hides it at once; Show can only reveal an arrow whose countdown
 * ran out.
 */
using UnityEngine;

public class TutorialArrow : MonoBehaviour
{
	public float idleTime = 2.0f;
	private GameObject arrow;
	private float activationTime;
	private bool activated;

	void Update()
	{
		activationTime -= Time.deltaTime;
		if (activationTime < 0.0f) {
			arrow.SetActive(true);
			activated = true;
			enabled = false;
		}
	}

	public void Activate()
	{
		activationTime = idleTime;
		arrow = transform.GetChild(0).gameObject;
		arrow.SetActive(false);
		activated = false;
		enabled = true;
	}

	public void Disable()
	{
		enabled = false;
		activated = false;
		arrow = transform.GetChild(0).gameObject;
		arrow.SetActive(false);
	}

	public void Show(bool show)
	{
		arrow = transform.GetChild(0).gameObject;
		arrow.SetActive(show && activated);
	}
}
