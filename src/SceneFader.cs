/*
 * Fades a full-screen sprite. Entering a scene drives alpha from 1 toward a target, and exiting
 * drives it from 0 toward a target, each shaped by curve over the given or default duration. Start
 * begins an immediate enter fade to fully clear. Update runs whichever fade is active and disables
 * the component once alpha is within 0.05 of the target; only the enter fade also disables the
 * UIPanel.
 */
using UnityEngine;

public class SceneFader : MonoBehaviour 
{
	public float fadeToClearTime;
	public float fadeToBlackTime;
	
	public AnimationCurve curve;
	
	public UISprite widget;
	
	private bool enterScene;
	private bool exitScene;
	
	private float fadeTime;
	private float fadingTime;
	private float finalAlpha;

	
	// Use this for initialization
	void Start () 
	{
		// A zero duration falls back to fadeToClearTime, and a target of 0 fades to fully
		// transparent.
		EnterScene(0.0f, 0.0f);
	}

	public bool IsFading
	{
		get { return enabled && (enterScene || exitScene); }
	}
	
	public void EnterScene(float fadeInTime=0, float alphaTarget = 1.0f)
	{
		enabled = true;
		enterScene = true;
		exitScene = false;
		GetComponent<UIPanel>().enabled = true;
		widget.alpha = 1.0f;
		
		fadeTime = 0;
		finalAlpha = alphaTarget;
		
		if(fadeInTime > 0.0f)
			fadingTime = fadeInTime;
		else
			fadingTime = fadeToClearTime;
	}
	
	public void ExitScene(float fadeOutTime = 0.0f, float alphaTarget = 1.0f)
	{
		enabled = true;
		exitScene = true;
		enterScene = false;
		GetComponent<UIPanel>().enabled = true;
		widget.alpha = 0.0f;
		
		fadeTime = 0;
		finalAlpha = alphaTarget;

		if(fadeOutTime > 0.0f)
			fadingTime = fadeOutTime;
		else
			fadingTime = fadeToBlackTime;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(enterScene)
			FadeOut();
		else if(exitScene)
			FadeIn();
	}

	private void FadeToClear()
	{
		float value = curve.Evaluate(fadeTime/ fadingTime);
		
		widget.alpha = Mathf.Lerp(1.0f, finalAlpha, value);
	}
	
	private void FadeToBlack()
	{
		float value = curve.Evaluate(fadeTime/ fadingTime);
		
		widget.alpha = Mathf.Lerp(0.0f, finalAlpha, value);
	}
	
	private void FadeOut()
	{
		fadeTime += Time.deltaTime;
		FadeToClear();
		// The 0.05 margin ends the fade just short of the target. For example, with target 0 it
		// stops once alpha is 0.05 or less.
		if(widget.alpha <= finalAlpha + 0.05f)
		{
			enterScene = false;
			enabled = false;
			GetComponent<UIPanel>().enabled = false;
		}
	}
	
	private void FadeIn()
	{
		fadeTime += Time.deltaTime;
		FadeToBlack();
		if(widget.alpha >= finalAlpha - 0.05f)
		{
			exitScene = false;
			enabled = false;
		}
	}
}
