/*
 * An HP-style bar made of a filled sprite, a value label, a fading overlay that marks the chunk
 * just lost or regained, and optional blinking when the value is low. SetValue jumps straight to a
 * value and hides the overlay. UpdateValue changes the fill and starts the overlay, and Update
 * fades the overlay out over damageAnimDuration seconds.
 */
using UnityEngine;

public class HUDEnergyBar : MonoBehaviour
{
	public	UIFilledSprite 			hitSlider;

	public	UISlicedSprite 			damageSprite;
	public float 					damageAnimDuration = 1f;
	public bool 					showDamage = true;
	public Color					damageColor = Color.white;
	public Color					recoveryColor = Color.green;
	/// <summary>
	/// Alpha lost per second by the overlay. It is 1/damageAnimDuration, so the overlay fades from
	/// 1 to 0 in exactly that duration.
	/// </summary>
	float 							damageLerpFactor;

	public	UILabel 				valueText;
	
	public bool 					blinkIfLow;
	public float 					blinkThreshold = 0.3f;
	
	public void SetValue(int value, float percent, bool usePercent = false)
	{
		UpdateLabel(value, usePercent);
		SetValue(percent);
	}

	public void UpdateValue(int value, float percent, bool usePercent = false)
	{
		// When the fill already matches the new percent, the method returns early and the label is
		// not touched either.
		if (Mathf.Approximately (hitSlider.fillAmount, percent))
			return;
		UpdateLabel(value, usePercent);
		UpdateValue(percent);
	}
	
	void UpdateLabel(int value, bool usePercent = false)
	{
		if (usePercent)
			UITools.SetLabelPercent(valueText, value);
		else
			UITools.SetLabelValue(valueText, value);
	}
	
	void SetValue(float value)
	{
		hitSlider.fillAmount = value;
		HideDamage();
		if (blinkIfLow)
		{
			// SetValue blinks at or below the threshold. UpdateValue blinks only strictly between
			// 0.001 and the threshold, so an empty bar stops blinking. For example, with threshold
			// 0.3, a value of 0.25 blinks and a value of 0 does not.
			if (value <= blinkThreshold)
				EnableBlinking(true);
			else
				EnableBlinking(false);
		}
	}

	void UpdateValue(float value)
	{
		float newVal = value;

		if (newVal < hitSlider.fillAmount)
		{
			float delta = hitSlider.fillAmount - newVal;
			hitSlider.fillAmount = newVal;
			// The damage overlay respects showDamage, but the recovery overlay below is shown
			// regardless of that flag.
			if (showDamage)
				ShowDamage(delta);
		}
		else if (newVal > hitSlider.fillAmount)
		{
			float delta = newVal - hitSlider.fillAmount;
			hitSlider.fillAmount = newVal;
			ShowRecovery(delta);
		}

		if (blinkIfLow)
		{
			if (value > 0.001f && value < blinkThreshold)
				EnableBlinking(true);
			else
				EnableBlinking(false);
		}
	}

	
	void Update()
	{
		UpdateDamage();
	}
	
	void EnableBlinking(bool enable)
	{
		TweenColor tween = GetComponentInChildren<TweenColor>();
		if (enable)
		{
			// An already running tween is left alone so that it is not restarted on every call.
			if (!tween.enabled)
				tween.Play(true);

		}
		else
		{
			// Sampling at 0 puts the colour back to the tween's start before the tween is
			// disabled.
			tween.Sample(0f, false);
			tween.enabled = false;
		}
	}
	
	void HideDamage()
	{
		if (damageSprite != null)
			damageSprite.gameObject.SetActive(false);
	}
	
	void UpdateDamage()
	{
		if(damageSprite != null && damageSprite.gameObject.activeSelf)
		{
			damageSprite.alpha -= damageLerpFactor * Time.deltaTime;
			if (damageSprite.alpha <= 0f)
				damageSprite.gameObject.SetActive(false);
		}
	}
	
	void ShowDamage(float amount)
	{
		if(damageSprite != null )
		{
			Vector3 localPos = damageSprite.transform.localPosition;
			// Places the overlay at the new fill edge and sizes it to the lost part. With a slider
			// scale x of 200 and a fill going from 0.8 to 0.5, the position is 100 and the width
			// is 60. An inverted slider mirrors the position.
			localPos.x = hitSlider.fillAmount * hitSlider.transform.localScale.x;
			if (hitSlider.invert)
				localPos.x = - localPos.x;
			
			damageSprite.gameObject.SetActive(true);
			damageSprite.transform.localPosition = localPos;
			
			Vector3 scale = damageSprite.transform.localScale;
			amount *= hitSlider.transform.localScale.x;
			
			if (amount < 0.01f)
				amount = 0.01f;
			
			scale.x = amount;
			damageSprite.transform.localScale = scale;
			damageSprite.alpha = 1f;
	
			damageLerpFactor = 1f / damageAnimDuration;
			damageSprite.color = damageColor;
		}
	}
	
	void ShowRecovery(float amount)
	{
		if(damageSprite != null)
		{
			damageSprite.gameObject.SetActive(true);
			damageSprite.alpha = 1f;
			
			damageLerpFactor = 1f / damageAnimDuration;

			Vector3 localPos = damageSprite.transform.localScale;

			amount *= hitSlider.transform.localScale.x;
			if (amount < 0.01f)
				amount = 0.01f;
			
			localPos.x = amount;
			damageSprite.transform.localScale = localPos;
			
			localPos = damageSprite.transform.localPosition;
			// The overlay ends at the new fill edge and extends back by the regained amount. With
			// a scale x of 200 and a fill going from 0.5 to 0.7, the width is 40 and the position
			// is 140-40=100, clamped at 0.
			localPos.x = hitSlider.fillAmount * hitSlider.transform.localScale.x;
			
			localPos.x -= amount;

			if (localPos.x < 0f)
				localPos.x = 0f;

			if (hitSlider.invert)
				localPos.x = - localPos.x;
			
			damageSprite.transform.localPosition = localPos;
			damageSprite.color = recoveryColor;
			
		}
	}
}
