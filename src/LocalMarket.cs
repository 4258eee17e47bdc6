/*
 * Runs the base marketplace screen where boxers are hired. Category tabs choose which offers fill
 * a wrapped list, and the centered offer is shown on a 3D stage. Outside the main tutorial, it
 * first counts how many offers are expired or hired and, at refreshPercent of them, resynchronizes
 * the market before showing a category. During the tutorial it shows randomized tutorial templates
 * and steps through tutorial phases. Buying checks gym slots, runs the purchase, then opens the
 * boxer edit popup, and a bought event either refreshes the list or advances the tutorial.
 */
using System;
using System.Collections;
using UnityEngine;

public class LocalMarket : MonoBehaviour, EventPublisher.Listener
{
	public string cameraName = "CameraMarket";

	/// <summary>
	/// Percentage of stale offers, either expired or hired, at which the market is resynchronized.
	/// </summary>
	public int refreshPercent = 80;

	public GameObject stage;

	public GameObject scrollView;

	public GameObject boxerEditPopup;

	public GameObject btnClose;

	private UIArrayListWrapped listView;

	public TabBar tabs;

	private bool started;

	private int currentSelIndex;

	private CharacterBase currentItem;

	private CharacterBaseMarketplace baseMarketplace;

	private void Start()
	{
		listView = scrollView.GetComponentInChildren<UIArrayListWrapped>();
		tabs.tabEventDelegate += OnCategoryChanged;
		currentSelIndex = 0;
		currentItem = null;
		scrollView.GetComponentInChildren<UICenterOnChild>().onFinished = OnSelectionChanged;
		baseMarketplace = Singleton<CharacterManager>.Instance.BaseMarketplace;
		started = true;
		RefreshPage();
	}

	private void RefreshContents()
	{
		if (started)
		{
			RefreshPage();
		}
	}

	private void OnDestroy()
	{
		EventPublisher.Unregister(this);
	}

	private bool CheckRefresh()
	{
		int num = 0;
		int num2 = 0;
		CharacterBaseMarketplace baseMarketplace = Singleton<CharacterManager>.Instance.BaseMarketplace;
		string[] categories = CharacterAttributes.categories;
		foreach (string cat in categories)
		{
			foreach (CharacterBase charactersByCategory in baseMarketplace.GetCharactersByCategory(cat, false))
			{
				num2++;
				if (charactersByCategory.expired || charactersByCategory.hired)
				{
					num++;
				}
			}
		}
		// Integer threshold: 10 offers at 80 percent gives 8, so 8 stale offers trigger a refresh.
		// With no offers the threshold is 0, so a refresh always triggers.
		int num3 = num2 * refreshPercent / 100;
		return num >= num3;
	}

	private void OnClosing()
	{
		GetComponentInChildren<UIBoxerTexture>().Release();
		stage.GetComponent<Character3DSelection>().ResetRenderStage();
		// Saves the centered index so RefreshPage can restore the list position next time.
		UIManager.Context.SetInt("Market/Base/index", currentSelIndex);
		currentSelIndex = 0;
		currentItem = null;
		if (!Singleton<PlayerData>.Instance.Tutorial.Completed)
		{
			SingletonMonobehavior<Tutorial>.Instance.DisableAllArrows();
		}
		EventPublisher.Unregister(this);
	}

	private void RefreshPage()
	{
		stage.GetComponent<Character3DSelection>().InitRenderStage(cameraName, true);
		GetComponentInChildren<UIBoxerTexture>().Init(stage.GetComponent<Character3DSelection>().mainCamera);
		currentSelIndex = UIManager.Context.GetInt("Market/Base/index");
		// Registered on every refresh, and unregistered in both OnClosing and OnDestroy.
		EventPublisher.Register(this, GameEvent.CHARACTER_BOUGTH);
		if (SingletonMonobehavior<Tutorial>.Instance.MainTutorial.IsRunning)
		{
			ShowTutorialMarket();
		}
		else
		{
			ShowNormalMarket();
		}
		SingletonMonobehavior<Tutorial>.Instance.ShowHelpScreem(TutorText.HELP_BUYCENTRAL, false);
	}

	public void OnPublisherEvent(GameEvent gameEvent, params object[] args)
	{
		// Ignores events while this screen is disabled or inactive.
		if (base.enabled && base.gameObject.activeSelf)
		{
			if (SingletonMonobehavior<Tutorial>.Instance.MainTutorial.IsRunning)
			{
				if (SingletonMonobehavior<Tutorial>.Instance.MainTutorial.IsPhase(TutorialPhase.Step6_ConfirmBuy))
				{
					GameObject.Find("MainMenu").GetComponent<MainMenu>().GoToBoxers(null);
				}
			}
			else
			{
				listView.Refresh();
			}
		}
	}

	private void ShowTutorialMarket()
	{
		btnClose.SetActive(false);
		SingletonMonobehavior<Tutorial>.Instance.MainTutorial.DoStep(TutorialPhase.Step4_ArrowMarket);
		baseMarketplace.GenerateForTutorial();
		RefreshCategory();
	}

	private void ShowNormalMarket()
	{
		// The list is emptied first so that old offers are not shown while a resync may be
		// pending.
		listView.Contents = null;
		btnClose.SetActive(true);
		tabs.ResetBarState();
		if (CheckRefresh())
		{
			Singleton<CharacterManager>.Instance.SynchronizeMarket().OnComplete += delegate
			{
				// The coroutine is started by name and waits one frame before filling the list.
				StartCoroutine("MarketplaceUpdated");
			};
		}
		else
		{
			RefreshCategory();
		}
	}

	private IEnumerator MarketplaceUpdated()
	{
		yield return null;
		RefreshCategory();
	}

	private void RefreshCategory()
	{
		string selection = tabs.selection;
		// The tutorial flag here follows the player's completed-tutorial state, not whether the
		// main tutorial is running.
		var charactersByCategory = Singleton<CharacterManager>.Instance.BaseMarketplace.GetCharactersByCategory(selection, !Singleton<PlayerData>.Instance.Tutorial.Completed);
		listView.Contents = charactersByCategory;
		listView.MoveTo(currentSelIndex);
		if (Singleton<PlayerData>.Instance.Tutorial.Completed)
		{
			Analytics.SendDesignEvent(Analytics.EventArea.GP, "MARKET_LOCAL", "View", tabs.selection);
		}
		else if (selection == "LIGHT")
		{
			// While the tutorial is incomplete, the tabs arrow is hidden on LIGHT and shown on the
			// other tabs.
			SingletonMonobehavior<Tutorial>.Instance.EnableTutorialArrow("TabsArrow", false);
		}
		else
		{
			SingletonMonobehavior<Tutorial>.Instance.EnableTutorialArrow("TabsArrow", true);
		}
	}

	private void OnCategoryChanged(string tab, bool active)
	{
		if (active)
		{
			stage.GetComponent<Character3DSelection>().HideCharacter(true);
			RefreshCategory();
			if (!Singleton<PlayerData>.Instance.Tutorial.Completed)
			{
				Analytics.SendOptionalEvent(Analytics.EventArea.NULL, "TUTORIAL", "Step4.1_op_ChangeCategory", true);
			}
		}
	}

	private void OnSelectionChanged()
	{
		GameObject centeredObject = scrollView.GetComponentInChildren<UICenterOnChild>().centeredObject;
		CharacterBase product = centeredObject.GetComponent<CharacterBaseShopItem>().product;
		// Keeps the index of the centered offer within the current category's list.
		currentSelIndex = listView.Contents.IndexOf(product);
		stage.GetComponent<Character3DSelection>().ChangeCharacter(product);
	}

	private void OnBuyItem(GameObject item)
	{
		if (SingletonMonobehavior<Tutorial>.Instance.MainTutorial.IsRunning)
		{
			SingletonMonobehavior<Tutorial>.Instance.MainTutorial.DoStep(TutorialPhase.Step5_ArrowBuy);
		}
		// The purchase starts only when BoxerSlotCheck reports enough slots.
		if (GetComponent<BoxerSlotCheck>().CheckEnoughtSlots())
		{
			currentItem = item.GetComponent<CharacterBaseShopItem>().product;
			GameActivities.BeginPurchase(currentItem.price, OnBuyConfirm);
		}
	}

	private void OnBuyConfirm()
	{
		// The chosen offer reaches the edit popup through the UI context.
		UIManager.Context.SetObject("Market/Base/product", currentItem);
		UIManager.ShowView(boxerEditPopup, UIManager.OpenMode.View, null);
	}
}
