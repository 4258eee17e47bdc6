/*
 * Keeps a button's label, logo and profile picture in step with the Facebook login state, which it
 * polls every frame. Clicking the button logs in or out.
 */
using UnityEngine;

public class FbLoginButton:MonoBehaviour {
	public UISprite fbImage;
	public FbPicture userPicture;
	public UILabel label;
	public int imageWidth = 256;
	public int imageHeight = 256;
	public bool hideLogoOnConnected = true;
	public bool placeHolderWhenDisconnected = true;

	bool loggedToFacebook;

	void	Start() {
		ChangeButtonState(FacebookWrapper.isLoggedIn);
		UIEventListener.Get(gameObject).onClick = FBClick;
		ChangeButtonState(FacebookWrapper.isLoggedIn);
	}

	// Update button image to connected or disconnected
	void	ChangeButtonState(bool connected) {
		loggedToFacebook = connected;
		if (connected) {
			UITools.SetLocalizedText(label.transform, "TXT_fb_change");
			if (userPicture != null) {
				if (!userPicture.gameObject.activeSelf)
					userPicture.gameObject.SetActive(true);

				userPicture.SetPictureForProfile(FacebookWrapper.CurrentUser);
			}

			if (fbImage != null && hideLogoOnConnected)
				fbImage.gameObject.SetActive(false);
		}
		else {
			if (fbImage != null && hideLogoOnConnected) {
				fbImage.gameObject.SetActive(true);
			}

			// Deactivating this object also stops its Update, so with placeHolderWhenDisconnected
			// off the button stays hidden after a later login until something else reactivates it.
			if (userPicture != null) {
				if (placeHolderWhenDisconnected)
					userPicture.SetPlaceholder();
				else
					gameObject.SetActive(false);
			}

			UITools.SetLocalizedText(label, "TXT_fb_connect");
		}
	}

	/// <summary>
	/// Comparing against the last applied state means the visuals are rebuilt only when the login
	/// status flips.
	/// </summary>
	void	Update() {
		bool  loggedIn = FacebookWrapper.isLoggedIn;

		if (loggedToFacebook != loggedIn)
			ChangeButtonState(loggedIn);
	}

    void    FBClick(GameObject go)
	{	if (!FacebookWrapper.isLoggedIn) {
			Singleton<FacebookWrapper>.Instance.Login();
		}
		else
			Singleton<FacebookWrapper>.Instance.Logout();
	}
}
