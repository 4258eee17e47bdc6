/*
 * Shows one training category card in one of three states: not started, running with a countdown,
 * or completed with its stat gains. RefreshData looks up the character's task for the category and
 * picks the state. Update then polls a running task each frame, refreshes the timer text, and
 * switches to the completed state once the task finishes. Clearing task after completion stops
 * further polling. Both the start and complete buttons report the card through OnSelect.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TrainingActivityItem : MonoBehaviour {
	
	private TrainingCategory _activity;
	public TrainingCategory activity
	{
		get { return _activity; }
		set { _activity = value; }
	}

	public GameObject timer;
	public GameObject btnStart;
	public GameObject btnHelp;
	public GameObject btnComplete;
	public GameObject gains;

	public UISprite imgBig;
    public Action<GameObject> OnSelect;

    TrainingTask task;
    TimerHelper timerHelper = new TimerHelper();

	public TrainingTask Task
	{
		get { return task; }
	}

	/// <summary>
	/// Derived from the complete button's visibility, so it reflects the last state set on the
	/// card.
	/// </summary>
	public bool IsCompleted
	{
		get { return btnComplete.activeSelf; }
	}

	void Start()
	{
		UIEventListener.Get (btnStart).onClick =  delegate(GameObject go) {
			if (OnSelect != null) OnSelect(gameObject);
		};

		UIEventListener.Get (btnComplete).onClick =  delegate(GameObject go) {
            if (OnSelect != null) OnSelect(gameObject);
		};

        UIEventListener.Get(btnHelp).onPress = OnHelp;
    }

    public void OnHelp(GameObject helpBtn, bool press)
    {
        if (press)
        {
            // Drops the first seven characters of the category id to build the tutorial text key.
            string trainingId = _activity.id.Substring(7);
            SingletonMonobehavior<Tutorial>.Instance.ShowTutorDialog(TextManager.GetText("TUTOR_TRAIN_" + trainingId), 0);
            // Clears the touch's click notification and pressed object so the press that opened
            // the tutorial does not also act as a click on the card.
            UICamera.currentTouch.clickNotification = UICamera.ClickNotification.None;
            UICamera.currentTouch.pressed = null;
        }
    }

	public void RefreshData(object trainingActivity)
	{
		// The argument is cast with as, so anything other than a TrainingCategory leaves _activity
		// null.
		_activity = trainingActivity as TrainingCategory;

		UITools.SetLocalizedText(transform, "txt_inviteDescription", activity.id);
		UITools.ChangeSprite(imgBig, _activity.icon, true, true);

		Character boxer = CharacterManager.CurrentCharacter();
		task = Singleton<TrainingManager>.Instance.GetCharacterTraining(boxer, _activity);

		if (task == null)
		{
			SetNotActiveState();
		}
		else
		{
			if(task.Completed)
			{
				SetCompletedState();
				FillGains(task);
				// The task is dropped once its gains are shown so Update does not process it
				// again.
				task = null;
			}
			else
			{
				SetActiveState();
				// Sets the countdown immediately rather than waiting for the first Update.
				timerHelper.SetTime( task.RemainingSeconds );
				timerHelper.FormatTime( timer );
			}
		}
	}

    void Update()
    {
        if (task != null)
        {
            if (task.Started)
            {
                // The label is reformatted only when the remaining time changes.
                if (timerHelper.isTimeChanged(task.RemainingSeconds))
                {
                    timerHelper.SetTime(task.RemainingSeconds);
                    timerHelper.FormatTime(timer);
                }

                if (task.Completed)
                {
                    SetCompletedState();
                    FillGains(task);
                    task = null;
                }
            }
        }
    }
	
	public void SetActiveState()
	{
		timer.SetActive(true);
		gains.SetActive(false);
		btnStart.SetActive(true);
		btnHelp.SetActive(false);
		btnComplete.SetActive(false);
		
		UITools.SetLocalizedText(btnStart, "TXT_collect_now");
	}
	
	public void SetNotActiveState()
	{
		timer.SetActive(false);
		gains.SetActive(false);
		btnStart.SetActive(true);
		// Help is shown only when the category's help flag is set.
		btnHelp.SetActive(_activity.help);
		btnComplete.SetActive(false);
		imgBig.alpha = 1.0f;

		UITools.SetLocalizedText(btnStart, "TXT_select");
	}
	
	private void SetCompletedState()
	{
		timer.SetActive(false);
		gains.SetActive(true);
		btnStart.SetActive(false);
		btnHelp.SetActive(false);
		btnComplete.SetActive(true);
		// Dims the category image while the completed gains are shown.
		imgBig.alpha = 0.137254918f;
	}

	/// <summary>
	/// Fills gain slots from the last child towards the first, skipping training_level and
	/// nonpositive gains, then hides every slot still unused. For example, with four slots and two
	/// shown gains, children 3 and 2 are filled and children 1 and 0 are hidden.
	/// </summary>
	private void FillGains(TrainingTask task)
	{
		int i = gains.transform.childCount - 1;
		foreach(KeyValuePair<string, int> gain in task.gains)
		{
			if(gain.Key != "training_level" && gain.Value > 0)
			{
				GameObject go = gains.transform.GetChild(i).gameObject;
				go.SetActive(true);
				UITools.ChangeSpriteAtPath(go, "img_icon", CharacterAttributes.stats_icons[gain.Key], false);
				int boost = task.boosts == null ? 0 : task.boosts.GetBoost(gain.Key);
				
				// Displays the gain with the task's boost applied as a percentage; the percent
				// label appears only for a positive boost.
				int value = TrainingActivity.GetGainValue(gain.Value, boost);
				UITools.SetLabelIncrement(go, "txt_pointsValue", value );

				if (boost > 0)
				{
					UITools.SetLabelIncrementPercent(go, "txt_valuePercent", boost);
				}
				else
				{
					UITools.SetActive(go, "txt_valuePercent", false);
				}

				--i;
			}
		}
		
		while(i >= 0)
		{
			gains.transform.GetChild(i).gameObject.SetActive(false);
			--i;
		}
	}

	public Transform GetGainIcon(int index)
	{
		// Mirrors FillGains' reverse filling, so index 0 is the last child, the first gain shown.
		return gains.transform.GetChild(gains.transform.childCount - index - 1);
	}
}
