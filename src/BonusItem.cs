/*
 * Base for one entry in a bonus chain screen. A subclass is expected to set mBonus, mReward,
 * mChainIndex and mAchieved before Start runs. Start fills the coin and gem stickers, then shows
 * the item either as redeemable or in its normal state. Clicking redeem asks RewardManager to
 * redeem mReward. When that command completes, the item plays the redeem animation, waits for it
 * to finish, hides the stickers and sends BonusRedeemAnimCompleted up the hierarchy to the window
 * controller. Subclasses supply the achieved and to-achieve description texts.
 */
using UnityEngine;
using System.Collections;

public abstract class BonusItem : MonoBehaviour 
{
	public string bonusAnimName = "bonus_anim";
	public string bonusRedeemName = "bonus_redeem";
	public float tweenDuration;
	public System.Action onRedeem;

	protected int mChainIndex = 0;
	protected bool mAchieved = false;
	protected RewardManager.Bonus mBonus = null;
	protected UserReward mReward = null;
	protected UIImageButtonEx btnRedeem = null;
	private ChallengeCommand currentReq = null;

	public int ChainIndex
	{
		get { return mChainIndex; }
	}

	public RewardManager.Bonus Bonus
	{
		get { return mBonus; }
	}

	public UserReward reward
	{
		get { return mReward; }
		set 
		{ 
			mReward = value; 
			// Assigning a reward also marks the item achieved, and assigning null clears that
			// flag.
			mAchieved = !(value == null);
		}
	}

	void Start()
	{
		btnRedeem = GetComponentInChildren<UIImageButtonEx>();
		
		// The OnComplete handler added here is removed again either in HandleOnComplete or in
		// OnDestroy.
		UIEventListener.Get(btnRedeem.gameObject).onClick = delegate(GameObject go) 
		{ 
			currentReq = Singleton<RewardManager>.Instance.RedeemReward(mReward);
			currentReq.OnComplete += HandleOnComplete;
		};

		FillBonus(this.gameObject, mBonus);

		// A pending reward means the bonus can be collected now; without one the item shows as
		// already achieved or still to reach.
		if (mReward != null)
		{
			EnableRedeemItem();
		}
		else
		{
			EnableNormalItem();
		}
	}

	void OnDestroy()
	{
		if (currentReq != null)
		{
			// Detaching the handler stops a request that finishes after destruction from calling
			// back into this destroyed component.
			currentReq.OnComplete -= HandleOnComplete;
			currentReq = null;
		}
	}

	void HandleOnComplete (AsyncCommand obj)
	{
		PlayRedeemAnim();
		// The coroutine is started by name so that StopAnimation can stop it by the same name.
		StartCoroutine("WaitForAnimCompleted");	
		currentReq.OnComplete -= HandleOnComplete;
		currentReq = null;
	}



	public void FillBonus(GameObject item, RewardManager.Bonus bonus)
	{
		UITools.ChangeSpriteAtPath(item, "img_item", bonus.icon, true);

		// When a bonus has both currencies, the coins go on the coins sticker and the gems go on
		// the separate bucks sticker.
		if (bonus.coins > 0 && bonus.gems > 0)
		{
			UITools.SetActive(item, "sticker_bucks", true);
			
			UITools.SetActive(item, "sticker_coins/img_coins", true);
			UITools.SetActive(item, "sticker_coins/img_gems", false);
			UITools.SetLabelIncrement(item, "sticker_coins/txt_quantity", bonus.coins);
			UITools.SetLabelIncrement(item, "sticker_bucks/txt_quantity", bonus.gems);
		}
		else
		{
			UITools.SetActive(item, "sticker_bucks", false);
			
			if (bonus.coins > 0)
			{
				UITools.SetLabelIncrement(item, "sticker_coins/txt_quantity", bonus.coins);
				UITools.SetActive(item, "sticker_coins/img_gems", false);
				UITools.SetActive(item, "sticker_coins/img_coins", true);
			}
			else
			{
				// Gems reuse the coins sticker with the gem icon; a bonus with zero coins and zero
				// gems also lands here and shows 0 gems.
				UITools.SetLabelIncrement(item, "sticker_coins/txt_quantity", bonus.gems);
				UITools.SetActive(item, "sticker_coins/img_gems", true);
				UITools.SetActive(item, "sticker_coins/img_coins", false);
			}
		}
	}
	
	public void StopAnimation()
	{
		gameObject.GetComponent<Animation>().Stop();
		StopCoroutine("WaitForAnimCompleted");
	}

	private IEnumerator WaitForAnimCompleted()
	{
		while (gameObject.GetComponent<Animation>().isPlaying)
		{
			yield return null;
		}

		yield return new WaitForEndOfFrame();

		UITools.SetActive(transform, "sticker_coins", false);
		UITools.SetActive(transform, "sticker_bucks", false);

		// DontRequireReceiver avoids an error when no ancestor handles the message; the daily and
		// first-install controllers react to it by notifying their receiver.
		gameObject.SendMessageUpwards("BonusRedeemAnimCompleted", this.gameObject, SendMessageOptions.DontRequireReceiver);
	}

	protected abstract string GetToAchieveString();
	protected abstract string GetAchievedString();

	public void EnableNormalItem()
	{
		// The check-mark background is visible only for achieved entries.
		transform.FindChild("img_check_ok_bg").gameObject.SetActive(mAchieved);
		
		if (mAchieved)
		{
			string txt = GetAchievedString();
			UITools.SetLabelText(transform, "txt_inviteDescription", txt);
			UITools.SetActive(transform, "sticker_coins", false);
			UITools.SetActive(transform, "sticker_bucks", false);
		}
		else
		{
			string txt = GetToAchieveString();
			UITools.SetLabelText(transform, "txt_inviteDescription", txt);
		}
		
		// The normal state never offers the redeem button.
		btnRedeem.gameObject.SetActive(false);
	}
	
	public void EnableRedeemItem()
	{
		btnRedeem.isEnabled = true;

		string txt = GetAchievedString();
		UITools.SetLabelText(transform, "txt_inviteDescription", txt);
		
		gameObject.GetComponent<Animation>().Play(bonusAnimName);
	}
	
	public void PlayRedeemAnim()
	{
		// Disabling the collider keeps a further click from sending another redeem request while
		// the animation plays.
		btnRedeem.GetComponent<Collider>().enabled = false;
		
		if (mBonus.coins > 0)
			BonusAnimations.Instance.SpawnCoinsBonus( mBonus.coins, transform.position, true );
		
		if (mBonus.gems > 0)
		{
			BonusAnimations.Instance.SpawnGemsBonus( mBonus.gems, transform.position, true );
		}
		
		gameObject.GetComponent<Animation>().Play( bonusRedeemName );
	}
	


}
