/*
 * Runs the local boxer shop screen. Start wires the tab bar and the scroll view's centering
 * callback, then RefreshPage sets up the 3D preview stage and shows either the tutorial market or
 * the normal one. In the normal market, CheckRefresh decides whether to resynchronize with the
 * server before RefreshCategory fills the list for the selected tab. The selected index is stored
 * in the UI context under "Market/Base/index" on closing and read back on the next RefreshPage.
 * Buying checks free boxer slots, starts a purchase, and on confirmation hands the product to the
 * edit popup through the context.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterBaseShop: MonoBehaviour, EventPublisher.Listener {
	public GameObject stage;
	public GameObject scrollView;
	public GameObject boxerEditPopup;
	public GameObject btnClose;

	public string cameraName = "CameraMarket";
	/// <summary>
	/// Percentage of listed boxers that must be expired or hired before the market is
	/// resynchronized.
	/// </summary>
	public int refreshPercent = 80;

	private UIArrayListWrapped listView;
	public TabBar tabs;
	/// <summary>
	/// Set at the end of Start, so RefreshContents does nothing until the references Start fetches
	/// exist.
	/// </summary>
	private bool started = false;

	// Current item selection
	private int currentSelIndex = 0;
	private CharacterBase currentItem = null;
	CharacterBaseMarketplace baseMarketplace;

	void Start() {
		listView = scrollView.GetComponentInChildren<UIArrayListWrapped>();
		tabs.tabEventDelegate += OnCategoryChanged;
		currentSelIndex = 0;
		currentItem = null;

		scrollView.GetComponentInChildren<UICenterOnChild>().onFinished = OnSelectionChanged;
		baseMarketplace = CharacterManager.Instance.BaseMarketplace;

		started = true;
		RefreshPage();
	}

	private void RefreshContents() {
		if (started) {RefreshPage();}
	}

	/// <summary>
	/// Counts boxers across all categories and reports whether the expired or hired ones reach
	/// refreshPercent of the total. With 10 boxers and the default 80, the threshold is 10*80/100 =
	/// 8, so 8 or more triggers a sync. Integer division rounds down, so 7 boxers give 560/100 = 5.
	/// With no boxers the threshold is 0 and the check returns true.
	/// </summary>
	private bool CheckRefresh() {
		int nExpired = 0;
		int nTotal = 0;

		CharacterBaseMarketplace marketplace = CharacterManager.Instance.BaseMarketplace;
		foreach(string cat in CharacterAttributes.categories) {
			List<CharacterBase> characters = marketplace.GetCharactersByCategory(cat, false);
			foreach(CharacterBase item in characters) {
				nTotal++;
				if( item.expired || item.hired ) nExpired ++;
			}
		}
		return nExpired >= (nTotal * refreshPercent) / 100;
	}

	/// <summary>
	/// Saves the selected index before resetting it and unregisters from the publisher, so purchase
	/// events stop reaching this screen while it is closed.
	/// </summary>
	private void OnClosing(){
		GetComponentInChildren<UIBoxerTexture>().Release();
		stage.GetComponent<Character3DSelection>().ResetRenderStage();
		UIManager.Context.SetInt("Market/Base/index", currentSelIndex);
		currentSelIndex = 0;
		currentItem = null;

		if (!Singleton<PlayerData>.Instance.Tutorial.Completed) {
			Tutorial.Instance.DisableAllArrows();
		}
		
		EventPublisher.Unregister(this);
	}

	private void RefreshPage() {
		stage.GetComponent<Character3DSelection>().InitRenderStage(cameraName, true);
		GetComponentInChildren<UIBoxerTexture>().Init(stage.GetComponent<Character3DSelection>().mainCamera);
		currentSelIndex = UIManager.Context.GetInt("Market/Base/index");

		// Paired with Unregister in OnClosing, so the screen listens for CHARACTER_BOUGTH from
		// each refresh until it closes.
		EventPublisher.Register(this, GameEvent.CHARACTER_BOUGTH);

		if (Tutorial.Instance.MainTutorial.IsRunning) {
			ShowTutorialMarket();
		} else {
			ShowNormalMarket();
		}

		Tutorial.Instance.ShowHelpScreem(TutorText.HELP_BUYCENTRAL);
	}

	public void OnPublisherEvent(GameEvent gameEvent, params object[] args) {
		// Events are ignored while this component or its object is inactive. During the tutorial's
		// confirm-buy step, a purchase moves to the boxers menu; otherwise the list is redrawn.
		if(!(enabled && gameObject.activeSelf)) return;
		if (Tutorial.Instance.MainTutorial.IsRunning) {
			if (Tutorial.Instance.MainTutorial.IsPhase(TutorialPhase.Step6_ConfirmBuy)) {
				GameObject.Find("MainMenu").GetComponent<MainMenu>().GoToBoxers();
			}
		} else {
			// Refresh list
			listView.Refresh();
		}
	}

	///////////////////////////////////
	// TUTORIAL MARKETPLACE
	///////////////////////////////////

	private void ShowTutorialMarket() {
		btnClose.SetActive(false);

		Tutorial.Instance.MainTutorial.DoStep(TutorialPhase.Step4_ArrowMarket);
		baseMarketplace.GenerateForTutorial();
		RefreshCategory();
	}

	///////////////////////////////////
	// NORMAL MARKETPLACE
	///////////////////////////////////

	private void ShowNormalMarket() {
		listView.Contents = null;
		btnClose.SetActive(true);
		tabs.ResetBarState();

		// A fresh listing is shown at once. A stale one is first resynchronized, and the list
		// fills only when the sync command completes.
		if (!CheckRefresh()) {
			RefreshCategory();
		} else {
			var cmd = CharacterManager.Instance.SynchronizeMarket();
			cmd.OnComplete += (obj) => {
				StartCoroutine("MarketplaceUpdated");
			};
		}
	}

	/// <summary>
	/// Started by name from the sync callback, so the string passed to StartCoroutine must match
	/// this method. It waits one frame before refilling the list.
	/// </summary>
	private IEnumerator MarketplaceUpdated() {
		yield return null;
		RefreshCategory();
	}

	private void RefreshCategory() {
		string category = tabs.selection;
		List<CharacterBase> list = CharacterManager.Instance.BaseMarketplace.GetCharactersByCategory(category, !Singleton<PlayerData>.Instance.Tutorial.Completed);
		listView.Contents = list;
		// Restores the scroll position to the index read in RefreshPage or last set by
		// OnSelectionChanged.
		listView.MoveTo(currentSelIndex);
		if (Singleton<PlayerData>.Instance.Tutorial.Completed) {
			// Report market view analytics event
			Analytics.SendDesignEvent (Analytics.EventArea.GP, "MARKET_LOCAL", "View", tabs.selection);
		} else {
			// During the tutorial, the tabs arrow is hidden on the LIGHT tab and shown on every
			// other tab.
			if (category == "LIGHT") {
				Tutorial.Instance.EnableTutorialArrow("TabsArrow", false);
			} else {
				Tutorial.Instance.EnableTutorialArrow("TabsArrow", true);
			}
		}
	}

	private void OnCategoryChanged(string tab, bool active) {
		if (active) {
			// Hide stage actor
			stage.GetComponent<Character3DSelection>().HideCharacter(true);
			RefreshCategory();
			if (!Singleton<PlayerData>.Instance.Tutorial.Completed) {
				Analytics.SendOptionalEvent(Analytics.EventArea.NULL, "TUTORIAL", "Step4.1_op_ChangeCategory", true);
			}
		}
	}

	private void OnSelectionChanged(){
		GameObject center = scrollView.GetComponentInChildren<UICenterOnChild>().centeredObject;
		CharacterBase item = center.GetComponent<CharacterBaseShopItem>().product;
		// Records the centered item's position in the current list for saving on close and for
		// MoveTo, then shows that boxer on the stage.
		currentSelIndex = listView.Contents.IndexOf(item);
		stage.GetComponent<Character3DSelection>().ChangeCharacter(item);
	}

	/////////////////////// BUY ITEM
	private void OnBuyItem(GameObject item){
		if (Tutorial.Instance.MainTutorial.IsRunning) {
			Tutorial.Instance.MainTutorial.DoStep(TutorialPhase.Step5_ArrowBuy);
		}

		// currentItem is set only when a free slot exists, so OnBuyConfirm passes on the product
		// chosen by the last successful check.
		if(GetComponent<BoxerSlotCheck>().CheckEnoughtSlots()){
			currentItem = item.GetComponent<CharacterBaseShopItem>().product;
			// Confirm purchase and execute buy
			GameActivities.BeginPurchase(currentItem.price, OnBuyConfirm);
		}
	}

	private void OnBuyConfirm(){
		UIManager.Context.SetObject("Market/Base/product", currentItem);
		UIManager.ShowView(boxerEditPopup);
	}
}
