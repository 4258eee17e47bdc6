using UnityEngine;
using System;


/// <summary>
/// Popup that counts down to endTime and offers skip, time reduction or cancel, each reported
/// through skipDelegate. SetInfo fills the texts and the deadline. RefreshContents pushes an input
/// lock and shows or hides the reduce button, moving the skip button to fit, and OnClosing pops
/// that lock. Update fires completion once the deadline has passed, and the closing flag lets only
/// the first outcome close the dialog and notify the delegate.
/// </summary>
public class QuickSkipDialog : MonoBehaviour {


	public GameObject btnCancel;
	public GameObject btnSkip;
	public GameObject btnReduce;

	public UILabel text;
	public UILabel time;
	public UILabel cost;
	public UILabel skipText;
	public UILabel reductionText;

	public float buttonOffset;

	public DateTime endTime;
	public QuickSkipDelegate skipDelegate;

	private bool closing;

	
	// Use this for initialization
	void Start () {
		UIEventListener.Get(btnReduce).onClick = OnBtnReduce;
		UIEventListener.Get(btnSkip).onClick = OnBtnSkip;
		UIEventListener.Get(btnCancel).onClick = OnBtnCancel;
	}
	
	public void SetInfo(DateTime endDate, DateTime unlockTime, string message, string skip_loc, int gems, int timeReduction)
	{
		int duration = DateTimeUtils.CeilDeltaSeconds(endDate, unlockTime);
		text.text = message;
		time.text = TimerHelper.FormatDuration(duration, false);
		skipText.text = skip_loc;
		// If the reduction covers all the remaining time, the reduce text repeats the skip text
		// instead of naming a reduction.
		if(timeReduction < duration)
			reductionText.text = TextManager.GetFormattedText("TXT_quickskip_reducetime", TimerHelper.FormatDuration(timeReduction, true));
		else
			reductionText.text = skip_loc;
		cost.text = UITools.FormatDecString(gems);
		endTime = endDate;
	}
	
	void RefreshContents()
	{
		UIManager.Instance.InputControl.Push();
		if(AdsManager.CanShowTag("606106bf"))
		{
			UITools.SetActive(transform, "Reduce", true);		
			MoveButton(transform.Find("Skip"), buttonOffset);
		}
		else
		{
			UITools.SetActive(transform, "Reduce", false);		
			MoveButton(transform.Find("Skip"), 0);
		}
		closing = false;
	}
	
	void MoveButton(Transform btn, float offset)
	{
		Vector3 pos = btn.localPosition;
		// Only x changes; the button keeps its y and z.
		pos.x = offset;
		btn.localPosition = pos;
	}
	
	void OnClosing()
	{
		UIManager.Instance.InputControl.Pop();
	}
	
	void Update ()
	{
		// Completion fires once the whole seconds left before endTime, measured from
		// ChallengeClient.Now, drop below zero.
		int timeLeft = DateTimeUtils.CeilDeltaSeconds(endTime, ChallengeClient.Now);
		if(timeLeft<0)
			OnCompleted();
	}
	
	void OnBtnSkip(GameObject btn)
	{
		if(closing)
			return;
		ClosDialog();
		skipDelegate.OnSkip();
	}
	
	void OnBtnReduce(GameObject btn)
	{
		if(closing)
			return;
		ClosDialog();
		skipDelegate.OnReduce();
	}
	
	void OnBtnCancel(GameObject btn)
	{
		if(closing)
			return;
		// Cancel notifies the delegate before closing, whereas the other buttons close first.
		skipDelegate.OnCancel();
		ClosDialog();
	}
	
	void OnCompleted()
	{
		if(closing)
			return;
		ClosDialog();
		skipDelegate.OnCompleted();
	}
	
	void ClosDialog()
	{
		closing = true;
		UIManager.ClosePopup(false);
	}
}
