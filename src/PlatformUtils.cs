using UnityEngine;

public static class PlatformUtils {

	/// <summary>
	/// The platform as the server knows it (X-Platform header, app links, Tapjoy cohort).
	/// </summary>
	public static string CurrentPlatformName() {
		return Application.platform == RuntimePlatform.IPhonePlayer ? "ios" : "android";
	}
}
