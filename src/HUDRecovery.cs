/*
 * The KO-recovery panel. Show displays the offered item and its energy boost and enables the
 * camera's darkening effect, and Hide reverses both. Using the item either plays the fly-to-bar
 * animation directly or, for a sponsored item, first shows an ad and plays the animation only if
 * the video completed. When the animation finishes, the item is applied and the panel is closed
 * through the simulation.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class HUDRecovery : MonoBehaviour 
{
	public GameObject koRecoveryItem;
	public GameObject txtCriticalKo;

	public BoxingSimulation simulation;

	public GameObject offeredBy;

	public Transform playerEnergyBar;
	public Transform playerKoBar;
	
	public float tweenPosTime = 0.6f;
	public float tweenScaleTime = 1f;

	ShopItem _currentKoItem;

	/// <summary>
	/// localKoItemPos is captured in Start and restored after each animation, so the item can tween
	/// away and come back for the next offer.
	/// </summary>
	Vector3 localEnergyItemPos;
	Vector3 localKoItemPos;
	bool initialized;
	bool sponsored;

	void Start()
	{
		localKoItemPos = koRecoveryItem.transform.localPosition;
	}

	void OnDestroy()
	{
	}

	public void SetSimulation(BoxingSimulation sim)
	{
		simulation = sim;
	}

	public void Show(ShopItem koItem, bool sponsoredItem)
	{
		_currentKoItem = koItem;
		sponsored = sponsoredItem;
		UITools.SetActive(transform, "btn_next", true);
		koRecoveryItem.SetActive(true);
		txtCriticalKo.SetActive(true);
		// SetEnergyValue reads the item's first action and the first upgrade value, so the item
		// needs at least one of each.
		SetEnergyValue(koRecoveryItem, koItem);
		
		Camera cam = simulation.cameraMng.GetCamera();
		
		if (cam != null)
		{
			HUDBlack hudBlack = cam.GetComponent<HUDBlack>();
			
			if (hudBlack != null)
				hudBlack.enabled = true;
		}
		else
		{
			DbgUtil.Error("NO CURRENT CAMERA???");
		}

	}
	
	public void Hide()
	{
		_currentKoItem = null;
		UITools.SetActive(transform, "btn_next", false);

		// Hide dereferences simulation, and HUDController.Start calls Hide, so simulation must
		// already be assigned at that point.
		Camera cam = simulation.cameraMng.GetCamera();
		
		if (cam != null)
		{
			HUDBlack hudBlack = cam.GetComponent<HUDBlack>();
			
			if (hudBlack != null)
				hudBlack.enabled = false;
		}
		
		HideChildrens();
	}

	void HideChildrens()
	{
		txtCriticalKo.SetActive(false);
		koRecoveryItem.SetActive(false);
	}

	void SetEnergyValue(GameObject obj, ShopItem item)
	{
		Transform child = obj.transform.FindChild("energy");
		StatBoostIcon icon = child.GetComponent<StatBoostIcon>();
		icon.percentage = true;
		icon.SetData("energy", item.actions[0].updgradeValues[0]);
		if (sponsored)
		{
			UITools.SetActive(obj, "sponsored", true);
			Analytics.SendDesignEvent(Analytics.EventArea.GP, "FIGHT_EQUIP", new object[]{"SponsoredView", item.weight_category, item.id});
		}			
		else
		{
			UITools.SetActive(obj, "sponsored", false);
		}			
		
		UITools.SetActive(obj, "ibtn_use", true);
	}

	/// <summary>
	/// A sponsored item goes through the ad path, and a normal item animates straight away.
	/// </summary>
	void OnUseKORecharge(GameObject go)
	{
		if (sponsored)
		{
			StartCoroutine( ShowVideo() );
		}
		else
		{
			StartCoroutine( PlayAnimation() );
		}

	}

	IEnumerator ShowVideo()
	{
		Analytics.SendDesignEvent(Analytics.EventArea.GP, "FIGHT_EQUIP", new object[]{"SponsoredUse", _currentKoItem.weight_category, _currentKoItem.id});
		yield return new WaitForSeconds(0.1f);
		offeredBy.SetActive(true);
		yield return new WaitForSeconds(1f);
		SingletonMonobehavior<AdsManager>.Instance.onAdOpened += OnAdsShown;
		SingletonMonobehavior<AdsManager>.Instance.onAdClosed += OnAdsClosed;
		// When ShowTag reports false, OnAdsClosed runs at once, which unsubscribes both handlers
		// and hides the "offered by" panel.
		if (!AdsManager.ShowTag(AdsManager.TAG_KORECOVERY, null))
			OnAdsClosed();
	}

	void OnAdsShown()
	{
		offeredBy.SetActive(false);
	}
	
	void OnAdsClosed()
	{
		// Both handlers are removed before anything else, so one ad cannot fire them again on a
		// later offer.
		SingletonMonobehavior<AdsManager>.Instance.onAdClosed -= OnAdsClosed;
		SingletonMonobehavior<AdsManager>.Instance.onAdOpened -= OnAdsShown;

		offeredBy.SetActive(false);
		// Only a completed video grants the item. A failed ad shows an alert, and any other
		// outcome leaves the panel open with nothing applied.
		if (AdsManager.IsVideoCompleted())
		{
			Analytics.SendDesignEvent(Analytics.EventArea.GP, "MONEY_ADS", new object[]{"Vungle", "SponsoredItem"});
			StartCoroutine( PlayAnimation() );
		}
		else if (AdsManager.IsFailed())
		{
			UIManager.ShowLocalizedAlert("TXT_ads_not_shown", null, "OnDialogClosed");
		}
	}

	IEnumerator PlayAnimation()
	{
		txtCriticalKo.SetActive(false);
		UITools.SetActive(koRecoveryItem, "ibtn_use", false);
		// The KO bar's world position is converted into this panel's local space, and the move and
		// shrink tweens then run together from time 0.
		Vector3 pos = transform.InverseTransformPoint(playerKoBar.position);
		Tweener tw1 = koRecoveryItem.transform.DOLocalMove(pos, tweenPosTime);
		Tweener tw2 = koRecoveryItem.transform.DOScale(new Vector3(0.1f, 0.1f, 1f), tweenScaleTime);

		Sequence seq = DOTween.Sequence();
		seq.Insert(0, tw1);
		seq.Insert(0, tw2);
		seq.Play();


		yield return seq.WaitForCompletion();


		// Scale and position are reset before the item is used, so the next Show starts from the
		// original layout.
		koRecoveryItem.transform.localScale = Vector3.one;
		koRecoveryItem.SetActive(false);	
		koRecoveryItem.transform.localPosition = localKoItemPos;
		if (simulation)
		{
			simulation.UseKoRestore(_currentKoItem);
			simulation.HideRecoveryGUI();
		}
	}

}
