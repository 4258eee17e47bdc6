/*
 * Shows the ibtn_select child only while FacebookWrapper reports a logged-in user; it polls every
 * frame and updates the button only when that state changes.
 */
using UnityEngine;


public class FriendsArenaSelect : MonoBehaviour
{
	bool signedWithFB;

	void Start()
	{
		signedWithFB = FacebookWrapper.isLoggedIn;
		UpdateButtons();
	}

	void UpdateButtons()
	{
		if (!signedWithFB)
		{
			transform.FindChild ("ibtn_select").gameObject.SetActive (false);
		}
		else
		{
			transform.FindChild ("ibtn_select").gameObject.SetActive (true);
		}
	}


	void Update()
	{
		if (signedWithFB != FacebookWrapper.isLoggedIn)
		{
			signedWithFB = FacebookWrapper.isLoggedIn;
			UpdateButtons();
		}
 	}
}
