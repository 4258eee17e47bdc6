/*
 * Drives an energy bar whose fill shows a 0–1 fraction, plus a second overlay slice that briefly
 * highlights the span just lost or gained. SetValue snaps the fill and hides the overlay.
 * UpdateValue compares the new fraction with the current fill, sets it, and shows the overlay
 * between the old and new fill in the damage or recovery color. Update then lowers the overlay's
 * alpha each frame and deactivates it once alpha reaches zero.
 */
using UnityEngine;

public class HUDStrategyEnergy : MonoBehaviour 
{
	public UISpriteSlice energy;
	public UISpriteSlice damage;
	public UILabel readyText;

	public float damageAnimDuration = 1.0f;
	public Color damageColor = Color.white;
	public Color recoveryColor = Color.green;

	/// <summary>
	/// Alpha removed per second, set to 1/damageAnimDuration each time the overlay is shown.
	/// </summary>
	private float damageLerpFactor;
		
	public void SetValue(int value, float percent)
	{
		UpdateLabel(value);
		SetValue(percent);
	}

	public void SetAlpha(float value)
	{
		energy.alpha = value;
	}

	public void UpdateValue(int value, float percent)
	{
		// An unchanged fill returns early, so neither the label nor the overlay is touched.
		if(Mathf.Approximately(energy.fillAmount, percent))
			return;
		
		UpdateLabel(value);
		UpdateValue(percent);
	}

	private void UpdateLabel(int value)
	{
		if(readyText != null)
			UITools.SetLabelPercent(readyText, value);
	}

	private void SetValue(float value)
	{
		energy.fillAmount = value;
		HideDamage();
	}

	private void UpdateValue(float value)
	{
		float newValue = value;
		
		// Equal values change nothing. For example, going from 0.8 to 0.5 sets the fill to 0.5 and
		// shows the overlay covering 0.5–0.8.
		if(newValue < energy.fillAmount)
		{
			float oldValue = energy.fillAmount;
			energy.fillAmount = newValue;
			ShowDamage(oldValue);
		}
		else if(newValue > energy.fillAmount)
		{
			float oldValue = energy.fillAmount;
			energy.fillAmount = newValue;
			ShowRecovery(oldValue);
		}
	}

	void Update () 
	{
		UpdateDamage();
	}

	private void EnableBlinking(bool enable)
	{
		TweenColor tween = GetComponentInChildren<TweenColor>();
		
		if(enable)
		{
			// Force anim if needed
			if(!tween.enabled)
				tween.Play(true);
		}
		else
		{
			tween.Sample(0, false);
			tween.enabled = false;
		}
	}

	private void HideDamage()
	{
		damage.gameObject.SetActive(false);
	}

	private void UpdateDamage()
	{
		if(damage != null && damage.gameObject.activeSelf)
		{
			// With damageAnimDuration 1.0 the factor is 1, so alpha falls from 1 to 0 over about
			// one second of frames.
			damage.alpha -= damageLerpFactor * Time.deltaTime;
			
			if(damage.alpha <= 0)
				damage.gameObject.SetActive(false);
		}
	}

	private void ShowDamage(float oldValue)
	{
		damage.gameObject.SetActive(true);
		
		// The overlay starts at the new, lower fill and ends at the old one, so it covers only the
		// lost part.
		damage.fillStart = energy.fillAmount;
		damage.fillAmount = oldValue;
		damage.alpha = 1.0f;
		damageLerpFactor = 1.0f / damageAnimDuration;
		damage.color = damageColor;
	}

	private void ShowRecovery(float oldValue)
	{
		damage.gameObject.SetActive(true);
		
		// For a gain the span runs the other way, from the old fill up to the new one.
		damage.fillStart = oldValue;
		damage.fillAmount = energy.fillAmount;
		damage.alpha = 1.0f;
		damageLerpFactor = 1 / damageAnimDuration;
		damage.color = recoveryColor;
	}
}
