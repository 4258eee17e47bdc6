/*
 * Shows a belt's victory progress as a count label, an icon and a fill bar. SetProgressStatus puts
 * the bar at the previous progress and plays the animation only when victories went up. Update
 * then uses the public fillAmount as a 0–1 blend factor between the previous and the current
 * progress.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BeltProgress : MonoBehaviour
{
	public UILabel progressValue;
	public UILabel progressCount;
	public UIFilledSprite filled;
	public UISprite icon;

	public float fillAmount = 0f;
	private float endValue = 0;
	private float startValue = 0;

	public void SetProgressStatus(string cat, ChallengeBelt current, int currentVictories, int prevVictories)
	{
		UITools.SetLabelValue(progressValue, currentVictories);
		UITools.SetFormattedText(progressCount, "/{0}", current.GetVictories(cat));
		UITools.ChangeSprite(icon, current.icon, true, true);

		startValue = current.GetProgress(cat, prevVictories);
		endValue = current.GetProgress(cat, currentVictories);

		filled.fillAmount = startValue;

		// Play an anim only if we are increasing victories
		if (currentVictories > prevVictories)
			GetComponent<Animation>().Play();
	}

	void Update()
	{
		if (filled.fillAmount != fillAmount)
		{
			// fillAmount is the interpolation factor, not the bar value: with startValue 0.2,
			// endValue 0.6 and fillAmount 0.5 the bar shows 0.4, and Mathf.Lerp clamps the factor
			// to 0..1.
			filled.fillAmount = Mathf.Lerp(startValue, endValue, fillAmount);
		}
	}
}
