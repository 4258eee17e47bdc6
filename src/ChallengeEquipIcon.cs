/*
 * Shows a shop item's small icon with an optional consumable bar, and flashes the icon between
 * white and red for one second when the item is used. SetItem sets up the icon and bar, and
 * UsetItem starts the flash coroutine. Setting test from the inspector triggers UsetItem on the
 * next Update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChallengeEquipIcon : MonoBehaviour
{
	public GameObject barSmall; 

	public bool test;

	void Update()
	{
		if (test)
		{
			test = false;
			UsetItem();
		}
	}

	public void SetItem(ShopItem item)
	{
		UITools.ChangeSprite(icon, item.icon_small, true, true);
		
		if(barSmall == null)
		{
			// When not assigned, the bar is looked up on the first SetItem call and switched to
			// its small-icon mode once.
			barSmall = transform.FindChild("consum_bar_small").gameObject;
			barSmall.GetComponent<ConsumableBar>().bigIcon = false;
		}
		if (item.itemClass == ShopItemClass.CollectFightingBoost)
		{
			ItemAction action = item.actions[0];
			barSmall.GetComponent<ConsumableBar>().UpdateBar(action.updgradeValues[0]);
		}
		else if (item.itemClass == ShopItemClass.CollectStatsBoost)
		{
		    barSmall.GetComponent<ConsumableBar>().UpdateBar(item.actions);
		}
		else
		{
			barSmall.SetActive(false);
		}


	}

	public GameObject icon;

	bool consumeOnce = false;
	IEnumerator ConsumeItem()
	{
		yield return null;

		UISprite img = icon.GetComponent<UISprite>();
		float animduration = 1f;
		// With animduration 1, period is 2π, so |sin| rises and falls twice: two white-to-red
		// pulses within the second.
		float period = 2f * Mathf.PI / animduration;
		float animTime = 0f;
		while(animduration >= 0f)
		{
			animduration -= Time.deltaTime;
			animTime+= Time.deltaTime;
			float t = Mathf.Abs(Mathf.Sin(period * animTime));
			Color color = Color.Lerp(Color.white, Color.red, t);
			img.color = color;
			yield return null;
		}
	}

	public void UsetItem()
	{
		// Unity cannot start a coroutine on an inactive object, so an inactive icon is not
		// animated.
		if (gameObject.activeSelf)
			StartCoroutine(ConsumeItem());

	}
}
