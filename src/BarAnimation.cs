/*
 * Animates a fill bar toward a new percentage while pulsing the icon's color and spawning a popup
 * that shows the change. SetNewValue sets the target and the speed and starts playback. Update
 * then moves the fill each frame until it is within 0.005 of the target, snaps it there, resets
 * the icon color and stops. Stop ends playback early and clears the color, and the label shows the
 * current fill as a rounded-up percentage.
 */
using UnityEngine;

public class BarAnimation : MonoBehaviour 
{
	public float animTime;
	public Color tweenColor;
	public float tweenPeriod;

	public UILabel textValue;
	public UIFilledSprite levelBar;
	public UISprite imgIcon;

	public PopupSpawner spawner;
	public Vector3 spawnOffset;

	#region private 

	bool playing = false;

	// bar anim 
	float newValue;
	float tweenFactor;
	float tweenDirection;
	float deltaEnergy;
	float energyVelocity;

	#endregion

	#region public
	public void SetNewValue(int val, int valDelta)
	{
		// A call made during playback keeps the current pulse phase, so the icon color does not
		// jump back to white.
		if (!playing)
		{
			tweenFactor = 0.0f;
			tweenDirection = 1.0f;
		}

		// val is a percentage, so 75 gives a target fill of 0.75.
		newValue = val * 0.01f;

		deltaEnergy = newValue - levelBar.fillAmount;
		// The speed is chosen so the gap closes in animTime seconds; for example, a fill of 0.25
		// going to 0.75 with animTime 2 gives deltaEnergy 0.5 and a velocity of 0.25 per second.
		energyVelocity = deltaEnergy / animTime;

		Vector3 spawn = spawner.transform.InverseTransformPoint( imgIcon.transform.position );
		spawn += spawnOffset;

		spawner.Spawn( spawn, UITools.FormatRelValue(valDelta) );

		playing = true;
	}

	public void Stop()
	{
		imgIcon.color = Color.white;
		playing = false;
	}

	public void Update()
	{
		if(playing)
		{
			if ( Mathf.Abs(newValue - levelBar.fillAmount) > 0.005f )
			{
				deltaEnergy -= energyVelocity * Time.deltaTime;
				// Once the remaining gap passes zero its sign no longer matches the velocity, so
				// it is pinned to zero and the fill lands on the target.
				if ( deltaEnergy * energyVelocity < 0.0f )
					deltaEnergy = 0.0f;

				float newEnergy = newValue - deltaEnergy;
				if ( newEnergy < 0.0f )
					newEnergy = 0.0f;
				else if ( newEnergy > 1.0f )
					newEnergy = 1.0f;
				
				levelBar.fillAmount = newEnergy;

				//Tween color
				tweenFactor += tweenDirection * Time.deltaTime / tweenPeriod;
				imgIcon.color = Color.Lerp ( Color.white, tweenColor, Mathf.Clamp01( tweenFactor ) );
				
				// Flipping direction at each end makes the color go back and forth between white
				// and tweenColor, one way per tweenPeriod.
				if ( tweenFactor >= 1.0f )
					tweenDirection = -1.0f;
				else if ( tweenFactor <= 0.0f )
					tweenDirection = 1.0f;
			}
			else
			{
				//The animation is completed
				levelBar.fillAmount = newValue;
				imgIcon.color = Color.white;
				playing = false;
			}

			UITools.SetLabelValue(textValue, Mathf.CeilToInt(levelBar.fillAmount*100));
		}
	}

	#endregion
}
