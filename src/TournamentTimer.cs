/*
 * Shows the tournament's remaining time on this object's label and redraws only when the value
 * changes. It hides the label and stops once no time is left. Re-enabling resets the cached time,
 * so the next update redraws.
 */
using UnityEngine;
using SimpleJSON;

public class TournamentTimer : MonoBehaviour
{	
	private UILabel label;
	private TimerHelper timerHelper;
	private bool timerActive = false;

	private void OnEnable()
	{
		if (timerHelper != null) {
			timerHelper.SetTime(-1);
		}
		timerActive = true;
	}

	void Start()
	{
		label = GetComponent<UILabel>();
		timerHelper = new TimerHelper();
	}
	
	void Update()
	{
		if(!timerActive) return;

		int timeLeft = Singleton<TournamentManager>.Instance.TimeLeft();

		if(timeLeft > 0) 
		{
			if(! label.enabled) 
			{
				label.enabled = true;
			}
			
			if(timerHelper.isTimeChanged(timeLeft))
			{
				timerHelper.SetTime(timeLeft);
				timerHelper.FormatFullTime(label);
			}
		} 
		else 
		{
			label.enabled = false;
			timerActive = false;
		}
	}
}
