/*
 * Button that opens the platform leaderboards or achievements, depending on showUI. A click
 * authenticates first when needed and runs the action only if authentication succeeds. Each time
 * it is enabled, it disables its collider while the main tutorial runs, shows the Android brand
 * child and hides the iOS one.
 */
using UnityEngine;

public class SocialPlatformButton : MonoBehaviour {

	private bool started = false;

	public enum ShowUI
	{
		Leaderboard,
		Achivement
	}

	public ShowUI showUI = ShowUI.Leaderboard;

	void Start() {
		started = true;

		EnableButton();
	}

	/// <summary>
	/// Skipped before Start, which makes the first call itself.
	/// </summary>
	void OnEnable() {
		if( ! started ) return;

		EnableButton();
	}

	void EnableButton() {
		GetComponent<Collider>().enabled = ! SingletonMonobehavior<Tutorial>.Instance.MainTutorial.IsRunning;

		transform.FindChild("brand_ios").gameObject.SetActive(false);
		transform.FindChild("brand_android").gameObject.SetActive(true);
	}

	void OnClick() {
		if ( GameManager.Instance.SocialAPI.Authenticated ) {
			DoAction();
		} else {
			GameManager.Instance.SocialAPI.Authenticate( OnAuthenticated );
		}
	}

	void OnAuthenticated( bool success ) {
		if ( success ) {
			DoAction();
		}
	}
		void DoAction() {	
			if (showUI == ShowUI.Leaderboard) {
			Analytics.SendDesignEvent (Analytics.EventArea.GP, "GYM_RANKING", "GameCenter");
			GameManager.Instance.SocialAPI.ShowLeaderboards ();
		} else {
			Analytics.SendDesignEvent (Analytics.EventArea.GP, "GYM_MISSIONS", "Achievements");
			GameManager.Instance.SocialAPI.ShowAchievements ();
		}
	}

}
