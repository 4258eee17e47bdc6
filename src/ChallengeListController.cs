/*
 * Drives the challenge list screen for the current character. It subscribes to ChallengeManager
 * events in Start and removes them in OnDestroy. When the character's list is empty it asks the
 * manager to load matches, and it rebuilds the list view on the next Update once they arrive.
 * Selecting a row runs a chain: a locked challenge goes to QuickSkipChallenge, an under-level one
 * shows a training hint, and any other checks energy and then begins a purchase that starts the
 * challenge. While a tutorial is in progress, only the first challenge is available and scrolling
 * and closing are disabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChallengeListController : MonoBehaviour
{
    public GameObject pageTitle;
    public GameObject scrollView;
    public UIArrayListWrapped listView;
    public AudioClip boughtClip;
    public GameObject opponentView;

    /// <summary>
    /// Row chosen by the last OnChallengeSelected. OnQuickUnlockCompleted reads it and clears it,
    /// and OnChangePanel also clears it.
    /// </summary>
    private GameObject selectedChallenge;
    /// <summary>
    /// Set when the view's contents must be replaced. Update calls BuildContainer every frame while
    /// it is true, and BuildContainer clears it.
    /// </summary>
    private bool rebuildContainer;
    private QuickSkipChallenge quickSkip;
    /// <summary>
    /// Drag scale of the scroll panel, saved before the tutorial zeroes it so it can be restored
    /// once afterwards. It is null while nothing is saved.
    /// </summary>
    private Vector3? savedDragScale;

    void Start()
    {
        Singleton<ChallengeManager>.Instance.OnChallengeStarted += HandleStartSuccess;
        Singleton<ChallengeManager>.Instance.OnChallengeStartFailure += HandleStartFailure;
        Singleton<ChallengeManager>.Instance.OnQuickUnlock += OnQuickUnlockCompleted;

        Singleton<ChallengeManager>.Instance.OnChallengesUpdated += HandleOnChallengesUpdated;
        Singleton<ChallengeManager>.Instance.OnChallengesLoaded += HandleOnChallengesLoaded;

        // Added at runtime, so the quick-skip behaviour lives on this same GameObject.
        quickSkip = gameObject.AddComponent<QuickSkipChallenge>();
    }

    void Update()
    {
        if (this.rebuildContainer)
        {
            BuildContainer(Singleton<ChallengeManager>.Instance.GetChallengesArray(CharacterManager.CurrentCharacter()));
        }
    }

    void OnDestroy()
    {
        Singleton<ChallengeManager>.Instance.OnChallengeStarted -= HandleStartSuccess;
        Singleton<ChallengeManager>.Instance.OnChallengeStartFailure -= HandleStartFailure;
        Singleton<ChallengeManager>.Instance.OnQuickUnlock -= OnQuickUnlockCompleted;

        Singleton<ChallengeManager>.Instance.OnChallengesUpdated -= HandleOnChallengesUpdated;
        Singleton<ChallengeManager>.Instance.OnChallengesLoaded -= HandleOnChallengesLoaded;
    }

    /// <summary>
    /// Only deactivates the object; nothing is destroyed.
    /// </summary>
    private void DestroyObject(GameObject go)
    {
        go.SetActive(false);
    }

    private void ShowPanel(bool show)
    {
        this.listView.gameObject.SetActive(show);
    }

    private void EnableCloseButton(bool enable)
    {
        UIImageButtonEx close = this.transform.FindChild("ANCHOR_R/ibtn_close").GetComponent<UIImageButtonEx>();
        close.emulateDisableWithColor = true;
        close.isEnabled = enable;
    }

    private void ShowArrow(ChallengeListItem item)
    {
        SingletonMonobehavior<Tutorial>.Instance.EnableTutorialArrow("BetArrow", true);
        SingletonMonobehavior<Tutorial>.Instance.SetArrowTarget("BetArrow", item.btnPlay);      
    }

	private void RefreshContents ()
	{
		if( SingletonMonobehavior<Tutorial>.Instance.TutorialInProgress)
			{
			UIDraggablePanel dragPanel = scrollView.GetComponentInParent<UIDraggablePanel>();
			// Saved only when nothing is saved yet, so a second tutorial refresh does not
			// overwrite the real scale with zero.
			if (savedDragScale == null) savedDragScale = dragPanel.scale;
			// A zero drag scale stops the panel from dragging on both axes, which pins the list
			// during the tutorial.
			dragPanel.scale =  Vector3.zero;
			EnableCloseButton (false);
		}
		else
			{
			EnableCloseButton (true);
			if (savedDragScale.HasValue) { scrollView.GetComponentInParent<UIDraggablePanel>().scale = savedDragScale.Value; savedDragScale = null; }
			Singleton<RateUs>.Instance.ShowRateApp();
		}
			
		Character boxer = CharacterManager.CurrentCharacter ();
		ChallengeCategory category = Singleton<ChallengeManager>.Instance.GetContainerForCharacter(boxer);
        var containerData = Singleton<ChallengeManager>.Instance.GetChallengesArray(boxer);
		UITools.SetLocalizedText (this.pageTitle, category.id);
	    // An empty list is hidden while matches load. HandleOnChallengesLoaded then sets
	    // rebuildContainer and Update builds the view.
	    if (containerData.Count == 0)
	    {
            this.listView.gameObject.SetActive(false);
            Singleton<ChallengeManager>.Instance.LoadMatches(boxer, category);
        }
	    else if ((object)this.listView.Contents != (object)containerData)
		{
            this.ShowPanel(false);
            this.rebuildContainer = true;
		}
		else
		{
            this.ShowPanel(true);
            this.rebuildContainer = false;
		}
	}
	private void OnChangePanel()
	{
        this.selectedChallenge = null;
		// Clearing Contents makes the reference check in RefreshContents fail next time, forcing a
		// rebuild.
		this.listView.Contents = null;
	}
	
	private void OnClosing()
	{
		SingletonMonobehavior<Tutorial>.Instance.DisableAllArrows();
		CancelInvoke("Show");
	}
	
	private void OnBack(GameObject btn)
	{
	    // Goes back one screen while a tournament is active and two screens otherwise.
	    if (Singleton<TournamentManager>.Instance.HasActiveTournament())
	    {
	        UIManager.Instance.Back(1);
	    }
	    else
	    {
	        UIManager.Instance.Back(2);
	    }
	}
	
    private void BuildContainer(System.Collections.Generic.IList<Challenge> challenges)
	{
        this.ShowPanel(true);
	    int index = 0;
        bool tutorial = SingletonMonobehavior<Tutorial>.Instance.TutorialInProgress;
	    foreach (var challenge in challenges)
	    {
	        // During a tutorial only index 0 stays available; for three challenges that gives
	        // true, false, false. Outside the tutorial every challenge is available.
	        challenge.is_available = !tutorial || index == 0;
            ++index;
	    }
        this.listView.Contents = challenges as System.Collections.IList;

        if (tutorial)
        {
            // The tutorial arrow targets the play button of the list view's first child row.
            ChallengeListItem item = this.listView.transform.GetChild(0).GetComponent<ChallengeListItem>();
            this.ShowArrow(item);
        }
        this.rebuildContainer = false;
	}

    private void OnChallengeSelected(GameObject go)
    {
        this.selectedChallenge = go;

        ChallengeListItem item = go.GetComponent<ChallengeListItem>();
        Character boxer = CharacterManager.CurrentCharacter();
        Challenge challenge = item.Descriptor;

        // Lock is checked first. A locked challenge never reaches the training or energy checks.
        if (challenge.IsLocked(ChallengeClient.Now))
        {
            quickSkip.SkipChallengeLock(challenge);
        }
        else if (GameActivities.ChallengeRequireTraining(boxer, challenge.Description.limit_level))
        {
            string txt = TextManager.GetFormattedText("TXT_alert_training", challenge.Description.limit_level);
            // The lambda captures boxer and challenge, so accepting the training hint continues
            // straight into the energy check.
            System.Action target = () => this.CheckEnergyAndStart(boxer, challenge);
            Shorcuts.ShowTrainHint(txt, target);
        }  
        else
        {
            this.CheckEnergyAndStart(boxer, challenge);
        }
    }

    private void CheckEnergyAndStart(Character boxer, Challenge challenge)
    {
        // Strict comparison: energy equal to the cost is enough, for example 5 energy for a cost
        // of 5 proceeds.
        if (boxer.energy.value < challenge.EnergyCost)
        {
            Shorcuts.ShowNotEnoughEnergy();
        }
        else
        {
            // StartChallenge runs only as the purchase callback. Its outcome comes back through
            // the OnChallengeStarted or OnChallengeStartFailure events handled below.
            GameActivities.BeginPurchase(challenge.Cost, () => Singleton<ChallengeManager>.Instance.StartChallenge(challenge));
        }
    }

    private void HandleOnChallengesUpdated()
    {
        // Manager events are ignored while this screen is inactive.
        if (!gameObject.activeSelf)
        {
            return;
        }

        // An update only refreshes the existing rows, whereas a load (below) triggers a full
        // rebuild.
        this.listView.Refresh();
    }

    private void HandleOnChallengesLoaded()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        this.rebuildContainer = true;
    }

    private void HandleStartFailure(Challenge challenge)
    {
        string msg = TextManager.GetText("TXT_chall_no_adversary");
        UIManager.ShowAlert(msg, null, "OnDialogClosed");
    }

    void OnBoxerInfoClicked(GameObject btn)
    {
        GameObject panel = btn.transform.parent.gameObject;
        ChallengeListItem item = panel.GetComponentInParent<ChallengeListItem>();
        // The panel name's last character picks the match: "1", "2" or "3" map to indices 0, 1 and
        // 2. Any other name does nothing.
        if (panel.name.EndsWith("1"))
        {
            this.OnViewOpponents(item.Descriptor.GetMatch(0));
        }
        else if (panel.name.EndsWith("2"))
        {
            this.OnViewOpponents(item.Descriptor.GetMatch(1));
        }
        else if (panel.name.EndsWith("3"))
        {
            this.OnViewOpponents(item.Descriptor.GetMatch(2));
        }
    }

    void OnViewOpponents(Character opponent)
    {
        // The opponent is handed to the opened view through the UIManager context key
        // "CharacterViewData".
        UIManager.Context.SetObject("CharacterViewData", opponent);
        UIManager.ShowView(this.opponentView, UIManager.OpenMode.SubPanel);
    }

    private void HandleStartSuccess(Challenge challenge)
    {
        NGUITools.PlaySound(boughtClip);
        // The analytics event is sent only once the tutorial has been completed.
        if (Singleton<PlayerData>.Instance.Tutorial.Completed)
        {
            Analytics.SendDesignEvent(
                Analytics.EventArea.GP, "FIGHT_CAREER", 
                "Buy", Singleton<TournamentManager>.Instance.currentTier, challenge.Description.stars);
        }

        // The main tutorial is advanced if it is running; otherwise the second tutorial is
        // advanced if that one is running.
        if (SingletonMonobehavior<Tutorial>.Instance.MainTutorial.IsRunning)
        {
            SingletonMonobehavior<Tutorial>.Instance.MainTutorial.DoStep(TutorialPhase.Step12_ArrowStartChallenge);
        }
        else if (SingletonMonobehavior<Tutorial>.Instance.SecondTutorial.IsRunning)
        {
            SingletonMonobehavior<Tutorial>.Instance.SecondTutorial.DoStep(FightTutorSteps.Fight_Step5_ConfirmChallenge);
        }

        // Parents receive OnChallengeStarted with the started challenge.
        SendMessageUpwards("OnChallengeStarted", challenge);

    }

    private void OnQuickUnlockCompleted(Challenge challenge)
    {
        // Reads the row stored by OnChallengeSelected, which is the row that asked for the quick
        // skip.
        this.selectedChallenge.GetComponent<ChallengeListItem>().RefreshData(challenge);
        this.selectedChallenge = null;

        Analytics.SendValueEvent(
            Analytics.EventArea.GP, "FIGHT_QUICK",
            "QuickBuy", challenge.Player.Weight, challenge.Description.stars);
    }
}
