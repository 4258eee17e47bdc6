/*
 * Keeps the splash up for at least splashMinDuration seconds of real time. After Fadeout is
 * called, Update waits for that time to pass and for the TweenAlpha to be idle, then plays it
 * once. When the tween finishes, the stored callback runs a single time.
 */
using UnityEngine;

public class SplashLogo : MonoBehaviour
{
	public float splashMinDuration = 3f;
	public float fadeoutDuration = 1f; //Splash background duration
	private float endTime;
	private bool fadeout;
	private System.Action fadeoutDelegate;
	
	private void Start()
	{
		fadeout = false;
		fadeoutDelegate = null;
		
		endTime = Time.realtimeSinceStartup + splashMinDuration;
		GetComponent<TweenAlpha>().onFinished = OnFadeFinished;
	}
	
	private void OnFadeFinished(UITweener tween)
	{
		if(fadeoutDelegate != null)
		{
			fadeoutDelegate();
			fadeoutDelegate = null;
		}
	}

	public void Fadeout(System.Action onFadeout)
	{
		fadeout = true;
		fadeoutDelegate = onFadeout;
	}
	
	private void Update()
	{
		if(fadeout) 
		{
			if(Time.realtimeSinceStartup >= endTime && !GetComponent<TweenAlpha>().enabled)
			{
				GetComponent<TweenAlpha>().Play(true);
				fadeout = false;
			}
		}	
	}
}
