/*
 * On Android only, passes the current Unity activity and ClientConfig.ReviewLink to a static
 * Launch method on a Java helper class. On every other platform the call does nothing.
 */
using UnityEngine;

public class RatingHelper
{
	public static void RateApp() {
		
		if( Application.platform != RuntimePlatform.Android ) return;

		using (AndroidJavaClass javaClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
			AndroidJavaObject activity = javaClass.GetStatic<AndroidJavaObject> ("currentActivity");
			
			using (AndroidJavaClass intentClass = new AndroidJavaClass ("com.raldavia.utils.IntentLauncher")) {
				intentClass.CallStatic ("Launch", new object[] {
					activity, ClientConfig.ReviewLink, string.Empty
				});
			}
		}
	}
}
