using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The application controller on the boot scene; it lives through every scene. Its Start boots the
/// game: the data, the managers, the sign-in (a registered user is kept in PlayerPrefs, the first
/// run registers one), the sync with the server and the player's local data, then the main menu.
/// Each frame it ticks the managers that are no MonoBehaviour. It also loads the fight and the
/// minigame scenes and brings the player back to the menu, and resets the game when the account
/// changes.
/// </summary>
public class GameManager : MonoBehaviour
{
	public const string MENU_SCENE = "MainMenu";
	public const string FIGHT_SCENE = "Fight";
	public const string RELOAD_SCENE = "ReloadLevel";
	const string DEVICE_ID_KEY = "DEVICE_ID";

	/// <summary>
	/// Address (host:port) of the game's server; empty keeps the one ChallengeClient names.
	/// </summary>
	public string serverUrl;
	public SplashLogo splash;
	public TattooDatabase TattooDB;

	public static GameManager Instance { get; private set; }

	public GameEvents Events { get; private set; }
	public SocialPlatformAPI SocialAPI { get; private set; }
	public SimulationConfig BattleConfig { get; private set; }

	/// <summary>
	/// True once the managers exist (they are ticked from then on).
	/// </summary>
	bool ready;

	/// <summary>
	/// The platform's leaderboards and achievements service. No such service runs here, so the
	/// player is never signed in to it and nothing is reported.
	/// </summary>
	public class SocialPlatformAPI
	{
		public bool Authenticated { get { return false; } }

		public void Authenticate(Action<bool> onAuthenticated)
		{
			onAuthenticated(false);
		}

		public void ShowLeaderboards() { }

		public void ShowAchievements() { }

		public void ReportAchievement(string achievementId) { }

		public void ReportScore(int score) { }
	}

	/// <summary>
	/// Queued in GameEventsTrigger: loads the fight scene with this configuration.
	/// </summary>
	public class LoadMatchCommand : GameEventAction
	{
		SimulationConfig config;

		public LoadMatchCommand(SimulationConfig config) { this.config = config; }

		public override void Execute(GameEventsTrigger trigger) { Instance.LoadSimulation(config); }

		public override bool IsCompleted() { return true; }
	}

	/// <summary>
	/// Queued in GameEventsTrigger: loads the scene of the minigame (MiniGameManager already holds
	/// its configuration) and plays it.
	/// </summary>
	public class LoadMinigameCommand : GameEventAction
	{
		MinigameConfiguration config;

		public LoadMinigameCommand(MinigameConfiguration config) { this.config = config; }

		public override void Execute(GameEventsTrigger trigger) { Instance.LoadMinigame(config); }

		public override bool IsCompleted() { return true; }
	}

	/// <summary>
	/// A stable id of this installation, sent as "uuid" with every sign-in.
	/// </summary>
	public static string GetDeviceID()
	{
		string id = PlayerPrefs.GetString(DEVICE_ID_KEY);
		if (id == "") {
			id = Guid.NewGuid().ToString("N");
			PlayerPrefs.SetString(DEVICE_ID_KEY, id);
			PlayerPrefs.Save();
		}
		return id;
	}

	void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
		Events = new GameEvents();
		SocialAPI = new SocialPlatformAPI();
	}

	IEnumerator Start()
	{
		// The downloaded data files override the tables of the build.
		SingletonMonobehavior<AssetBundleManager>.CreateInstance();
		while (!AssetBundleManager.Instance.isInitialized)
			yield return null;

		// MissionManager registers with EventPublisher when it is created.
		Singleton<EventPublisher>.CreateInstance();
		Singleton<TextManager>.CreateInstance();
		Singleton<GameDatabase>.CreateInstance();
		GameDatabase.Instance.Init();
		GameDatabase.Instance.Load();

		Singleton<PlayerData>.CreateInstance();
		Singleton<CharacterManager>.CreateInstance();
		Singleton<ChallengeManager>.CreateInstance();
		Singleton<TrainingManager>.CreateInstance();
		Singleton<MiniGameManager>.CreateInstance();
		Singleton<BettingManager>.CreateInstance();
		Singleton<TournamentManager>.CreateInstance();
		Singleton<RewardManager>.CreateInstance();
		Singleton<MissionManager>.CreateInstance();
		Singleton<TimerManager>.CreateInstance();
		Singleton<WWWImageCache>.CreateInstance();
		Singleton<Placements>.CreateInstance();
		Singleton<RateUs>.CreateInstance();
		Singleton<FacebookWrapper>.CreateInstance();
		Singleton<InAppPurchase>.CreateInstance();

		CharacterManager.Instance.Initialize();
		ChallengeManager.Instance.Initialize();
		TrainingManager.Instance.Initialize();
		TournamentManager.Instance.Initialize();
		RewardManager.Instance.Initialize();
		MissionManager.Instance.Initialize();
		ready = true;

		AdsManager.Instance.Initialize();

		while (!FacebookWrapper.Instance.IsReady)
			yield return null;
		FacebookWrapper.Instance.FBInitComplete();

		ChallengeClient.Instance.SigninFailed += OnSigninFailed;
		ChallengeClient.Instance.ServerError += OnServerError;
		PlayerData.Instance.Player.LoadFromPrefs();
		yield return SignIn();

		if (splash != null)
			splash.Fadeout(() => Application.LoadLevelAsync(MENU_SCENE));
		else
			Application.LoadLevelAsync(MENU_SCENE);
	}

	/// <summary>
	/// Signs in (the Facebook account, the stored user, or a new user on the first run), then
	/// loads the player's state from the server and the local data.
	/// </summary>
	IEnumerator SignIn()
	{
		ChallengeClient client = ChallengeClient.Instance;
		// Its Start names the server; the setting replaces that before the first request.
		while (client.Config == null)
			yield return null;
		if (!string.IsNullOrEmpty(serverUrl))
			client.ServerUrl = serverUrl;

		UserProfile user = PlayerData.Instance.Player;
		if (FacebookWrapper.isLoggedIn)
			client.LoginWithFB(FacebookWrapper.CurrentUser, FacebookWrapper.accessToken, null);
		else if (user.IsValid)
			client.LoginWithUserId(user.userID, user.nonce);
		else
			client.RegisterNewUser();
		while (!client.LoggedIn)
			yield return null;

		// One request at a time, in this order: challenges and trainings look up the boxers.
		AsyncCompositeCommand sync = new AsyncCompositeCommand();
		sync.AddCommand(PlayerData.Instance.Syncronize());
		sync.AddCommand(CharacterManager.Instance.SynchronizeCharacters());
		sync.AddCommand(ChallengeManager.Instance.Syncronize());
		sync.AddCommand(TrainingManager.Instance.Syncronize());
		sync.AddCommand(MiniGameManager.Instance.Synchronize());
		sync.AddCommand(BettingManager.Instance.Synchronize());
		sync.AddCommand(RewardManager.Instance.Syncronize());
		sync.AddCommand(Placements.Instance.RequestContents());
		int pending = 4;
		sync.OnComplete += (cmd) => pending--;
		sync.Send();
		GameDatabase.Instance.ShopDB.Synchronize().OnComplete += (cmd) => pending--;
		// The market's offers by weight: the market screens read them before they ask for new ones.
		CharacterManager.Instance.SynchronizeMarket().OnComplete += (cmd) => pending--;
		TournamentManager.Instance.Status(() => pending--);
		while (pending > 0)
			yield return null;

		PlayerData.Instance.LoadLocalData();
		CharacterManager.Instance.LoadSelection();
		RateUs.Instance.Initialize(PlayerData.Instance);
		AdsManager.Instance.LoadConf();
		PlayerData.Instance.CheckFeatureUnlocked();
	}

	void OnSigninFailed(int status)
	{
		Debug.LogError("Sign-in failed, status " + status);
	}

	void OnServerError(int error)
	{
		if (error == -100)
			NoInternetConnection();
		else
			ShowServerErrorDialog();
	}

	void Update()
	{
		if (!ready)
			return;
		TimerManager.Instance.Update();
		CharacterManager.Instance.Update();
		TrainingManager.Instance.Update();
		FacebookWrapper.Instance.Update();
	}

	void OnApplicationPause(bool paused)
	{
		AdsManager.OnApplicationPause(paused);
		if (!ready)
			return;
		if (paused) {
			PlayerData.Instance.SaveLocalData();
			ChallengeClient.Instance.Pause();
		} else {
			ChallengeClient.Instance.Resume();
		}
		BoxingSimulation sim = (BoxingSimulation)FindObjectOfType(typeof(BoxingSimulation));
		if (sim != null)
			sim.SendMessage(paused ? "OnApplicationWillExit" : "OnApplicationResume");
	}

	void OnApplicationQuit()
	{
		if (ready)
			PlayerData.Instance.SaveLocalData();
	}

	/// <summary>
	/// Runs the action on the next frame, outside the UI or network callback that asks for it.
	/// </summary>
	public void ExecuteLate(Action action)
	{
		StartCoroutine(RunLate(action));
	}

	IEnumerator RunLate(Action action)
	{
		yield return null;
		action();
	}

	IEnumerator LoadScene(string scene, Action onLoaded)
	{
		yield return Application.LoadLevelAsync(scene);
		// The scene's objects have started.
		yield return null;
		if (onLoaded != null)
			onLoaded();
	}

	public void LoadSimulation(SimulationConfig config)
	{
		BattleConfig = config;
		StartCoroutine(LoadScene(FIGHT_SCENE, () => ((BoxingSimulation)FindObjectOfType(typeof(BoxingSimulation))).StartSimulation()));
	}

	public void UnloadLoadSimulation()
	{
		StartCoroutine(LoadScene(MENU_SCENE, null));
	}

	void LoadMinigame(MinigameConfiguration config)
	{
		StartCoroutine(LoadScene(config.gameInfo.miniParams.minigameType, () => ((IGameController)FindObjectOfType(typeof(IGameController))).Play(config)));
	}

	/// <summary>
	/// Back to the menu, where a minigame played to its end (not skipped) shows its results screen.
	/// </summary>
	public void UnloadMinigame()
	{
		MinigameConfiguration config = MiniGameManager.Instance.MiniConfig;
		StartCoroutine(LoadScene(MENU_SCENE, () => {
			if (config != null && !config.skipped)
				UIManager.ShowView(UIManager.Find("main/MinigameResults"), UIManager.OpenMode.SubPanel);
		}));
	}

	/// <summary>
	/// The generic "server error" alert; closing it goes back to the main page.
	/// </summary>
	public void ShowServerErrorDialog()
	{
		if (UIManager.Instance != null)
			UIManager.ShowLocalizedAlert("ERR_server_error", this, "BackToMainPage");
		else
			Debug.LogError("Server error");
	}

	public void NoInternetConnection()
	{
		if (UIManager.Instance != null)
			UIManager.ShowLocalizedAlert("ERR_no_connection", this, "BackToMainPage");
		else
			Debug.LogError("No internet connection");
	}

	void BackToMainPage(GameObject dialog)
	{
		if (MainMenu.GetInstance() != null)
			MainMenu.GetInstance().GoToMainPage();
	}

	public void PostScores()
	{
		SocialAPI.ReportScore(PlayerData.Instance.Scores.GetGlobalScore());
	}

	/// <summary>
	/// Another account takes over (Facebook): every manager drops the player's state, the client
	/// signs in again and syncs, then the menu is loaded anew through the ReloadLevel scene.
	/// </summary>
	public void ResetGame()
	{
		PlayerData.Instance.ResetState();
		CharacterManager.Instance.ResetState();
		ChallengeManager.Instance.ResetState();
		TrainingManager.Instance.ResetState();
		MiniGameManager.Instance.ResetState();
		BettingManager.Instance.ResetState();
		RewardManager.Instance.ResetState();
		MissionManager.Instance.ResetState();
		TournamentManager.Instance.Reset();
		RateUs.Instance.ResetState();
		Events.Clear();
		TimerManager.Instance.ResetTimers();
		ChallengeClient.Instance.CloseSession();
		ChallengeClient.Instance.ResetCommandQueue();
		StartCoroutine(Restart());
	}

	IEnumerator Restart()
	{
		yield return SignIn();
		PlayerPrefs.SetString("RELOAD_LEVEL", MENU_SCENE);
		Application.LoadLevelAsync(RELOAD_SCENE);
	}
}
