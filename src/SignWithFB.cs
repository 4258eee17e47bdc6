/*
 * Shows a Facebook sign-in button only while the player is logged out, recording where the sign-in
 * came from before starting login.
 */
using UnityEngine;

public class SignWithFB : MonoBehaviour 
{
	public string from;

	private bool signed;
	private GameObject button;
	private GameObject bonus;

	void Start () 
	{
		button = transform.FindChild("button").gameObject;
		bonus = transform.FindChild("button/img_bonus").gameObject;
		bonus.SetActive(false);
		GetComponent<Collider>().enabled = !SingletonMonobehavior<Tutorial>.Instance.TutorialInProgress;
		signed = Singleton<FacebookWrapper>.Instance != null && FacebookWrapper.isLoggedIn;
		EnableButton(!signed);
	}

	void OnClick()
	{
		if (!FacebookWrapper.isLoggedIn)
		{
			Analytics.fbSigninArea = from;
			Singleton<FacebookWrapper>.Instance.Login();
		}
	}

	void Update()
	{
		if (FacebookWrapper.isLoggedIn != signed)
		{
			signed = FacebookWrapper.isLoggedIn;
			EnableButton(!signed);
		}
	}

	private void EnableButton(bool enable)
	{
		button.SetActive(enable);
		// Clicks are accepted only while the button is shown and the tutorial is completed. This
		// replaces the collider state set in Start.
		GetComponent<Collider>().enabled = enable && Singleton<PlayerData>.Instance.Tutorial.Completed;
	}
}
