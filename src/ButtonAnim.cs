/*
 * Shows the child "flash", matched to the scale of the button's image, and hides it again after
 * 1.5 seconds of scaled game time, on StopAnim, or when the component is disabled.
 */
using UnityEngine;

public class ButtonAnim : MonoBehaviour
{
	private bool    playAnimation = false;
	private float   elapsedTime = 0f;

    public void     StartAnim()
    {
		Transform fashT = transform.FindChild("flash");
		Transform imgT = transform.FindChild("ibtn_button/image");

		fashT.localScale = imgT.localScale;

		UITools.SetActive(transform, "flash", true);
        this.playAnimation = true;
		// Resetting the timer here makes a repeated StartAnim restart the full 1.5-second window.
		elapsedTime	= 0;
    }

    public void     StopAnim()
    {
        this.playAnimation = false;
		UITools.SetActive(transform, "flash", false);
    }

    void            Update()
    {
        if(playAnimation)
		{
			elapsedTime += Time.deltaTime;
			if(elapsedTime >= 1.5f)
				StopAnim();
		}
	}

	private void	OnDisable() {
		StopAnim();
	}
}
