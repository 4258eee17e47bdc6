/*
 * Drives the boxer selection screen: a scroll list with one item per configured gym slot, a 3D
 * stage showing the centred boxer, and tutorial arrows and hints. Items are instantiated hidden in
 * Awake and moved into the scroll list in Start. Update runs a deferred page rebuild and a
 * tutorial check whenever the refresh or showTutor flags are set. RefreshCharacters fills the
 * shared _listAdapter from owned boxers, the player's slot count and the slot config, pushes each
 * entry to its item and recentres the list. Item callbacks handle selection, equip, training,
 * healing and slot purchase, and a purchase ends with a server request.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoxerSelection : MonoBehaviour, EventPublisher.Listener
{
	public GameObject scrollView;
	public GameObject equipView;
	public GameObject trainingView;
	public GameObject stage;
	public Transform trainingSpinner;
	public Transform injuryObject;
	public GameObject boxerItemPrefab;

	/// <summary>
	/// Child named "list" of the scroll view, found in Start. Its children are the pooled items in
	/// the order they were reparented, so child i shows _listAdapter[i].
	/// </summary>
	private Transform scrollList;
	/// <summary>
	/// Index into _listAdapter and scrollList of the selected boxer. It is reset to 0 on every
	/// RefreshCharacters and taken from slotNumber when the player picks an item.
	/// </summary>
	private int _currentSelection;
	/// <summary>
	/// Slot being bought, held from OnBuySlot until OnBuySlotComplete clears it.
	/// </summary>
	private BoxerData _unlockingSlot;
	/// <summary>
	/// One BoxerData per configured slot, created on the first RefreshCharacters and reused after
	/// that. Items receive these same objects through RefreshData, and their data field is read
	/// back in the callbacks.
	/// </summary>
	private List<BoxerData> _listAdapter;
	private UIBoxerTexture boxerTexture;
	/// <summary>
	/// Set by Start and RefreshContents and consumed in Update, so the page rebuild happens on a
	/// later frame.
	/// </summary>
	private bool refresh = false;
	private bool showTutor = false;
	private int phase = 0;
	/// <summary>
	/// Items made by InitList. Start indexes them up to numSlots, the same count InitList reads
	/// from the config.
	/// </summary>
	private List<GameObject> pool;
    private QuickSkipHealing quickHeal;

	private void Awake()
	{
		// The pool must exist before InitList adds to it, and Start, which runs after Awake, reads
		// it.
		pool = new List<GameObject>();
		InitList();
	}

	// Use this for initialization
	void Start()
	{
		BoxerSlots slotsConfig = Singleton<GameDatabase>.Instance.BoxerSlotsConfig;
		scrollView.GetComponentInChildren<UICenterOnChild>().onFinished = OnSelectionChanged;
		scrollList = scrollView.transform.FindChild("list");
        // Healing helper added at runtime and used by OnHealNow.
        quickHeal = gameObject.AddComponent<QuickSkipHealing>();
		// Sets capacity only. The list stays empty until RefreshCharacters fills it.
		_listAdapter = new List<BoxerData>(slotsConfig.numSlots);
		for (int i = 0; i < slotsConfig.numSlots; ++i)
		{
			GameObject newItem = pool[i];
			// InitList hid items from the hierarchy. They are shown again now that they belong to
			// the list.
			newItem.hideFlags = HideFlags.None;
			newItem.transform.parent = scrollList;
			newItem.transform.localPosition = Vector3.zero;
			newItem.SetActive(true);
		}
		// Defers the first RefreshPage to Update.
		refresh = true;
		boxerTexture = transform.FindChild("boxer/BoxerTexture").GetComponent<UIBoxerTexture>();
		// Handled in OnPublisherEvent and unregistered in OnDestroy.
		EventPublisher.Register(this,
		                        GameEvent.TRAINING_CONSUMED,
		                        GameEvent.TRAINING_COMPLETED,
		                        GameEvent.CHARACTER_BOUGTH);
	}

	// Update is called once per frame
	void Update()
	{
		if (refresh)
		{
			RefreshPage();
		}
		// Checked after the refresh in the same frame, so a RefreshPage leads straight into
		// ShowTutor.
		if (showTutor)
		{
			ShowTutor();
		}
	}

	/// <summary>
	/// Instantiates one item per configured slot under this object, hidden from the hierarchy, at
	/// unit scale and on this object's layer. Start later moves them under the scroll list.
	/// </summary>
	private void InitList()
	{
		BoxerSlots slotsConfig = Singleton<GameDatabase>.Instance.BoxerSlotsConfig;
		for (int i = 0; i < slotsConfig.numSlots; ++i)
		{
			Vector3 pos = transform.localPosition;
			GameObject item = Instantiate(boxerItemPrefab, pos, Quaternion.identity) as GameObject;
			item.hideFlags = HideFlags.HideInHierarchy;
			item.transform.parent = transform;
			item.transform.localScale = Vector3.one;
			item.layer = gameObject.layer;
			pool.Add(item);
		}
	}

	void OnDestroy()
	{
		EventPublisher.Unregister(this);
	}

	/// <summary>
	/// Teardown when the screen closes. It releases the render texture and stage, clears the
	/// tutorial arrow flags and the focus key, and hides the list and boxer texture. RefreshPage
	/// turns the list and texture back on.
	/// </summary>
	public void OnClosing()
	{
		// Release character render stage.
		GetComponentInChildren<UIBoxerTexture>().Release();
		stage.GetComponent<Character3DSelection>().ResetRenderStage();
		// Disable arrows.
		UIManager.Context.SetBool("ShowTrainingArrow", false);
		UIManager.Context.SetBool("BoxerSelFreeSlotMode", false);
		SingletonMonobehavior<Tutorial>.Instance.DisableAllArrows();
		// Activate Boxers tab.
		if (SingletonMonobehavior<Tutorial>.Instance.MainTutorial.IsRunning)
		{
			UIManager.Instance.GetMenuBar().EnableTab("tab_boxers", false);
		}
		// Without this key the next RefreshCharacters selects the current character.
		UIManager.Context.RemoveKey("BoxerSeleFocus");
		scrollList.gameObject.SetActive(false);
		boxerTexture.gameObject.SetActive(false);
	}

	/// <summary>
	/// Sets up the stage and hides the spinner and injury marker now. The rest of the rebuild runs
	/// in RefreshPage on the next Update.
	/// </summary>
	public void RefreshContents()
	{
		refresh = true;
		stage.GetComponent<Character3DSelection>().InitRenderStage("CameraLarge", false);
		trainingSpinner.gameObject.SetActive(false);
		injuryObject.gameObject.SetActive(false);
	}

	public void OnPublisherEvent(GameEvent eventMask, params object[] param)
	{
		// Events are ignored while the screen is disabled or inactive, and RefreshPage rebuilds
		// everything when it opens again.
		if (!enabled || !gameObject.activeSelf)
		{
			return;
		}
		if (eventMask == GameEvent.CHARACTER_BOUGTH)
		{
			// If a boxer has been bought, recreate the list.
			scrollList.GetComponentInParent<UIDraggablePanel>().ResetPosition();
			RefreshCharacters();
		}
		else
		{
			// If boxers are changed, update boxer items.
			foreach (Transform listItem in scrollList)
			{
				listItem.GetComponent<CharacterSelectionItem>().RefreshNotification();
			}
			RefreshTrainingSpinner();
		}
	}

	//------------------------------
	// Private methods
	//------------------------------

	private void RefreshPage()
	{
		stage.GetComponent<Character3DSelection>().InitRenderStage("CameraLarge", false);
		trainingSpinner.gameObject.SetActive(false);
		boxerTexture.gameObject.SetActive(true);
		boxerTexture.Init(stage.GetComponent<Character3DSelection>().mainCamera);
		scrollList.gameObject.SetActive(true);
		scrollList.GetComponentInParent<UIDraggablePanel>().ResetPosition();
		RefreshCharacters();
		refresh = false;
		showTutor = true;
	}

	/// <summary>
	/// During the main tutorial it acts only at the confirm-buy or fight-arrow phases, showing the
	/// fight prompt. Otherwise it picks one message in order: injury dialog, free-training arrow
	/// when no training is pending, equip arrow after too many losses, else the help screen. Injury
	/// and loss events are consumed so each shows once.
	/// </summary>
	private void ShowTutor()
	{
		if (SingletonMonobehavior<Tutorial>.Instance.MainTutorial.IsRunning)
		{
			if (SingletonMonobehavior<Tutorial>.Instance.MainTutorial.IsPhase(TutorialPhase.Step6_ConfirmBuy))
			{
				SingletonMonobehavior<Tutorial>.Instance.MainTutorial.DoStep(TutorialPhase.Step7_PopupTutGym7);
				SingletonMonobehavior<Tutorial>.Instance.ShowTutor(TutorText.TUTOR_GYM_STEP_7, () => TutorGotoFight());
			}
			else if (SingletonMonobehavior<Tutorial>.Instance.MainTutorial.IsPhase(TutorialPhase.Step8_ArrowFight))
			{
				SingletonMonobehavior<Tutorial>.Instance.ShowTutor(TutorText.TUTOR_GYM_STEP_7, () => TutorGotoFight());
			}
		}
		else
		{
			Character current = CharacterManager.CurrentCharacter();
			var showTrainingArrow = UIManager.Context.GetBool("ShowTrainingArrow");
			var hasTooManyLoses = GameManager.Instance.Events.GetEventForCharacter(GameEvents.BoxerEvent.TOO_MANY_LOSES, current);
			var isInjured = GameManager.Instance.Events.GetEventForCharacter(GameEvents.BoxerEvent.INJURED, current);
			if (isInjured)
			{
				// Show injured message
				GameManager.Instance.Events.ConsumeEvent(GameEvents.BoxerEvent.INJURED, current);
				SingletonMonobehavior<Tutorial>.Instance.ShowTutorDialog(GameActivities.BuildInjuredMessage(current), 0.25f);
			}
			else if (showTrainingArrow && Singleton<TrainingManager>.Instance.GetNumPendingActivities() == 0)
			{
				// Show training arrow, the first training is free.
				_listAdapter[_currentSelection].showTrainArrow = true;
				TutorShowTrainingArrow(_currentSelection);
			}
			else if (hasTooManyLoses)
			{
				// Show equip arrow.
				GameManager.Instance.Events.ConsumeEvent(GameEvents.BoxerEvent.TOO_MANY_LOSES, current);
				_listAdapter[_currentSelection].showEquipArrow = true;
				SingletonMonobehavior<Tutorial>.Instance.ShowHint(TutorText.HINT_BUY_ITEM, () => TutorShowEquipArrow(_currentSelection));
			}
			else
			{
				// Show boxers help screen.
				SingletonMonobehavior<Tutorial>.Instance.ShowHelpScreem(TutorText.HELP_BOXERS, false);
			}
		}
		showTutor = false;
	}

	/// <summary>
	/// Subscribes before starting the tutorial challenge so the start callback is not missed. The
	/// handler unsubscribes itself, so one call leads to one match start.
	/// </summary>
	private void TutorGotoFight()
	{
		Singleton<ChallengeManager>.Instance.OnMatchStarted += HandleOnChallengeStarted;
		Singleton<ChallengeManager>.Instance.StartTutorialChallenge();
	}

	private void HandleOnChallengeStarted(Challenge challenge)
	{
		Singleton<ChallengeManager>.Instance.OnMatchStarted -= HandleOnChallengeStarted;
		GetComponent<MatchLoader>().StartChallengeMatch(challenge);
	}

	/// <summary>
	/// Points the small arrow at the equip button of child item, which must be a valid index in the
	/// scroll list.
	/// </summary>
	private void TutorShowEquipArrow(int item)
	{
		Transform elem = scrollList.GetChild(item);
		SingletonMonobehavior<Tutorial>.Instance.EnableTutorialArrow("SmallRightArrow", true);
		SingletonMonobehavior<Tutorial>.Instance.SetArrowTarget("SmallRightArrow", elem.transform.FindChild("BC_FullSlot/ibtn_equip"));
		_listAdapter[item].showEquipArrow = true;
	}

	/// <summary>
	/// Points the item arrow at the train button of child item and flags that entry.
	/// </summary>
	private void TutorShowTrainingArrow(int item)
	{
		Transform elem = scrollList.GetChild(item);
		SingletonMonobehavior<Tutorial>.Instance.EnableTutorialArrow("ItemArrow", true);
		SingletonMonobehavior<Tutorial>.Instance.SetArrowTarget("ItemArrow", elem.FindChild("BC_FullSlot/ibtn_train"));
		_listAdapter[item].showTrainArrow = true;
	}

	/// <summary>
	/// Fills slots in three ranges. Example with 5 configured slots, 2 boxers and 3 gym slots:
	/// slots 0–1 get the boxers, slot 2 is empty and unlocked, and slots 3–4 are locked, with slot
	/// 3 marked next to unlock if the market is unlocked. Each range indexes _listAdapter directly,
	/// so neither count may exceed numSlots.
	/// </summary>
	private void RefreshCharacters()
	{
		var characters = Singleton<CharacterManager>.Instance.Characters;
		Character current = CharacterManager.CurrentCharacter();
		var realSlots = Singleton<PlayerData>.Instance.GymSlotCount;
		var numBoxers = characters.Count;
		var unlockMarket = Singleton<PlayerData>.Instance.Features.IsUnlocked(GameFeature.MARKET);
		BoxerSlots slotsConfig = Singleton<GameDatabase>.Instance.BoxerSlotsConfig;
		// Built once from the slot config. Later calls overwrite the same objects.
		if (_listAdapter.Count == 0)
		{
			for (int slot = 0; slot < slotsConfig.numSlots; ++slot)
			{
				_listAdapter.Add(new BoxerData(slot,
				                               slotsConfig.slotParams[slot].locked,
				                               slotsConfig.slotParams[slot].coins,
				                               slotsConfig.slotParams[slot].gems));
			}
		}
		_currentSelection = 0;
		// A character stored under this key overrides the current character as the one selected.
		Character focus = UIManager.Context.GetObject<Character>("BoxerSeleFocus");
		if (focus != null)
		{
			current = focus;
		}
		for (int i = 0; i < numBoxers; ++i)
		{
			Character character = characters.Get(i);
			BoxerData boxerData = _listAdapter[i];
			boxerData.character = character;
			boxerData.injured = character.Injured;
			if (boxerData.character == current)
			{
				boxerData.current = true;
				_currentSelection = i;
			}
			else
			{
				boxerData.current = false;
			}
			// Owned slots show no price and no arrows. ShowTutor may turn an arrow back on
			// afterwards.
			boxerData.unlockPrice = VirtualCurrency.Zero;
			boxerData.showEquipArrow = false;
			boxerData.showTrainArrow = false;
			boxerData.statsPressed = false;
			boxerData.nextToUnlock = false;
		}
		for (int i = numBoxers; i < realSlots; ++i)
		{
			BoxerData boxerData = _listAdapter[i];
			boxerData.unlockPrice = VirtualCurrency.Zero;
			boxerData.slotLocked = false;
			boxerData.nextToUnlock = false;
			// SetEmpty keeps slotLocked and the price, so those are set explicitly here.
			boxerData.SetEmpty();
		}
		for (int i = realSlots; i < slotsConfig.numSlots; ++i)
		{
			BoxerData boxerData = _listAdapter[i];
			boxerData.slotLocked = true;
			boxerData.nextToUnlock = unlockMarket && i == realSlots;
			boxerData.SetEmpty();
		}
		for (int i = 0; i < _listAdapter.Count; ++i)
		{
			scrollList.GetChild(i).GetComponent<CharacterSelectionItem>().RefreshData(_listAdapter[i]);
		}
		// In free-slot mode the list centres on the first free slot instead of the selection, but
		// only while some slot is still locked.
		var selectFreeSlot = UIManager.Context.GetBool("BoxerSelFreeSlotMode");
		if (selectFreeSlot && Singleton<PlayerData>.Instance.GymSlotCount < scrollList.childCount)
		{
			var freeSlot = scrollList.GetChild(Singleton<PlayerData>.Instance.FirstFreeSlot);
			scrollList.GetComponent<UICenterOnChild>().Recenter(freeSlot.gameObject, true);
		}
		else
		{
			var selection = scrollList.GetChild(_currentSelection);
			scrollList.GetComponent<UICenterOnChild>().Recenter(selection.gameObject, true);
		}
		showTutor = true;
	}

	/// <summary>
	/// Reads the centred item's data and shows the spinner on it only if that boxer is training.
	/// For an empty slot the spinner is left as it was.
	/// </summary>
	private void RefreshTrainingSpinner()
	{
		GameObject item = scrollList.GetComponent<UICenterOnChild>().centeredObject;
		BoxerData data = item.GetComponent<CharacterSelectionItem>().data;
		stage.GetComponent<Character3DSelection>().UpdateBoxerAnim();
		if (data.character != null)
		{
			if (data.character.IsTraining())
			{
				trainingSpinner.gameObject.SetActive(true);
				trainingSpinner.GetComponent<AttachToObject>().target = item.transform;
			}
			else
			{
				trainingSpinner.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Runs when centring finishes. It shows the centred boxer on the stage, or null for an empty
	/// slot, and attaches the training spinner and injury marker to the item, using the injured
	/// flag cached by RefreshCharacters.
	/// </summary>
	private void OnSelectionChanged()
	{
		GameObject item = scrollList.GetComponent<UICenterOnChild>().centeredObject;
		BoxerData data = item.GetComponent<CharacterSelectionItem>().data;
		stage.GetComponent<Character3DSelection>().ChangeCharacter(data.character);
		if (data.character != null)
		{
			if (data.character.IsTraining())
			{
				trainingSpinner.gameObject.SetActive(true);
				trainingSpinner.GetComponent<AttachToObject>().target = item.transform;
			}
			else
			{
				trainingSpinner.gameObject.SetActive(false);
			}
			if (data.injured)
			{
				injuryObject.gameObject.SetActive(true);
				injuryObject.GetComponent<AttachToObject>().target = item.transform;
				injuryObject.GetComponent<CharacterInjured>().item = item;
			}
			else
			{
				injuryObject.gameObject.SetActive(false);
			}
		}
	}

	// ------------------------------------
	// Callbacks
	// ------------------------------------

	private void OnCharacterSelected(GameObject item)
	{
		var newData = item.GetComponent<CharacterSelectionItem>().data;
		if (_listAdapter[_currentSelection] != null)
		{
			_listAdapter[_currentSelection].current = false;
			_listAdapter[_currentSelection].statsPressed = false;
			if (_listAdapter[_currentSelection].showTrainArrow)
			{
				SingletonMonobehavior<Tutorial>.Instance.EnableTutorialArrow("ItemArrow", false);
			}
			if (_listAdapter[_currentSelection].showEquipArrow)
			{
				SingletonMonobehavior<Tutorial>.Instance.EnableTutorialArrow("SmallRightArrow", false);
			}
			_listAdapter[_currentSelection].showTrainArrow = false;
			_listAdapter[_currentSelection].showEquipArrow = false;
		}
		newData.current = true;
		newData.statsPressed = false;
		_currentSelection = newData.slotNumber;
		RefreshAllItems();
		CharacterManager.SetCurrent(newData.character);
		Analytics.SendDesignEvent(Analytics.EventArea.GP, "BOXER", "Select");
	}

	private void RefreshAllItems()
	{
		foreach (Transform listItem in scrollList)
		{
			listItem.GetComponent<CharacterSelectionItem>().RefreshState();
		}
	}

	private void OnCharacterEquip(GameObject item)
	{
		Analytics.SendDesignEvent(Analytics.EventArea.GP, "BOXER", "Equip");
		UIManager.ShowView(equipView, UIManager.OpenMode.SubPanel, null);
	}

	/// <summary>
	/// Blocked when training is locked and none is running, or while the boxer has a running
	/// challenge. Otherwise it opens the training view.
	/// </summary>
	private void OnCharacterTraining(GameObject item)
	{
        Character character = CharacterManager.CurrentCharacter();
        if (!character.HasRunningTraining() && character.HasTrainingLocked())
        {
            UIManager.ShowLocalizedAlert("TXT_training_locked", null, "OnDialogClosed");
        }
        else if (Singleton<ChallengeManager>.Instance.HasRunningChallenge(character))
        {
            UIManager.ShowLocalizedAlert("TXT_alert_training_disabled", null, "OnDialogClosed");
        }
        else
        {
            Analytics.SendDesignEvent(Analytics.EventArea.GP, "BOXER", "Training");
            UIManager.ShowView(trainingView, UIManager.OpenMode.SubPanel, null);
        }
	}

	private void OnGotoMarket(GameObject item)
	{
		Analytics.SendDesignEvent(Analytics.EventArea.GP, "BOXER", "SlotGotoMarket");
		MainMenu.GetInstance().GoToMarket();
	}

    private void OnHealNow(GameObject item)
    {
        // Heals the boxer of the tapped item, which may differ from the selected one.
        BoxerData data = item.GetComponent<CharacterSelectionItem>().data;
        quickHeal.QuickHeal(data.character);
    }

	/// <summary>
	/// Keeps the slot and starts the purchase with its unlock price, passing SendBuySlotRequest as
	/// the step that follows.
	/// </summary>
	private void OnBuySlot(GameObject item)
	{
		var elem = item.GetComponent<CharacterSelectionItem>();
		_unlockingSlot = elem.data;
		GameActivities.BeginPurchase(_unlockingSlot.unlockPrice, SendBuySlotRequest);
	}

	/// <summary>
	/// Sends the slot index with GameActivities.LastPrice, the price kept by the purchase flow, as
	/// the cost.
	/// </summary>
	private void SendBuySlotRequest()
	{
		var cmd = new ChallengeCommand(HttpVerb.Post, "/me/gym/slots");
		cmd.SetArg("slot", _unlockingSlot.slotNumber);
		cmd.SetArg("cost.coins", GameActivities.LastPrice.coins);
		cmd.SetArg("cost.gems", GameActivities.LastPrice.gems);
		cmd.OnComplete += OnBuySlotComplete;
		cmd.Send();
	}

	/// <summary>
	/// Applies the cost, updates the player's slots and marks the entry at the new slot count as
	/// next to unlock. Example: if GymSlotCount is 3 afterwards with 5 slots, _listAdapter[3] is
	/// flagged; at 5, no entry is flagged.
	/// </summary>
	private void OnBuySlotComplete(AsyncCommand cmd)
	{
		GameActivities.ApplyPriceCost("Slot", _unlockingSlot.slotNumber.ToString());
		Singleton<PlayerData>.Instance.UnlockSlot(Singleton<GameDatabase>.Instance.BoxerSlotsConfig.numSlots);
		_unlockingSlot.slotLocked = false;
		_unlockingSlot.nextToUnlock = false;
		BoxerSlots slotsConfig = Singleton<GameDatabase>.Instance.BoxerSlotsConfig;
		if (Singleton<PlayerData>.Instance.GymSlotCount < slotsConfig.numSlots)
		{
			_listAdapter[Singleton<PlayerData>.Instance.GymSlotCount].nextToUnlock = true;
		}
		_unlockingSlot = null;
		Analytics.SendValueEvent(Analytics.EventArea.GP, "BOXER", "SlotBuy");
		RefreshAllItems();
	}
}
