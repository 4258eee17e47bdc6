using UnityEngine;
using System.Collections.Generic;

public class ConsumableBar : MonoBehaviour 
{
	// public sprites name
	private const string YELLOW_BIG	= "bar_yellowbig";
	private const string BLUE_BIG	= "bar_bluebig";

	private const string YELLOW_SMALL	= "bar_yellow";
	private const string BLUE_SMALL	= "bar_blue";

	// if true use big icons else use small ones
	public bool bigIcon = true;

	// update the bar with value in percent
	public void UpdateBar(int value)
	{
		// Rounds up, so any value above zero lights a segment: 25% of 6 segments is 1.5, lit as 2.
		int numChild = Mathf.CeilToInt(value * 0.01f * transform.childCount);
		FillActiveBars(numChild);
	}	

	// update the bar with the number of active bars
	public void FillActiveBars(int numBarActive)
	{
		// Shared by both loops so unlit segments start where lit ones end.
		int i;
		// change activated bars
		for (i = 0; i < numBarActive; i++) 
		{
			Transform child = transform.GetChild(i);
			if (bigIcon)
			{
				UITools.ChangeSprite(child, YELLOW_BIG);
			}
			else
			{
				UITools.ChangeSprite(child, YELLOW_SMALL);
			}
		}

		// change deactivated bars
		for (; i < transform.childCount; i++) 
		{
			Transform child = transform.GetChild(i);
			if (bigIcon)
			{
				UITools.ChangeSprite(child, BLUE_BIG);
			}
			else
			{
				UITools.ChangeSprite(child, BLUE_SMALL);
			}
		}
	}

	public void UpdateBar(List<ItemAction> actions)
	{
		int value = 0;
		for (int i = 0; i < actions.Count; i++) 
		{
			ItemAction act = actions[i];
			value += act.updgradeValues[0];
		}
		// Truncating average of each action's first upgrade value; actions must not be empty.
		value /= actions.Count;
		UpdateBar(value);
	}
	
	
}
