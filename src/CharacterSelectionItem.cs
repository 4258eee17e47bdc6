/*
 * Drives one slot card in a boxer selection list from a BoxerData record. The card shows either a
 * full panel (boxer present) or an empty panel (locked, buyable or open slot). Start caches child
 * widgets and wires clicks; RefreshData may arrive before Start, so the started flag defers the
 * first RefreshState until Start has run. The dirty flags updateInfo and updateStats make the info
 * and career panels rebuild once per RefreshData instead of on every panel toggle. Button clicks
 * go to parent objects by SendMessageUpwards, choosing the message from the slot's current state.
 */
using UnityEngine;

public class CharacterSelectionItem : MonoBehaviour
{
    public BoxerData data;

    public System.Action<GameObject> onCharacterSelected;
    public System.Action<GameObject> onCharacterEquip;

    public Transform fullSlot;
    public Transform emptySlot;

    private Transform mainPanel;
    private GameObject btnEquip;
    private GameObject btnStats;
    private GameObject btnTrain;
    private GameObject btnEmptyAction;
    private GameObject unlockPrice;

    /// <summary>
    /// Set at the end of Start; until then the child widgets are not cached, so RefreshState must
    /// not run.
    /// </summary>
    private bool started = false;
    /// <summary>
    /// Dirty flag cleared by RefreshInfo; set only by RefreshData, so toggling panels back and
    /// forth does not rebuild the labels.
    /// </summary>
    private bool updateInfo = false;
    /// <summary>
    /// Dirty flag cleared when the career panel is rebuilt in ShowStatsPanel; it stays set while
    /// the stats panel is hidden.
    /// </summary>
    private bool updateStats = false;


    void Start()
    {
        // Widgets are looked up by child name, so renaming these objects in the prefab breaks
        // Start with a null reference.
        btnEquip = fullSlot.FindChild("ibtn_equip").gameObject;
        btnStats = fullSlot.FindChild("ibtn_stat").gameObject;
        btnTrain = fullSlot.FindChild("ibtn_train").gameObject;
        btnEmptyAction = emptySlot.FindChild("ibtn_action").gameObject;

        unlockPrice = emptySlot.FindChild("price").gameObject;

        mainPanel = fullSlot.FindChild("boxer_info");

        UIEventListener.Get(btnEquip.gameObject).onClick = OnSelect;
        UIEventListener.Get(btnStats).onClick = ToggleStats;
        UIEventListener.Get(btnTrain).onClick = OnTraining;
        UIEventListener.Get(btnEmptyAction).onClick = OnAction;

        started = true;

        // Data may still be unassigned if RefreshData has not been called yet; RefreshState
        // dereferences data, so it is skipped here.
        if (data != null)
        {
            RefreshState();
        }
    }

    /// <summary>
    /// Callers can use this before or after Start; before Start it only stores the data and marks
    /// it dirty.
    /// </summary>
    public void RefreshData(BoxerData item)
    {
        this.data = item;

        updateStats = true;
        updateInfo = true;

        if (started)
            RefreshState();
    }


    /// <summary>
    /// Rebuilds only after a RefreshData; the flag is cleared even when nothing was rebuilt.
    /// </summary>
    void RefreshInfo() 
    {
        if (updateInfo)
        {
            UITools.SetLabelText(mainPanel, "info/txt_name", data.character.Name, false);
            UITools.SetLabelText(mainPanel, "info/txt_nickname", data.character.Alias, false);
            UITools.SetLocalizedText(mainPanel, "info/txt_category", data.character.Weight);
            UITools.SetLocalizedText(mainPanel, "info/txt_country", data.character.Nation);
            // Looks up the nation icon by the character's nation key; a nation missing from
            // NationsMap throws here.
            UITools.ChangeSpriteAtPath(mainPanel, "info/img_country/image", Singleton<GameDatabase>.Instance.NationsMap[data.character.Nation].icon, false);

            // Belts / wins
            mainPanel.GetComponentInChildren<BeltsList>().RefreshData(data.character);

            // Stats
            mainPanel.GetComponentInChildren<StatsPanel>().RefreshData(data.character);

            // Level
            mainPanel.GetComponentInChildren<LevelBar>().RefreshData(data.character);
        }

        updateInfo = false;
    }

    /// <summary>
    /// Shows at most one bubble: none for an injured boxer, the training note for the current
    /// boxer, otherwise the activities bubble.
    /// </summary>
    public void RefreshNotification()
    {
        // Nothing to show on an empty slot or before data arrives.
        if (emptySlot.gameObject.activeSelf || data == null)
        {
            return;
        }

        Transform activities = fullSlot.FindChild("activities");
        Transform trainingNote = fullSlot.FindChild("training_note");

        if (data.injured)
        {
            trainingNote.gameObject.SetActive(false);
            activities.gameObject.SetActive(false);
        }
        else if (data.character != null)
        {
            if (data.current)
            {
                activities.gameObject.SetActive(false);
                trainingNote.gameObject.SetActive(true);

                // update script
                trainingNote.GetComponent<ActivitiesBubble>().RefreshData(data.character);
            }
            else
            {
                trainingNote.gameObject.SetActive(false);
                activities.gameObject.SetActive(true);

                // update script
                activities.GetComponent<ActivitiesBubble>().RefreshData(data.character);
            }
        }
    }


    /// <summary>
    /// The slot counts as full exactly when data.character is set; data must be assigned before
    /// this is called.
    /// </summary>
    public void RefreshState()
    {
        if (data.character != null)
        {
            fullSlot.gameObject.SetActive(true);
            emptySlot.gameObject.SetActive(false);

            RefreshFullSlot();
        }
        else
        {
            fullSlot.gameObject.SetActive(false);
            emptySlot.gameObject.SetActive(true);

            RefreshEmptySlot();
        }
    }

    /// <summary>
    /// Locked slots show a buy button and price only when nextToUnlock is set; open slots always
    /// show the market button, disabled while the market feature is locked.
    /// </summary>
    private void RefreshEmptySlot()
    {
        if (data.slotLocked)
        {
            UITools.SetLocalizedText(emptySlot, "txt_empty", "TXT_locked_slot");
            UITools.SetActive(emptySlot, "img_plus", false);
            UITools.SetActive(emptySlot, "img_lock", true);
            UITools.SetActive(emptySlot, "img_lock2", false);

            if (data.nextToUnlock)
            {
                unlockPrice.SetActive(true);
                btnEmptyAction.SetActive(true);
                btnEmptyAction.GetComponent<UIImageButtonEx>().SetNormal();
                UITools.SetLocalizedText(btnEmptyAction, "TXT_buy");

                // Refresh unlock price
                UITools.FillSinglePrice(unlockPrice, data.unlockPrice);
            }
            else
            {
                unlockPrice.SetActive(false);
                btnEmptyAction.SetActive(false);
            }
        }
        else
        {
            // The market state only changes how the button and icons look; OnAction still handles
            // the click and shows the locked alert.
            bool marketOpen = Singleton<PlayerData>.Instance.Features.IsUnlocked(GameFeature.MARKET);

            unlockPrice.SetActive(false);
            UITools.SetActive(emptySlot, "img_lock", false);
            btnEmptyAction.SetActive(true);
            UITools.SetLocalizedText(btnEmptyAction, "text", "TXT_goto_market");
            UITools.SetLocalizedText(emptySlot, "txt_empty", "TXT_empty_slot");

            if (marketOpen)
            {
                UITools.SetActive(emptySlot, "img_plus", true);
                UITools.SetActive(emptySlot, "img_lock2", false);
                btnEmptyAction.GetComponent<UIImageButtonEx>().SetNormal();
            }
            else
            {
                UITools.SetActive(emptySlot, "img_plus", false);
                UITools.SetActive(emptySlot, "img_lock2", true);
                btnEmptyAction.GetComponent<UIImageButtonEx>().SetDisabled();
            }
        }
    }


    /// <summary>
    /// Button text follows state: an injured current boxer gets a heal button with stats and
    /// training hidden, a healthy current boxer gets equip, and any other boxer gets select.
    /// </summary>
    private void RefreshFullSlot()
    {
        if (data.current)
        {
            if (data.injured)
            {
                btnStats.SetActive(false);
                btnTrain.SetActive(false);
                UITools.SetLocalizedText(btnEquip, "TXT_heal");
            }
            else
            {
                btnStats.SetActive(true);
                RefreshTrainButton();
                UITools.SetLocalizedText(btnEquip, "TXT_equip");
            }
        }
        else
        {
            btnStats.SetActive(false);
            btnTrain.SetActive(false);
            UITools.SetLocalizedText(btnEquip, "TXT_select");
        }

        // The equip button stays disabled until the tutorial is completed, whatever the slot
        // state.
        if (Singleton<PlayerData>.Instance.Tutorial.Completed)
        {
            btnEquip.GetComponent<UIImageButtonEx>().isEnabled = true;
        }
        else
        {
            btnEquip.GetComponent<UIImageButtonEx>().isEnabled = false;
        }

        // statsPressed is stored on the BoxerData, so the chosen panel survives a refresh or a
        // rebuild of this card.
        if (data.statsPressed)
        {
            ShowStatsPanel(true);
            ShowDescriptionPanel(false);
        }
        else
        {
            ShowStatsPanel(false);
            ShowDescriptionPanel(true);
        }

        // Runs last so the bubble reflects the state just applied to the full slot.
        RefreshNotification();
    }

    /// <summary>
    /// Hidden during the main tutorial; otherwise shown but disabled when the boxer is in a running
    /// challenge or training is locked.
    /// </summary>
    private void RefreshTrainButton()
    {
        if (SingletonMonobehavior<Tutorial>.Instance.MainTutorial.IsRunning)
        {
            btnTrain.SetActive(false);
        }
        else
        {
            bool disabled = Singleton<ChallengeManager>.Instance.HasRunningChallenge(data.character) ||
                            data.character.HasTrainingLocked();

            btnTrain.SetActive(true);
            if (disabled)
                btnTrain.GetComponent<UIImageButtonEx>().SetDisabled();
            else
                btnTrain.GetComponent<UIImageButtonEx>().SetNormal();
        }
    }

    /// <summary>
    /// Flips the stored choice and swaps panels; analytics is sent only when the stats panel opens,
    /// with a tutorial step event while the main tutorial runs.
    /// </summary>
    private void ToggleStats(GameObject go)
    {
        data.statsPressed = !data.statsPressed;
        
        ShowStatsPanel(data.statsPressed);
        ShowDescriptionPanel(!data.statsPressed);
        if (data.statsPressed)
        {
            if (SingletonMonobehavior<Tutorial>.Instance.MainTutorial.IsRunning)
                Analytics.SendOptionalEvent(Analytics.EventArea.NULL, "TUTORIAL", "Step7.1_op_BoxerStat");
            else
                Analytics.SendDesignEvent(Analytics.EventArea.GP, "BOXER", "Stats");
        }
    }

    private void ShowStatsPanel(bool show)
    {
        if (show)
        {
            mainPanel.transform.FindChild("statistics").gameObject.SetActive(true);
        }
        else
        {
            mainPanel.transform.FindChild("statistics").gameObject.SetActive(false);
        }

        // Always update stats to show new levels
        if (show && updateStats)
        {
            mainPanel.GetComponentInChildren<CharacterCareerPanel>().RefreshData(data.character);
            updateStats = false;
        }
    }

    private void ShowDescriptionPanel(bool show)
    {
        mainPanel.transform.FindChild("info").gameObject.SetActive(show);
        mainPanel.transform.FindChild("level").gameObject.SetActive(show);
        mainPanel.transform.FindChild("belts").gameObject.SetActive(show);

        if (show)
            RefreshInfo();
    }

    /// <summary>
    /// Routes the equip button by state: current and injured sends OnHealNow, current and healthy
    /// sends OnCharacterEquip, otherwise OnCharacterSelected.
    /// </summary>
    private void OnSelect(GameObject go)
    {
        if (data.current)
        {
            if (data.injured)
            {
                SendMessageUpwards("OnHealNow", gameObject);
            }
            else
            {
                SendMessageUpwards("OnCharacterEquip", gameObject);
            }
        }
        else
        {
            SendMessageUpwards("OnCharacterSelected", gameObject);
        }
    }

    private void OnTraining(GameObject go)
    {
        SendMessageUpwards("OnCharacterTraining", gameObject);
    }

    /// <summary>
    /// For a slot that is not next to unlock, a locked market shows how many arena wins remain, for
    /// example 10 required minus 7 won gives 3.
    /// </summary>
    private void OnAction(GameObject go)
    {
        if(data.nextToUnlock)
        {
            SendMessageUpwards("OnBuySlot", gameObject);
        }
        else
        {
            if (Singleton<PlayerData>.Instance.Features.IsLocked(GameFeature.MARKET))
            {
                int visDiff = Singleton<GameDatabase>.Instance.Configuration.marketUnlockVictories - Singleton<PlayerData>.Instance.Stats.GetTotalArenaWins();
                UIManager.ShowAlert(TextManager.GetFormattedText("TXT_feature_locked", visDiff), 
                                    null, 
                                    "OnDialogClosed");
            }
            else
            {
                SendMessageUpwards("OnGotoMarket", gameObject);
            }
        }
    }

}
