/*
 * Switches a button between a ready look and a waiting look by swapping the background sprite
 * named from spritePrefix and dimming the icon and frame. The component's enabled flag serves as
 * the ready state. SetReady and SetWaiting act only when that state changes, and OnPress ignores
 * presses while disabled. Otherwise OnPress recolors the button and forwards the press state to
 * onPressed.
 */
using System;
using UnityEngine;

public class HUD_StrategyButton : MonoBehaviour
{
	public Action<bool> onPressed;

	public string spritePrefix;

	public UISprite targetBG;
	public UISprite targetIcon;
	public UISprite targetFrame;

	public Color pressedColor;

	private string waitingBG;
	private string normalBG;

	/// <summary>
	/// The sprite names are built here, so ChangeSprite and SetPressed rely on Start having run
	/// first.
	/// </summary>
	void Start ()
	{
		normalBG = spritePrefix + "_Ready";
		waitingBG = spritePrefix + "_Waiting";
	}

	public void SetReady()
	{
		if(!enabled)
		{
			ChangeSprite(true);
			enabled = true;
		}
	}

	public void SetWaiting()
	{
		if(enabled)
		{
			ChangeSprite(false);
			enabled = false;
		}
	}

	private void OnPress(bool pressed)
	{
		if(!enabled)
			return;

		SetPressed(pressed);

		if(onPressed != null)
			onPressed(pressed);
	}

	public void SetPressed(bool pressed)
	{
		if(pressed)
		{
			if(targetBG != null)
				targetBG.spriteName = waitingBG;

			if(targetIcon != null)
				targetIcon.color = pressedColor;
		}
		else
		{
			if(targetBG != null)
				targetBG.spriteName = normalBG;

			if(targetIcon != null)
				targetIcon.color = Color.white;
		}
	}

	public void ChangeSprite(bool active)
	{
		if(active)
		{
			if(targetBG != null)
			{
				targetBG.spriteName = normalBG;
				targetBG.MakePixelPerfect();
			}

			if(targetIcon != null)
			{
				targetIcon.color = Color.white;
				targetIcon.alpha = 1.0f;
			}

			if(targetFrame != null)
			{
				targetFrame.color = Color.white;
				targetFrame.alpha = 1.0f;
			}
		}
		else
		{
			if(targetBG != null)
			{
				targetBG.spriteName = waitingBG;
				targetBG.MakePixelPerfect();
			}

			if(targetIcon != null)
			{
				targetIcon.color = Color.gray;
				targetIcon.alpha = 0.5f;
			}

			if(targetFrame != null)
			{
				targetFrame.color = Color.gray;
				targetFrame.alpha = 0.5f;
			}
		}
	}
}
