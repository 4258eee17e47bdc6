/*
 * Shows the current character's energy as a fill, a number, a restore countdown and a fading
 * overlay that marks the span gained or lost. Update polls the current character each frame,
 * redraws when the energy differs from the cached currentValue, keeps the countdown in step with
 * the restoring flag and fades the overlay. RefreshData and SetValue draw without animating, while
 * EnergyChanged spawns a popup for the delta and animates. The file also holds a small easing
 * helper.
 */
using UnityEngine;

public class EnergyBar : MonoBehaviour
{
	public UISprite imgIcon;
	public UIFilledSprite levelBar;
	public UILabel textValue;
	public GameObject timer;
	public UISpriteSlice deltaEnergy;

	public PopupSpawner spawner;
	public Vector3 spawnOffset;
	public float deltaEffectTime;
	public Color deltaEffectInc;
	public Color deltaEffectDec;

	/// <summary>
	/// The last energy value drawn, compared each frame to detect a change and to choose the gain
	/// or loss color.
	/// </summary>
	int currentValue;
	
	TimerHelper timerHelper;
	bool restoring;
	
	void Awake()
	{
		timerHelper = new TimerHelper();
		restoring = false;
	}

	void Start ()
	{
		//Set components
		if (!levelBar ) levelBar = transform.FindChild("pgsb_energybar").GetComponentInChildren<UIFilledSprite>();
		if (!textValue ) textValue = transform.FindChild("txt_boxer_energy").GetComponent<UILabel>();
		
		gameObject.transform.FindChild("btn_plus").GetComponent<UIEventListener>().onPress = OnBtnPlus;
	}
	
	public void OnBtnPlus(GameObject go, bool pressed)
	{
		// The plus button is ignored while a tutorial is running.
		if(SingletonMonobehavior<Tutorial>.Instance.TutorialInProgress)
			return;
		
		if (pressed)
		{
			Shorcuts.GoToEnergyShop();
		}
	}
	
	public void RefreshData(Character character)
	{
		if(character != null)
			SetValue(character);
		else
			SetEmpty();
	}
	
	public void EnergyChanged(Character character, int delta)
	{
		spawner.SpawnLocal( imgIcon.transform.position, spawnOffset, delta );

		UpdateBarState(character.energy);
	}
	
	public void SetEmpty()
	{
		currentValue = 0;
		levelBar.fillAmount = 0;
		textValue.text = string.Empty;
		
		StopRestore();
		StopDeltaAnim();
	}

	public void SetValue(Character character)
	{
		currentValue = character.energy.value;
		levelBar.fillAmount = Mathf.Clamp01(character.energy.valuePercent());
		UITools.SetLabelValue(textValue, character.energy.value);

		SetRestore(character.energy);
		StopDeltaAnim();
	}
	
	void Update()
	{
		Character character = CharacterManager.CurrentCharacter();
		
		if(character == null)
			return;

		if(character.energy.value != currentValue)
			UpdateBarState(character.energy);
		UpdateRestore(character.energy);
		UpdateDeltaAnim();
	}
	
	void StopRestore()
	{
		restoring = false;
		timer.SetActive(false);
	}
	
	void SetRestore(RestorableAttribute energy)
	{
		if(energy.restoring)
		{
			restoring = true;			
			timer.SetActive(true);
			// The countdown shows the seconds left in the current restore cycle, which is rate
			// minus the elapsed restoreTime.
			timerHelper.SetTime(energy.rate - energy.restoreTime);
			timerHelper.FormatTime(timer);
		}
		else
		{
			restoring = false;
			timerHelper.SetTime(-1);
			timer.SetActive(false);
		}
	}
	
	void UpdateRestore(RestorableAttribute energy)
	{
		// A change in the restoring state re-runs SetRestore to show or hide the timer; otherwise
		// the running timer only ticks.
		if(restoring != energy.restoring)
			SetRestore(energy);
		else if(restoring)
			timerHelper.UpdateTime( energy.rate - energy.restoreTime, timer );
	}


	void UpdateBarState(RestorableAttribute energy)
	{
		float newValue = energy.valuePercent();

		// This compares against the old value before currentValue is overwritten below, and equal
		// values pick the loss color.
		if( currentValue < energy.value )
			PlayDeltaAnim( levelBar.fillAmount, newValue, deltaEffectInc);
		else
			PlayDeltaAnim( levelBar.fillAmount, newValue, deltaEffectDec);

		currentValue = energy.value;

		levelBar.fillAmount = newValue;
		UITools.SetLabelValue( textValue, currentValue );
	}

	void PlayDeltaAnim(float startValue, float endValue, Color deltaColor)
	{
		deltaEnergy.gameObject.SetActive(true);
		// The overlay spans from the old fill to the new one; for example, 0.4 to 0.6 marks the
		// fifth that was gained.
		deltaEnergy.fillStart = startValue;
		deltaEnergy.fillAmount = endValue;
		deltaEnergy.alpha = 1;

		deltaEnergy.color = deltaColor;

		imgIcon.GetComponent<TweenColor>().Play(true);
		imgIcon.GetComponent<TweenColor>().Reset();
		imgIcon.GetComponent<TweenColor>().onFinished = OnTweenComplete;
	}

	void OnTweenComplete(UITweener tw)
	{
		tw.Reset();
	}

	void StopDeltaAnim()
	{
		deltaEnergy.gameObject.SetActive(false);
		imgIcon.GetComponent<TweenColor>().Sample(0, false);
		imgIcon.GetComponent<TweenColor>().enabled = false;
	}

	void UpdateDeltaAnim()
	{
		if(deltaEnergy.gameObject.activeSelf)
		{
			// Alpha drops by 1 over deltaEffectTime seconds, and below 0.05 the overlay is hidden
			// and the icon tween is stopped.
			deltaEnergy.alpha -= Time.deltaTime / deltaEffectTime;
			if( deltaEnergy.alpha <= 0.05f )
				StopDeltaAnim();
		}
	}
}



public static class Easing
{
	public static float Circular(float time, float b, float c)
	{
		// Circular ease-out for a time from 0 to 1. At 0 it returns b, at 1 it returns b + c, and
		// at 0.5 it returns b + c·√0.75 ≈ b + 0.866c.
		time = time - 1;
		return c * Mathf.Sqrt(1 - time * time) + b;
	}
}
