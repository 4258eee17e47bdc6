/*
 * Drives a text HUD from a MiniGameController. The timer label starts hidden and, once ShowTimer
 * turns it on, is refreshed every frame from the game's remaining time. The boxer name and the
 * point and per-rank counters are written to named child labels when RefreshContents is called.
 */
using UnityEngine;

public class Hud : MonoBehaviour
{
	private UILabel timer;
	public MiniGameController game;

	void Start() {
		// Child labels are found by name or path, so renaming a child in the hierarchy breaks
		// these lookups.
		timer = transform.FindChild("timer").GetComponent<UILabel>();
		timer.enabled = false;
	
		if (game.Config != null) {
			// We have a valid configuration so, we can set the boxer Name
			transform.FindChild("boxer").GetComponent<UILabel>().text = game.Config.boxer.Name;

		}

	}

	private void UpdateStats() {
		transform.FindChild("points").GetComponent<UILabel>().text= game.Score.Points.ToString();
		transform.FindChild("stats/perfect").GetComponent<UILabel>().text= game.Score.PerfectHit.ToString();
		transform.FindChild("stats/good").GetComponent<UILabel>().text= game.Score.GoodHit.ToString();
		transform.FindChild("stats/normal").GetComponent<UILabel>().text= game.Score.NormalHit.ToString();
		transform.FindChild("stats/poor").GetComponent<UILabel>().text= game.Score.PoorHit.ToString();
		transform.FindChild("stats/miss").GetComponent<UILabel>().text= game.Score.Misses.ToString();
	}

	void Update() {
		if (timer.enabled) {
			// Negative time is not shown, so the label keeps its last value once time runs out.
			if (game.TimeLeft >= 0) {
				timer.text = TimerHelper.FormatTimer(game.TimeLeft);
			}
		}
	}

	public void RefreshContents() {
		if (game.Config != null) {
			// We have a valid configuration so, we can set the boxer Name
			transform.FindChild("boxer").GetComponent<UILabel>().text = game.Config.boxer.Name;

		}
		UpdateStats();
	}

	public void ShowTimer(float timerValue) {
		timer.enabled = true;
		timer.text = TimerHelper.FormatTimer(timerValue);
	}

}
