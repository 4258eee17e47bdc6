/*
 * HUD for the mini-game. It finds the controller lazily on first use and updates the timer label
 * each frame. On refresh it sets up the ranking bar from the score, and on UpdateStats it moves
 * the bar to the mean rank value and rank. The close button sends OnQuit to the controller by
 * message, which reaches its private quit method.
 */
using UnityEngine;


public class Mini_HUD : MonoBehaviour {
	public UILabel timer;
	public HudRankingBar rankingBar;
	public MinigameDebug debug;
	public GameObject btnClose;

	private MiniGameController gameController;

	void Start () {
		UIEventListener.Get(btnClose).onClick = delegate( GameObject a ) {
			game.SendMessage("OnQuit");
		};

	}

	void Update() {
		if (timer.enabled) {
			if (game.TimeLeft >= 0) {
				timer.text = TimerHelper.FormatTimer(game.TimeLeft);
			}
		}
	}

	public MiniGameController game {
		get {
			// The search runs only while the cached reference is null, as before first use or
			// after the controller has been destroyed.
			if (gameController == null) {
				gameController = FindObjectOfType(typeof(MiniGameController)) as MiniGameController;
			}
			return gameController;
		}
	}

	public void RefreshContents() {
		ShowTimer(game.TimeLeft);
		rankingBar.ConfigureBar(game.score);
	}

	public void StartGame() {
		rankingBar.Reset();
	}
	
	public void ShowTimer(float timerValue) {
		timer.gameObject.SetActive(true);
		timer.enabled = true;
		timer.text = TimerHelper.FormatTimer(game.TimeLeft);
	}
	
	public void ShowTrainingCompleted() {

	}
	
	public void UpdateStats() {
		float shadowPosition =  game.score.MeanRankValue();
		QTERank performance  = game.score.MeanRank();
		rankingBar.UpdateRank(shadowPosition, performance);
		
		if (debug) {
			debug.OnStatsUpdate(game.score);
		}
	}
}
