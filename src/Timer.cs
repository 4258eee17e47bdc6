/*
 * Counts down to endTime on a label, rewriting the text only when the seconds value changes. Once
 * the end has passed it shows zero, messages the receiver if one is set, disables itself and may
 * deactivate its object. Expired passes the label to TimerHelper.SetExpired and stops counting.
 */
using UnityEngine;
using System;

public class Timer : MonoBehaviour {
	public UILabel target;
	public bool countdown = true;
	public GameObject receiver;
	public string message;
	public bool deactivateWhenExpired;

	DateTime endTime;
	int lastTime;


	public void StartTimer(DateTime endDate) {
		ActivateTarget ();

		enabled = true;
		endTime = endDate;
		lastTime = -1;
	}

	void ActivateTarget(){
		if (target == null) {
			target = GetComponentInChildren<UILabel>();
		}
		
		if (!target.gameObject.activeSelf) {
			target.gameObject.SetActive(true);
		}
	}

	public void Expired() {
		ActivateTarget ();

		TimerHelper.SetExpired (target);

		enabled = false;
	}
	
	void Update() {
		int delta = DateTimeUtils.CeilDeltaSeconds (endTime, ChallengeClient.Now);
		
		// A delta of zero still takes this branch; expiry happens only once the delta turns
		// negative.
		if (delta >= 0) {
			if(TimerHelper.CheckTimeChanged(delta, lastTime)){
				target.text = TimerHelper.FormatTime (delta);
				lastTime = delta;
			}
		} else {
			target.text = TimerHelper.FormatTime (0);

			NotifyExpired();
			enabled = false;
			
			if(deactivateWhenExpired){
				gameObject.SetActive(false);
			}
		}
	}
	
	void NotifyExpired() {
		if (receiver != null && message != null) {
			receiver.SendMessage (message, SendMessageOptions.RequireReceiver);
		}
	}
}
