using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The training categories of the current boxer (BoxerSelection's trainingView). A free category
/// opens its activities (SubActivitySelectionController reads the index from "Training/selection"),
/// a running one offers to finish now for gems, a finished one collects its gains.
/// </summary>
public class ActivitySelectionController : MonoBehaviour
{
	public BasicList basicList;
	public GameObject subActivityView;
	public GameObject completeDialog;

	void RefreshContents()
	{
		basicList.Clear();
		foreach (TrainingCategory cat in Singleton<TrainingManager>.Instance.activities)
		{
			TrainingActivityItem item = basicList.Add().GetComponent<TrainingActivityItem>();
			item.RefreshData(cat);
			item.OnSelect = OnSelect;
		}
		basicList.ResetPosition(false);
	}

	void OnSelect(GameObject go)
	{
		TrainingActivityItem item = go.GetComponent<TrainingActivityItem>();
		TrainingManager trainings = Singleton<TrainingManager>.Instance;
		TrainingTask task = trainings.GetCharacterTraining(CharacterManager.CurrentCharacter(), item.activity);
		if (task == null)
		{
			UIManager.Context.SetInt(MenuContextConstants.TrainingContainer, trainings.activities.IndexOf(item.activity));
			UIManager.ShowView(subActivityView, UIManager.OpenMode.SubPanel);
		}
		else if (item.IsCompleted)
		{
			trainings.ConsumeTrainingTask(item.activity, OnConsumed);
		}
		else
		{
			QuickComplete(task);
		}
	}

	/// <summary>
	/// The price is the activity's quick price for the share of the time still left, rounded up.
	/// </summary>
	void QuickComplete(TrainingTask task)
	{
		DateTime now = ChallengeClient.Now;
		int percent = MathUtils.PercentLeft(task.RemainingSeconds, task.subActivity.duration);
		VirtualCurrency.Credits cost = new VirtualCurrency.Credits(0, MathUtils.CeilIntDiv(task.subActivity.QuickCost.gems * percent, 100));
		string text = TextManager.GetFormattedText("TXT_training_quick_complete", TextManager.GetText(task.subActivity.activity_id));
		completeDialog.GetComponent<CompleteActivityDialog>().SetPopupData(text, cost, () => GameActivities.BeginPurchase(cost, () =>
			Singleton<TrainingManager>.Instance.QuickComplete(task.character, task.subActivity, percent, now)), null);
		UIManager.ShowPopup(completeDialog, false);
	}

	/// <summary>
	/// The gains (with the boost kept at the start) go to the boxer's stats and fly to its stats bar, as
	/// MinigameResults does. The manager drops the task after this call, so the list is refreshed on the next frame.
	/// </summary>
	void OnConsumed(TrainingTask task)
	{
		SortedList<string, int> gains;
		GameActivities.ApplyActivityGains(task.gains, task.boosts, task.character, out gains);
		foreach (KeyValuePair<string, int> pair in gains)
			if (pair.Key != "training_level")
				BonusAnimations.Instance.SpawnStatsBonus(pair.Key, pair.Value, transform.position, true);
		Singleton<PlayerData>.Instance.Stats.IncrementTrainings(task.subActivity.category);
		Singleton<EventPublisher>.Instance.notifyEvent(GameEvent.TRAINING_CONSUMED, task.subActivity.category);
		GameManager.Instance.ExecuteLate(RefreshContents);
	}
}
