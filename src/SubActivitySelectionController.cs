/*
 * Lists the sub-activities of the training category whose index is stored in the UI context, and
 * lets the player boost or start one. RefreshContents sets the title and defers BuildActivityList
 * to the end of the frame, which filters activities by the character's weight, wires each item's
 * callbacks and restores the saved scroll position. A start click records the item in
 * currentSelection, which later callbacks read. It then runs the lock and constraint checks and a
 * purchase, ending in either TrainingManager, which calls back OnTaskStarted, or a MiniGameStarted
 * command, whose completion charges costs and loads the minigame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SubActivitySelectionController : MonoBehaviour
{
    /// <summary>
    /// Object whose localized text becomes the selected category's id.
    /// </summary>
    public GameObject pageTitle;
    public BasicList basicList;
    public AudioClip boughtClip;
    public GameObject helpBtn;

    /// <summary>
    /// Category chosen from TrainingManager.activities by the index stored under
    /// "Training/selection"; set by RefreshContents and used by every later step.
    /// </summary>
    private TrainingCategory selectedActivity;
    /// <summary>
    /// Item last clicked to start; the purchase, unlock, analytics and minigame callbacks all read
    /// it after the click, so it must stay set until they run.
    /// </summary>
    private TrainingSubActivityItem currentSelection;

    /// <summary>
    /// Added at runtime in Start, not assigned in the inspector.
    /// </summary>
    private QuickSkipTraining quickSkipHelper;

    private void RefreshContents()
    {
        int selection = UIManager.Context.GetInt("Training/selection");
        selectedActivity = Singleton<TrainingManager>.Instance.activities[selection];
        UITools.SetLocalizedText(pageTitle, selectedActivity.id);

        // The list is built one frame later through UpdateContents rather than directly here.
        StartCoroutine("UpdateContents");
    }


    private void OnClosing()
    {
        currentSelection = null;
    }

    private void OnChangePanel()
    {
        // Removes the keys OnBoost writes for the boost screen.
        UIManager.Context.RemoveKey("Training/Activity/TrainingId");
        UIManager.Context.RemoveKey("Training/Activity/TrainingCat");
    }

    private void Start()
    {
        // Plain assignment, so this controller replaces any other OnTrainingStarted handler rather
        // than adding to it.
        Singleton<TrainingManager>.Instance.OnTrainingStarted = OnTaskStarted;
        quickSkipHelper = gameObject.AddComponent<QuickSkipTraining>();
    }

    private void OnDestroy()
    {
        // The manager may already be gone during teardown; the null check avoids touching it then.
        if (Singleton<TrainingManager>.Instance != null)
        {
            // Clears the handler so the manager does not call back into a destroyed controller.
            Singleton<TrainingManager>.Instance.OnTrainingStarted = null;
        }
    }


    IEnumerator UpdateContents()
    {
        yield return new WaitForEndOfFrame();
        BuildActivityList();
    }

    public void OnHelp(GameObject helpBtn)
    {
        // Skips the first seven characters of the category id and uses the rest to build the
        // tutorial text key.
        string trainingId = selectedActivity.id.Substring(7);
        SingletonMonobehavior<Tutorial>.Instance.ShowTutorDialog(TextManager.GetText("TUTOR_TRAIN_" + trainingId), 0);
    }

    // Fills the list with the available activities
    private void BuildActivityList()
    {
        string category = CharacterManager.CurrentCharacter().Weight;
        // Filter returns null when no activities exist for this weight, in which case the list is
        // left empty but still repositioned.
        List<TrainingActivity> activities = Singleton<GameDatabase>.Instance.TrainingActivities.Filter(category, selectedActivity.id);

        if (activities != null)
        {
            foreach (TrainingActivity info in activities)
            {
                GameObject ins = basicList.Add();
                TrainingSubActivityItem control = ins.GetComponent<TrainingSubActivityItem>();

                // Plain activities and minigames get different start handlers; both share the same
                // boost handler.
                control.RefreshData(info);

                if (info.minigame)
                {
                    control.OnStart = OnMinigameStart;
                }
                else
                {
                    control.OnStart = OnActivityStarted;
                }
                control.OnBoost = OnBoost;
            }
        }

        basicList.ResetPosition(false);

        // Runs after all items are added so the saved index refers to a filled list.
        RestoreMenuState();
    }

    private void SaveMenuState(TrainingSubActivityItem item)
    {
        // The stored value is the item's position in the list, keyed per category so each category
        // remembers its own scroll position.
        var id = basicList.FindItemIndex(item.gameObject);
        UIManager.Context.SetInt(string.Format("Training/{0}/Activity", selectedActivity.id), id);
    }


    private void RestoreMenuState()
    {
        var idx = UIManager.Context.GetInt(string.Format("Training/{0}/Activity", selectedActivity.id));
        // Any negative stored index falls back to the first item.
        if (idx >= 0)
        {
            basicList.CenterTo(idx);
        }
        else
        {
            basicList.CenterTo(0);
        }
    }

    void OnBoost(TrainingSubActivityItem training)
    {
        // Boosting only checks the minimum level, not energy, cost or the level cap.
        if (CheckLevel(training.subActivity))
        {
            // These context keys pass the chosen activity to the boost screen and are removed
            // again by OnChangePanel.
            UIManager.Context.SetString("Training/Activity/TrainingId", training.subActivity.id);
            UIManager.Context.SetString("Training/Activity/TrainingCat", training.subActivity.category);

            SaveMenuState(training);
            Shorcuts.GoToTrainingBoost();
        }
    }


    void OnMinigameStart(TrainingSubActivityItem go)
    {
        currentSelection = go;

        SaveMenuState(go);

        // First check if locked
        if (CheckLocked(go.subActivity))
        {
            return;
        }

        CheckConstraints(go.subActivity);
    }

    void OnActivityStarted(TrainingSubActivityItem go)
    {
        currentSelection = go;

        SaveMenuState(go);

        CheckConstraints(go.subActivity);
    }

    private bool CheckLevel(TrainingActivity info)
    {
        Character boxer = CharacterManager.CurrentCharacter();
        // Shows the level-limit alert and returns false when the boxer is below the activity's
        // minimum level.
        if (boxer.level < info.min_level)
        {
            string message = GameActivities.BuildTrainingLimitConstraintMessage(boxer, info.min_level);

            UIDialogParams dialogParams = new UIDialogParams();
            dialogParams.InitializeAlert(message, false);

            UIManager.ShowDialogMessage(dialogParams);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Checks run in order and only the first failure is reported: energy, then minimum level, then
    /// the projected training level cap. Only when all pass does the purchase start, with
    /// StartTrainingActivity as its completion callback.
    /// </summary>
    void CheckConstraints(TrainingActivity info)
    {
        Character boxer = CharacterManager.CurrentCharacter();
        // Both costs are scaled by the character's weight and training level multipliers.
        int energyCost = info.GetEnergyCost(boxer);
        VirtualCurrency.Credits moneyCost = info.GetCost(boxer);

        // Energy
        if (boxer.energy.value < energyCost)
        {
            Shorcuts.ShowNotEnoughEnergy();
        }
        // Level
        else if (boxer.level < info.min_level)
        {
            string message = GameActivities.BuildTrainingLimitConstraintMessage(boxer, info.min_level);

            UIDialogParams dialogParams = new UIDialogParams();
            dialogParams.InitializeAlert(message, false);

            UIManager.ShowDialogMessage(dialogParams);
        }
        // Training Level
        else if (CheckLevelCap(boxer, info))
        {
            GameActivities.BeginPurchase(moneyCost, StartTrainingActivity);
        }
        else
        {
            UIManager.ShowLocalizedAlert("TXT_alert_training_levelcap");
        }
    }

    /// <summary>
    /// Projects whether the running tasks would push the training level into a locked state. It
    /// sums each running task's projected gain, temporarily earns that XP and levels up, then reads
    /// HasTrainingLocked. For example, two tasks projecting 30 and 50 XP add 80 XP before the
    /// check. The activity being started is not part of the sum.
    /// </summary>
    private bool CheckLevelCap(Character boxer, TrainingActivity info)
    {
        List<TrainingTask> tasks = boxer.RunningTasks();

        int totalXp = 0;
        foreach (TrainingTask task in tasks)
        {
            totalXp += task.GetTotalTrainingLevelGain(boxer);
        }

        int oldXp = boxer.GetTrainingLevel().baseXp;
        boxer.GetTrainingLevel().EarnXp(totalXp);
        boxer.GetTrainingLevel().LevelUp();

        bool locked = boxer.HasTrainingLocked();

        // Puts the saved baseXp back so the projection leaves the stored XP as it was before the
        // call.
        boxer.GetTrainingLevel().SetCurrentXp(oldXp);

        return !locked;
    }

    /// <summary>
    /// Called by the purchase step; the branch is chosen from the item stored in currentSelection
    /// at click time.
    /// </summary>
    void StartTrainingActivity()
    {
        if (currentSelection.subActivity.minigame)
        {
            StartMinigame();
        }
        else
        {
            StartTraining();
        }
    }

    private void StartTraining()
    {
        var subActivity = currentSelection.subActivity;
        var character = CharacterManager.CurrentCharacter();

        // TrainingManager invokes OnTaskStarted when the task starts, which is where costs are
        // charged.
        Singleton<TrainingManager>.Instance.CreateTrainingTask(selectedActivity, subActivity, character);
        SingletonMonobehavior<Tutorial>.Instance.NotifyMenuAction();
    }


    void StartMinigame()
    {
        Character character = CharacterManager.CurrentCharacter();
        TrainingActivity minigame = currentSelection.subActivity;

        MiniGameStarted miniStartedCommand = new MiniGameStarted(minigame, character);

        // To restore the costs in case of failure
        miniStartedCommand.SetArg("cost.coins", GameActivities.LastPrice.coins);
        miniStartedCommand.SetArg("cost.gems", GameActivities.LastPrice.gems);
        miniStartedCommand.SetArg("cost.energy", minigame.GetEnergyCost(character));

        // Energy and price are charged only when the command completes, in OnMiniStarteCompleted.
        miniStartedCommand.OnComplete += OnMiniStarteCompleted;
        miniStartedCommand.Send();
        SingletonMonobehavior<Tutorial>.Instance.NotifyMenuAction();
    }

    /// <summary>
    /// Called when training task has been started
    /// </summary>
    void OnTaskStarted(ManagedTimer timer)
    {
        UIManager.Context.SetBool("ShowTrainingArrow", false);

        // The started timer is treated as a TrainingTask; its sub-activity and character, not the
        // current selection, determine the energy cost.
        var trainingTask = timer as TrainingTask;

        // Energy cost is taken after all checks have been done and the purchase
        // that buys the timer has been confirmed
        int energyCost = trainingTask.subActivity.GetEnergyCost(trainingTask.character);
        // The cost label passed to both charges is the weight category and category joined with no
        // separator.
        GameActivities.ApplyEnergyCost(
            energyCost,
            trainingTask.character,
            "Training",
            trainingTask.subActivity.weight_category + trainingTask.subActivity.category);
        GameActivities.ApplyPriceCost(
            "Training",
            trainingTask.subActivity.weight_category + trainingTask.subActivity.category);

        NGUITools.PlaySound(boughtClip);
        // Leaves this panel once the training is paid for.
        UIManager.Instance.Back();

        // Analytics fields come from currentSelection rather than the task, so the selection must
        // still be set here.
        Analytics.SendValueEvent(Analytics.EventArea.GP, "BOXER_TRAINING", "Buy", currentSelection.subActivity.weight_category, currentSelection.subActivity.category, currentSelection.subActivity.activity_id);
        GameEventsTrigger.TrainingStarted();
    }

    /// <summary>
    /// Called when minigame has been started
    /// </summary>
    void OnMiniStarteCompleted(AsyncCommand command)
    {
        TrainingActivity minigame = (command as MiniGameStarted).minigame;
        Character character = CharacterManager.CurrentCharacter();

        // Recomputed from the current character at completion time rather than taken from the
        // command's stored cost arguments.
        int energyCost = minigame.GetEnergyCost(character);
        GameActivities.ApplyEnergyCost(energyCost, character, "Training", minigame.weight_category + minigame.category);
        GameActivities.ApplyPriceCost("Training", minigame.weight_category + minigame.category);

        NGUITools.PlaySound(boughtClip);
        Analytics.SendValueEvent(Analytics.EventArea.GP, "BOXER_TRAINING", "Buy", currentSelection.subActivity.weight_category, currentSelection.subActivity.category, currentSelection.subActivity.activity_id);
        GameEventsTrigger.TrainingStarted();

        // The minigame loads in a coroutine so the purchase sound and input block can run first.
        StartCoroutine(LoadMinigame(minigame));
    }

    IEnumerator LoadMinigame(TrainingActivity miniInfo)
    {
        // Input is blocked for one second before the minigame is configured and its load command
        // queued.
        UIManager.Instance.InputControl.Push();
        yield return new WaitForSeconds(1.0f);
        UIManager.Instance.InputControl.Pop();

        // Config
        var config = new MinigameConfiguration(miniInfo, CharacterManager.CurrentCharacter());
        // The manager is given the configuration before the load command is queued.
        Singleton<MiniGameManager>.Instance.SetMinigame(config);

        // start game
        GameEventsTrigger.AddEvent(new GameManager.LoadMinigameCommand(config));
    }

    private bool CheckLocked(TrainingActivity info)
    {
        Character character = CharacterManager.CurrentCharacter();
        MinigameStatus status = Singleton<MiniGameManager>.Instance.GetMiniStatus(character.id, info.id);

        // A missing status counts as unlocked.
        if (status != null && status.IsLocked())
        {
            // OnUnlockSuccess runs only if the quick skip succeeds; returning true stops this
            // click from going on to the constraint checks.
            quickSkipHelper.QuickSkipMinigame(info, status, OnUnlockSuccess);
            return true;
        }

        return false;
    }

    private void OnUnlockSuccess()
    {
        // Relies on currentSelection still being the item that triggered the unlock.
        TrainingActivity info = currentSelection.subActivity;
        Character character = CharacterManager.CurrentCharacter();
        Singleton<MiniGameManager>.Instance.UnlockMini(character.id, info.id);
        currentSelection.SetMiniUnlocked();
    }
}
