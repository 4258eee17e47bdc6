/*
 * Base controller for a timed mini-game. Play takes a configuration, or none for a default 30 s
 * light boxer, resets the score, starts the tracker and HUD, and after firstSpawnDelay starts a
 * SpawnTargets coroutine looked up by name. GameOver, once started, waits three seconds, writes
 * results and unloads. OnQuit, reached by a message from the HUD close button, posts a skip
 * request and, when it completes, clears the score, marks the run skipped, writes results and
 * unloads. The running flag lets either ending run only once per game, and virtual hooks let
 * subclasses add steps.
 */
using System;
using UnityEngine;

using System.Collections;


public class MiniGameController : MonoBehaviour, IGameController {
	public GameObject boxer;
	public GameObject gameHud;

	protected MinigameConfiguration configuration;

	protected bool running;

	// Extras
	public MiniAudioEvents audioEvents;

	public event Action<MiniGameScore> onStatsUpdate;

	[SerializeField]
	public MiniGameScore score = new MiniGameScore();

	/// <summary>
	/// Remaining time in seconds; SecondsLeft rounds it up, so 12.3 becomes 13.
	/// </summary>
	protected float gameTime = 30.0f;
	public float firstSpawnDelay = 2.0f;

	void Awake()
	{
		if (score == null)
		{
			score = new MiniGameScore();
		}

		running = false;
	}

	public float TimeLeft {
		get {
			return gameTime;
		}
	}

	public int SecondsLeft {
		get {
			return Mathf.CeilToInt (gameTime);
		}
	}

	public MinigameConfiguration Config {
		get { return configuration; }
		set { configuration = value;}
	}

	public MiniGameScore Score {
		get { return score; }
	}
	
	public void DebugPlay() {
		GameObject go = new GameObject("Debug");
		go.AddComponent<AudioListener>();
		go.AddComponent<AudioSource>();
		Play (null);
	}
	
	public void Play (MinigameConfiguration config) {
		configuration = config;

		if (configuration != null) {
			boxer.GetComponent<CharacterCustomization>().BuildCustomization(configuration.boxer.Weight, configuration.boxer.customization, true);
			// Thresholds and point values are set before Reset, which clears only counters and
			// keeps them.
			score.InitParameters(config.gameInfo.miniParams);
			InitParamaters(config.gameInfo.miniParams);
			gameTime = config.gameInfo.duration;
		}
		else
		{
			boxer.GetComponent<CharacterCustomization>().BuildCustomization("LIGHT", null, false);
			gameTime = 30.0f;
		}
	
		score.Reset ();
		running = true;
		OnPlay();

		GetComponent<MinigameTracker>().Play();

		gameHud.GetComponent<Mini_HUD>().RefreshContents();

		StartCoroutine("ReadySetGoState");
	}

	private void OnQuit() {
		if (!running) {return;}
		running = false;
		OnGameQuit ();
		// The skip is posted to the server first, and every remaining quit step waits for its
		// completion callback.
		ChallengeCommand c = new ChallengeCommand(HttpVerb.Post,"/minigames/" + configuration.gameInfo.id + "/skip");
		c.SetArg("character", configuration.boxer.id );
		c.OnComplete += OnResultWriteSuccess;
		c.Send ();
	}

	private void OnResultWriteSuccess(AsyncCommand cmd) {
		Analytics.SendDesignEvent(Analytics.EventArea.GP, "BOXER_TRAINING",
		                          new System.Object[]{"SkipMini", configuration.gameInfo.weight_category, 
			configuration.gameInfo.category, 
			configuration.gameInfo.activity_id});
		// Clearing the score before WriteResults makes a skipped game report zero hits, a Null
		// performance and therefore zero stat gains.
		score.Reset();
		configuration.skipped = true;
		WriteResults();
		Singleton<MiniGameManager>.Instance.UpdateMinigameCounter(configuration.gameInfo, configuration.boxer.id);
		BeforeUnloadingGame();
		GetComponent<MinigameTracker>().Stop();
		GameManager.Instance.UnloadMinigame ();
	}

	protected virtual void BeforeUnloadingGame() {

	}

	protected virtual void OnGameQuit() {
	}

	protected virtual void InitParamaters(MiniGameParameters parameters) { }

	protected virtual void OnPlay() {
		// Add some more mini-game specific code if needed;
	}


	protected virtual void WriteResults() {
		if (configuration != null) {
			score.WriteResults (configuration.results);
			score.ComputeXpAndGains(configuration.results, configuration.gameInfo);
		}
	}

	private IEnumerator GameOver() {
		if (running) {
			// Cleared before the wait, so a second GameOver or a quit during the delay does not
			// run the end sequence again.
			running = false;
			yield return new WaitForSeconds(3.0f);
			WriteResults();
			BeforeUnloadingGame();
			GameManager.Instance.UnloadMinigame ();
		}
	}

	protected void NotifyStatsUpdate() {
		if (onStatsUpdate != null) {
			onStatsUpdate(score);
		}
	}

	protected void AfterTargetHitEvent(QTERank rank) {
		audioEvents.PlayClipWithRank(rank);
	}

	private IEnumerator ReadySetGoState() {
		yield return new WaitForSeconds(firstSpawnDelay);
		// Started by name, so the concrete component must have a coroutine called SpawnTargets.
		StartCoroutine("SpawnTargets");
	}
}
