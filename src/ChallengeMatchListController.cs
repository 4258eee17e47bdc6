/*
 * Unity view that lists the matches of the current character's running challenge, one row per
 * match. From it the player starts or resumes a match, views the next opponent or pays to change
 * one. RefreshContents picks the challenge and sets a flag, and the next Update sets the title and
 * builds the rows, choosing which row controls are enabled and which tutorial arrows or hints to
 * show. It subscribes to ChallengeManager's OnOpponentChanged and OnMatchStarted in Awake and
 * unsubscribes in OnDestroy. A started match closes the arrows, advances tutorial steps and hands
 * the challenge to MatchLoader.
 */
using UnityEngine;
using System.Collections;

public class ChallengeMatchListController : MonoBehaviour
{
    public BasicList listView;
    public GameObject opponentView;
    /// <summary>
    /// Seconds the hint flashes run before the row stops flashing and input is released.
    /// </summary>
    public float animDuration = 1.5f;
    
    private Challenge _challenge;
    /// <summary>
    /// Set by RefreshContents and cleared in Update, so list building waits for the next frame.
    /// </summary>
    private bool refresh = false;

    void Awake()
    {
        ChallengeManager.Instance.OnOpponentChanged += OnChallengeMatchChanged;
        ChallengeManager.Instance.OnMatchStarted += OnChallengeMatchStarted;
    }

    void OnDestroy()
    {
        ChallengeManager.Instance.OnOpponentChanged -= OnChallengeMatchChanged;
        ChallengeManager.Instance.OnMatchStarted -= OnChallengeMatchStarted;
    }

    void Update()
    {
        if (refresh)
        {
            // Relies on RefreshContents having set _challenge first.
            base.GetComponent<ChallengePageTitle>().SetTitle(_challenge);
            BuildItemList();
            refresh = false;
        }
    }
	//Enable/Disable close button (in single fight challenge, this button should be disabled)
	public void EnableCloseButton(bool enable)
	{
		transform.FindChild("ANCHOR_R/ibtn_close").GetComponent<UIImageButtonEx>().emulateDisableWithColor = true;
		transform.FindChild("ANCHOR_R/ibtn_close").GetComponent<UIImageButtonEx>().isEnabled = enable;

	}
	
    public void ShowCurrentMatchInfoArrow()
    {
        // Rows are indexed by match number, so the row for NextMatch is the one pointed at. This
        // arrow targets the image child of the stats button.
        GameObject itemObj = listView.GetItem(_challenge.NextMatch);
        ChallengeMatchListItem item = itemObj.GetComponent<ChallengeMatchListItem>();
        SingletonMonobehavior<Tutorial>.Instance.EnableTutorialArrow("SmallRightArrow", true);
        GameObject targetObj = item.btnStats.transform.FindChild("image").gameObject;
        SingletonMonobehavior<Tutorial>.Instance.SetArrowTarget("SmallRightArrow", targetObj);
    }

    public void ShowCurrentMatchSelectArrow()
    {
        GameObject itemObj = listView.GetItem(_challenge.NextMatch);
        ChallengeMatchListItem item = itemObj.GetComponent<ChallengeMatchListItem>();
        SingletonMonobehavior<Tutorial>.Instance.EnableTutorialArrow("ItemArrow", true);
        SingletonMonobehavior<Tutorial>.Instance.SetArrowTarget("ItemArrow", item.btnFight);
    }

    public void ShowHintArrow()
    {
        GameObject itemObj = listView.GetItem(_challenge.NextMatch);
        SingletonMonobehavior<Tutorial>.Instance.EnableTutorialArrow("BoostHintArrow", true);
        SingletonMonobehavior<Tutorial>.Instance.SetArrowTarget("BoostHintArrow", itemObj);
    }

    void RefreshContents()
    {
        // Outside the tutorial, _challenge is read right away, so a running challenge must exist
        // for the current character.
        _challenge = ChallengeManager.Instance.GetRunningChallenge(CharacterManager.CurrentCharacter());
		if(SingletonMonobehavior<Tutorial>.Instance.TutorialInProgress)
		{	//Tutorial mode always run 2 matches.  "CLOSE" button should be disabled
			EnableCloseButton(false);
        }
		else if (Singleton<PlayerData>.Instance.Stats[PlayerStats.Field.totalMatchArena] < 2 && _challenge.in_progress == false) //Is tutorial fight match?
        {   //Tutorial match, start tutorial text
			SingletonMonobehavior<Tutorial>.Instance.SecondTutorial.Start();
            SingletonMonobehavior<Tutorial>.Instance.SecondTutorial.SetStep((int)FightTutorSteps.Fight_Step4_PlayMatch);
			//Fight match is also running in Tutorial mode
			EnableCloseButton(false);
        }
        else
        {
            // Random items are generated only outside both tutorial cases.
            _challenge.GenerateRandomItems();
			EnableCloseButton(true);
        }
        // Rows are kept rather than destroyed when the list is disabled or cleared, so
        // UpdateItemList can reuse them by index.
        listView.clearOnDisable = false;
        listView.destroyItemsOnClear = false;
        refresh = true;
        AdsManager.PrefetchNextMatchIfNeeded();
    }

    void OnClosing()
    {
        SingletonMonobehavior<Tutorial>.Instance.DisableAllArrows();
    }

    void OnChangePanel()
    {
        listView.Clear(false);
    }

    void BuildItemList()
    {
        // In the fight tutorial, a boxer with no items and no match in progress is walked through
        // opponent info, then items, with each step enabling one control. Every other case enables
        // all row controls.
        if (SingletonMonobehavior<Tutorial>.Instance.SecondTutorial.IsRunning)
        {
            if (!_challenge.in_progress && _challenge.Player.items.Count == 0)
            {
                if (SingletonMonobehavior<Tutorial>.Instance.SecondTutorial.IsPhase(FightTutorSteps.Fight_Step5_ConfirmChallenge))
                {
                    // At step 5 only the info control is on, and the tutorial moves to step 6; at
                    // step 7 only items are on, and it moves to step 8.
                    UpdateItemList(true, false, false);
                    SingletonMonobehavior<Tutorial>.Instance.SecondTutorial.DoStep(FightTutorSteps.Fight_Step6_PopupInfoOpponent);
                    SingletonMonobehavior<Tutorial>.Instance.ShowTutor(TutorText.TUTOR_FIGHT_STEP_3, ShowCurrentMatchInfoArrow, null);
                }
                else if (SingletonMonobehavior<Tutorial>.Instance.SecondTutorial.IsPhase(FightTutorSteps.Fight_Step7_ConfirmInfoOpponent))
                {
                    UpdateItemList(false, true, false);
                    SingletonMonobehavior<Tutorial>.Instance.SecondTutorial.DoStep(FightTutorSteps.Fight_Step8_PopupFightItem);
                    SingletonMonobehavior<Tutorial>.Instance.ShowTutor(TutorText.TUTOR_FIGHT_STEP_4, ShowHintArrow, null);
                }
                else
                {
                    UpdateItemList(true, true, true);
                    ShowCurrentMatchSelectArrow();
                }
            }
            else
            {
                UpdateItemList(true, true, true);
                ShowCurrentMatchSelectArrow();
            }
        }
        else
        {
            UpdateItemList(true, true, true);
            ShowCurrentMatchHint();
        }
    }

    void UpdateItemList(bool enableInfo, bool enableItems, bool enableSelect)
    {
        // Rows are created only when the list is empty. Later calls reuse the first num_matches
        // rows by index.
        if (listView.Count == 0)
        {
            for (int i = 0; i < _challenge.Description.num_matches; ++i)
            {
                GameObject item = listView.Add();
                ChallengeMatchListItem matchItem = item.GetComponentInChildren<ChallengeMatchListItem>();
                // Click handlers are wired only when rows are created; reused rows keep them.
                UIEventListener.Get(matchItem.btnStats).onClick = OnViewOpponents;
                UIEventListener.Get(matchItem.btnFight).onClick = OnMatchSelected;
                matchItem.SetMatchData(_challenge, i, enableInfo, enableItems, enableSelect);
            }

            listView.ResetPosition(false);
        }
        else
        {
            for (int i = 0; i < _challenge.Description.num_matches; ++i)
            {
                GameObject item = listView.GetItem(i);
                ChallengeMatchListItem matchItem = item.GetComponent<ChallengeMatchListItem>();
                matchItem.SetMatchData(_challenge, i, enableInfo, enableItems, enableSelect);
            }
        }

        // The list centres on the match being played if one is in progress, else on the next
        // match.
        if (_challenge.in_progress)
        {
            listView.CenterTo(_challenge.CurrentMatch);
        }
        else
        {
            listView.CenterTo(_challenge.NextMatch);
        }
    }

    private void ShowCurrentMatchHint()
    {
        Character challenger = _challenge.Player;

        //This is just a hack, to show a hint on opening the match view when
        //an item was added by the manager
        if (GameManager.Instance.Events.GetEventForCharacter(GameEvents.BoxerEvent.SLOTS_INCREASED, challenger))
        {
            GameManager.Instance.Events.ConsumeEvent(GameEvents.BoxerEvent.SLOTS_INCREASED, challenger);
            SingletonMonobehavior<Tutorial>.Instance.ShowHint(TutorText.HINT_SLOT_UNLOCKED, () =>
            {
                StartCoroutine(FlashItemSlots());
            });
            return;
        }


        Character pugilist = _challenge.GetMatch(_challenge.NextMatch);
        // Boost hints appear only for a boxer with an empty item list, and once per challenge via
        // hint_shown. A rematch hint comes first, flashing the change control too when the match
        // can be changed; otherwise a strong opponent gets its own hint.
        if (challenger.items != null && challenger.items.Count == 0)
        {
            if (_challenge.IsRematch(_challenge.NextMatch) && !_challenge.hint_shown)
            {
                if (_challenge.CanChangeMatch)
                {
                    SingletonMonobehavior<Tutorial>.Instance.ShowHint(TutorText.HINT_BOOST_2, () =>
                    {
                        _challenge.hint_shown = true;
                        StartCoroutine(ShowHintReplay());
                    });
                }
                else
                {
                    SingletonMonobehavior<Tutorial>.Instance.ShowHint(TutorText.HINT_BOOST_2, () =>
                    {
                        _challenge.hint_shown = true;
                        ShowHintArrow();
                    });
                }
            }
            else if (GameActivities.IsStrongOpponent(challenger, pugilist) && !_challenge.hint_shown)
            {
                SingletonMonobehavior<Tutorial>.Instance.ShowHint(TutorText.HINT_BOOST_1, () =>
                {
                    _challenge.hint_shown = true;
                    ShowHintArrow();
                });
            }
        }
    }

    private IEnumerator ShowHintReplay()
    {
        // Input is pushed off for the flash and popped after animDuration, so the push and pop
        // stay paired.
        UIManager.Instance.InputControl.Push();
        ChallengeMatchListItem item = listView.GetItem(_challenge.NextMatch).GetComponent<ChallengeMatchListItem>();
        item.FlashItemBar(animDuration);
        item.FlashChangeMatch(animDuration);
        yield return new WaitForSeconds(animDuration);
        item.StopFlash();
        item.StopChangeMatchFlash();
        UIManager.Instance.InputControl.Pop();
    }

    private IEnumerator FlashItemSlots()
    {
        UIManager.Instance.InputControl.Push();
        ChallengeMatchListItem item = listView.GetItem(_challenge.NextMatch).GetComponent<ChallengeMatchListItem>();
        item.FlashItemBar(animDuration);
        yield return new WaitForSeconds(animDuration);
        item.StopFlash();
        UIManager.Instance.InputControl.Pop();
    }

    void OnMatchSelected(GameObject go)
    {

// A match not yet in progress is started through the server, whose reply leads to OnMatchStarted.
// An in-progress match is resumed with no server call.
if(_challenge.in_progress == false)
{
		ChallengeManager.Instance.StartMatch(_challenge, SingletonMonobehavior<Tutorial>.Instance.TutorialInProgress);
}
else
{
		ChallengeManager.Instance.StartResumeMatch(_challenge, SingletonMonobehavior<Tutorial>.Instance.TutorialInProgress);
		OnChallengeMatchStarted(_challenge);
}

        if (Singleton<PlayerData>.Instance.Tutorial.Completed)
        {
            Analytics.SendDesignEvent(Analytics.EventArea.GP, "FIGHT_CAREER", "MatchStart");
        }
    }

    void OnChangeOpponent()
    {
        // No opponent change while a match is in progress. The popup offers the change at
        // QuickChangeCost.
        if (_challenge.in_progress) { return; }

        UIManager.ShowPopup(Shorcuts.GetQuickActionDialog(), false,
            (obj) =>
            {
                obj.GetComponent<CompleteActivityDialog>().SetPopupData(TextManager.GetText("HINT_CHANGEOPPONENT"), _challenge.QuickChangeCost, QuickChangeOpponent, null);
            });

        Analytics.SendDesignEvent(Analytics.EventArea.GP, "FIGHT_REMATCH", "RematchView", _challenge.Player.Weight, _challenge.Description.stars);
    }

    void ShowLoading()
    {
        Transform trans = UIManager.Instance.Top_UI.transform.FindChild("BlackScreen");
        trans.gameObject.SetActive(true);
        trans.GetComponent<UIBlackScreen>().Show("HINT_SEARCHINGOPPONENT");
	}
	
	void HideLoading() {
        Transform trans = UIManager.Instance.Top_UI.transform.FindChild("BlackScreen");
	    trans.GetComponent<UIBlackScreen>().OnNotifyClose();
	}
	
    void QuickChangeOpponent()
    {
        // The server request and the loading screen follow only a completed purchase.
        // OnChallengeMatchChanged hides the screen when the new opponent arrives.
        GameActivities.BeginPurchase(_challenge.QuickChangeCost,
            () =>
            {
                ChallengeManager.Instance.ChangeChallengeOpponent(_challenge);
                ShowLoading();
            });
    }

    void OnChallengeMatchChanged(Challenge challenge)
    {
        HideLoading();
        // Rows are refreshed with every control enabled, whatever tutorial state applied before.
        UpdateItemList(true, true, true);
        Analytics.SendValueEvent(Analytics.EventArea.GP, "FIGHT_REMATCH", "RematchBuy", _challenge.Player.Weight, _challenge.Description.stars);
    }

    void OnChallengeMatchStarted(Challenge challenge) 
    {
        OnClosing();

        if (SingletonMonobehavior<Tutorial>.Instance.MainTutorial.IsRunning)
        {
            SingletonMonobehavior<Tutorial>.Instance.MainTutorial.DoStep(TutorialPhase.Step13_ArrowFight);
        }
        else if (SingletonMonobehavior<Tutorial>.Instance.SecondTutorial.IsRunning)
        {
            // The fight tutorial is marked completed only when DoStep accepts step 10.
            if (SingletonMonobehavior<Tutorial>.Instance.SecondTutorial.DoStep(FightTutorSteps.Fight_Step10_ConfirmFight))
            {
                SingletonMonobehavior<Tutorial>.Instance.SecondTutorial.Completed();
            }
        }

        // MatchLoader on this same object loads the fight.
        GetComponent<MatchLoader>().StartChallengeMatch(challenge);
    }

    void OnViewOpponents(GameObject go)
    {
        // The opponent to show is passed through the UI context under CharacterViewData before the
        // panel opens.
        UIManager.Context.SetObject("CharacterViewData", _challenge.NextOpponent);
        UIManager.ShowView(opponentView, UIManager.OpenMode.SubPanel, null);

        if (SingletonMonobehavior<Tutorial>.Instance.MainTutorial.IsRunning)
        {
            Analytics.SendOptionalEvent(Analytics.EventArea.NULL, "TUTORIAL", "Step12.1_op_InfoOpponent", true);
        }
        else if (SingletonMonobehavior<Tutorial>.Instance.SecondTutorial.IsRunning)
        {
            SingletonMonobehavior<Tutorial>.Instance.SecondTutorial.DoStep(FightTutorSteps.Fight_Step7_ConfirmInfoOpponent);
        }
        else
        {
            Analytics.SendDesignEvent(Analytics.EventArea.GP, "FIGHT_OPPONENT_INFO", "View");
        }
    }
}
