using System;
using UnityEngine;

/// <summary>
/// Dialog suggesting either training or a fight. The training choice sets a UI context flag to show
/// the training arrow and opens the boxer screen. The fight choice runs the onCancel callback given
/// to Show, at most once, and both choices clear the stored callback.
/// </summary>
public class TrainingShortcut : MonoBehaviour {

	private Action cancelCallback;
	public GameObject dialog;

	public void Show (string message, Action onCancel = null) 
	{
		// Each Show replaces any earlier callback, so only the latest one can run.
		cancelCallback = onCancel;
		UIDialogParams option = new UIDialogParams();
		option.InitializeOption(message, TextManager.GetText("TXT_goto_training"), TextManager.GetText("TXT_fightmatch"), this, "OnGoToTrain", "OnGotoFight");
		UIManager.ShowDialog(dialog, option);
		Analytics.SendDesignEvent(Analytics.EventArea.GP, "HINT", "Training", "View");
	}
	
	private void OnGoToTrain(GameObject go)
	{
		UIManager.Context.SetBool("ShowTrainingArrow", true);
		GameObject.Find("MainMenu").GetComponent<MainMenu>().GoToBoxers(null);
		Analytics.SendDesignEvent(Analytics.EventArea.GP, "HINT", "Training", "UseTraining");
		cancelCallback = null;
	}

	private void OnGotoFight(GameObject go)
	{
		Analytics.SendDesignEvent(Analytics.EventArea.GP, "HINT", "Training", "UseFight");
		if(cancelCallback != null)
		{
			cancelCallback();
			cancelCallback = null;
		}
	}

}
