/*
 * Clicking the help button shows a fixed sequence of tutor dialogs, and the button is hidden while
 * a tutorial is in progress. ShowHelp pushes the dark overlay and the input lock and opens the
 * first screen. Each dialog's close callback opens the next one until all are shown, then pops
 * both and re-enables the button. OnShowingHelp tells other components on this object when help
 * starts and ends.
 */
using UnityEngine;

public class TournamentHelp : MonoBehaviour {
	
	public GameObject btnHelp;
			
	public float delay = 0.1f;
	
	public TutorText[] helpScreens = {TutorText.HELP_GENERAL_RULES, TutorText.HELP_SCORE_SYSTEM, TutorText.HELP_TIPS_TRICKS};
	int currentScreen;
		
	void OnEnable () {
		UIEventListener.Get(btnHelp).onClick = ShowHelp;
		if(Tutorial.Instance.TutorialInProgress)
			btnHelp.SetActive(false);
		else
			btnHelp.SetActive(true);
	}
	
	public void ShowHelp(GameObject btn)
	{		
		UIManager.Instance.BlackEffect.Push();
		UIManager.Instance.InputControl.Push();
		currentScreen = 0;
		btnHelp.GetComponent<Collider>().enabled = false;		
		Tutorial.Instance.ShowTutorDialog(helpScreens[currentScreen], OnHelpDialogClosed, delay);					
		SendMessage("OnShowingHelp", true, SendMessageOptions.DontRequireReceiver);
	}
	
	public void OnHelpDialogClosed()
	{
		currentScreen++;
		if (currentScreen < helpScreens.Length) {
			Tutorial.Instance.ShowTutorDialog(helpScreens[currentScreen], OnHelpDialogClosed, delay);					
		} else {
			btnHelp.GetComponent<Collider>().enabled = true;
			SendMessage("OnShowingHelp", false, SendMessageOptions.DontRequireReceiver);
			UIManager.Instance.BlackEffect.Pop();
			UIManager.Instance.InputControl.Pop();
		}
	}

}
