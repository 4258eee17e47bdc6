/*
 * Runs one boxing match scene as a per-frame state machine over InternalState. StartSimulation
 * loads the rules and the battle into BoxingRules.BattleLogic. Each frame, Update first advances
 * the timers and simulation time, then runs the handler for the current state, while ChangeState
 * runs one-off entry actions such as round setup, knockout staging and match end. The animated
 * fighters report hits, dodges and knockouts back through the public OnBoxer methods, which score
 * them in the battle logic and pass events to the HUD, crowd and camera. A skip can instead finish
 * the match headlessly with the Sim_ methods, and at EXIT the results are serialised and sent,
 * with the scene unloading once that command completes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public class BoxingSimulation : MonoBehaviour {

	public Transform playerCornerTransform;
	public Transform playerCenterTransform;
	public Transform playerCelebration;

	public Transform adversaryCornerTransform;
	public Transform adversaryCenterTransform;
	public Transform adversaryCelebration;

	public BoxerGameController player;
	public BoxerGameController adversary;

	public HUDController hud;

	public BoxingIntro intro;
	public SceneFlash ringFlashes;
	public SceneFader sceneFader;
	public CameraManager cameraMng;
	public UICamera hudCamera;

	public AudioClip inGameMusic;
	public BoxingCrowdFx crowd;
	public BoxingSpeaker speaker;
	public HUDEventSkin eventSkin;
	public HIDCameraConfig cameraConfig;
	public CombatTutorial boxingTutorial;

	public float safeRingSize = 45;
	public float ringSize  = 55;
	public Transform ringCenter;

	/// <summary>
	/// slowMoValue is the timeScale set on a dodge. While the sim is not paused, UpdateTimers
	/// raises timeScale back toward 1 through CrossFadeUp, using slowMoUpTime.
	/// </summary>
	public float slowMoValue = 0.2f;
	public float slowMoUpTime = 0.5f;

	/// <summary>
	/// tRot, p0Vel and cmVel are read only by BoxerNearbyCenter. cmVel is the ring-centre spin in
	/// degrees per second, and its sign may flip. p0Vel scales the per-frame lerp fraction that
	/// pulls the boxers toward their orbit points.
	/// </summary>
	private float tRot = 0f;
	public float p0Vel = 1;
	public float cmVel = 10;

	public CombatActions combatActions = new CombatActions();

	/// <summary>
	/// Holds the player at 0 and the adversary at 1, matching Fighter.index, so index ^ 1 always
	/// names the opponent.
	/// </summary>
	private BoxerGameController[] _fighters;
	private bool _sceneFading = false;
	private bool _showTutorial = false;
	private bool _recoveryGUIShown = false;
	/// <summary>
	/// Set when a knockout recovery fades back into ROUND_SIM. UpdateRound consumes it once through
	/// ResetToCenter, which clears it.
	/// </summary>
	private bool _resetToCenter;

	private InternalState _internalState;
	private ChallengeBattle _battle;
	private SimulationConfig.SimulationMode _simMode;
	private BoxingRules.BattleLogic _battleLogic;
	/// <summary>
	/// Queue of SimAction entries appended by end-of-round HP recovery and by item restores.
	/// UpdateEndRoundRecovery removes them from the front, one per frame.
	/// </summary>
	private List<SimAction> _events;
	/// <summary>
	/// Set after results are sent, so that a second pass through CompleteChallengeMatch only logs a
	/// warning.
	/// </summary>
	private bool _completed;

	private float waitForSeconds // time without simulation update
	{
		get { return _waitForSeconds; }
		set { _waitForSeconds = value; }
	}

	public int numRounds { get { 	return _battleLogic.consts.NUM_ROUNDS; } }

	private float _simulationTime;
	private float _waitForSeconds = 0.0F;

	/// <summary>
	/// _koCount holds the seconds elapsed in the current knockout scene, and _koCounter the last
	/// whole number the referee announced. _extraKoCount is the grace period after a recovery,
	/// where -1 means it has not started.
	/// </summary>
	private float _koCount;
	private int _koCounter;
	private float _extraKoCount;

    // referee count
    public int koCounter() { return _koCounter; }
    
	/// <summary>
	/// Seconds left in the round. EndRound pins _simulationTime to ROUND_TIME, so this reads 0
	/// between rounds.
	/// </summary>
	public float simCountdown { get { return _battleLogic.consts.ROUND_TIME - _simulationTime; } }
	public int playerLevel { get { return _battle.fighter1.level; } }
	public string weightCategory { get { return _battle.fighter1.Weight; } }
	/// <summary>
	/// True, in an interactive match, whenever SkipSim would take its second-skip path and finish
	/// the whole match by simulation. The intro skip and the recovery-screen skip need no
	/// confirmation.
	/// </summary>
	public bool needConfirmToSkip { get { return _battleLogic.interactiveSim && (_internalState != InternalState.INTRO && _internalState != InternalState.END_ROUND_RECOVERY); } }
	public bool canSkipMatch { get { return _internalState != InternalState.MATCH_END && _internalState != InternalState.EXIT; } }
	public BoxerGameController GetBoxer(int index){ return _fighters[index]; }
	public Fighter GetFighter(int index){ return _battle.GetFighter(index); }
	public ChallengeMatchResults Results { get { return _battle.results; } }

	/// <summary>
	/// Closes the between-rounds recovery offer. Clearing _recoveryGUIShown lets
	/// UpdateEndRoundRecovery move on, and the one-second wait delays the next round by that much.
	/// In betting mode only the wait is set.
	/// </summary>
	public void HideRecoveryGUI() {
		if (_simMode == SimulationConfig.SimulationMode.ChallengeMode) {
			hud.HideRecoveryGUI();
			_recoveryGUIShown = false;
		}
		_waitForSeconds = 1.0f;
	}

	/// <summary>
	/// During the intro, the first press stops it and records skip1. On the recovery screen it just
	/// closes the offer. Otherwise it acts once per match, before MATCH_END: it finishes the rest
	/// of the match headlessly and jumps to EXIT so the results get sent.
	/// </summary>
	public void SkipSim() {
		if (_internalState == InternalState.INTRO) { 
			// First skip
			intro.Stop();
			_battle.results.skip1 = true;
			if(Singleton<PlayerData>.Instance != null) {
				if(!Singleton<PlayerData>.Instance.Tutorial.Completed){
					Analytics.SendOptionalEvent(Analytics.EventArea.NULL,"TUTORIAL","Step14.1_op_Skip1Match");
				} else {
					if (_simMode == SimulationConfig.SimulationMode.ChallengeMode) {
						Analytics.SendDesignEvent (Analytics.EventArea.GP, "FIGHT_SKIP", new object[]{"FirstSkip"});
					} else {
						Analytics.SendDesignEvent (Analytics.EventArea.GP, "BET_FIGHT_SKIP", new object[]{"FirstSkip"});
					}
				}
			}
		} else if (_internalState == InternalState.END_ROUND_RECOVERY) {
			HideRecoveryGUI();
		} else if (!_battleLogic.skipped && _internalState != InternalState.MATCH_END && _internalState != InternalState.EXIT) {
			_battleLogic.skipped = true;
			_battle.results.skip2 = true;
			// Second skip
			_fighters[0].enabled = false;
			_fighters[1].enabled = false;
			ContinueMatchSimulation();
			if(!Singleton<PlayerData>.Instance.Tutorial.Completed){
				Analytics.SendOptionalEvent(Analytics.EventArea.NULL,"TUTORIAL","Step14.2_op_Skip2Match");
			} else {
				if (_simMode == SimulationConfig.SimulationMode.ChallengeMode) {
					Analytics.SendDesignEvent (Analytics.EventArea.GP, "FIGHT_SKIP", new object[]{"SecondSkip", "Confirm"});
				} else {
					Analytics.SendDesignEvent (Analytics.EventArea.GP, "BET_FIGHT_SKIP", new object[]{"SecondSkip"});
				}
			}
			ChangeState(InternalState.EXIT);
		}
	}

	public void OnNextRound() {		
		if (_internalState == InternalState.END_ROUND_RECOVERY) {
			HideRecoveryGUI();
		}  
	}

	/// <summary>
	/// timeScale 0 makes Time.deltaTime zero, so UpdateTimers stops advancing both the simulation
	/// time and waitForSeconds. simPaused also blocks UpdateRound and the slow-motion recovery.
	/// </summary>
	public void Pause() {
		Time.timeScale = 0.0F;
		_battleLogic.simPaused = true;
		_fighters[0].enabled = false;
		_fighters[1].enabled = false;
		AudioListener.pause = true;
	}

	/// <summary>
	/// Setting timeScale straight to 1 also ends any slow motion that was still ramping up.
	/// </summary>
	public void Resume() {
		Time.timeScale = 1.0F;
		_fighters[0].enabled = true;
		_fighters[1].enabled = true;
		_battleLogic.simPaused = false;
		AudioListener.pause = false;
	}

	public BoxingRules.BattleLogic Logic { get { return _battleLogic; } }
	public ChallengeBattle Battle { get { return _battle; } }

	#region Unity Messages

	/// <summary>
	/// Does nothing when no GameManager exists. While the main tutorial is unfinished, it also
	/// advances the tutorial to its match-start step once Play has run.
	/// </summary>
	public void StartSimulation() {
		if(GameManager.Instance != null) {
			SimulationConfig config = GameManager.Instance.BattleConfig;
			Play(config);
			if(!Singleton<PlayerData>.Instance.Tutorial.Completed){
				Singleton<PlayerData>.Instance.Tutorial.mainTutorial.DoStep(TutorialPhase.Step14_StartMatch);			
			}
		}
	}

	/// <summary>
	/// Applies a KO-restore item to the player at the current simulation time. Its events are
	/// queued in _events for UpdateEndRoundRecovery to show. useSponsored is OR-ed, so a single
	/// sponsored item marks the whole match.
	/// </summary>
	public void UseKoRestore(ShopItem item) {
		if (item != null) {
			_battleLogic.fightItems.RestoreKOWithItem(_simulationTime, _battle.fighter1, item, _events);
			_battle.results.useSponsored |= item.sponsored;
		}
		else DbgUtil.Error("Null item when used to restore Ko");
	}

	/// <summary>
	/// Builds _fighters and resets the state before any Play call. In the editor it also creates an
	/// AssetBundleManager if none exists.
	/// </summary>
	private void Awake () {
		waitForSeconds = 0f;
		_showTutorial = false;
		_simulationTime = 0f;
		_internalState = InternalState.NONE;
		_battleLogic = new BoxingRules.BattleLogic ();
		_events = new List<SimAction> ();
		_simMode = SimulationConfig.SimulationMode.ChallengeMode;

		_fighters = new BoxerGameController[2];
		_fighters [0] = player;
		_fighters [1] = adversary;

		if(Application.isEditor && SingletonMonobehavior<AssetBundleManager>.Instance == null)
		{
			SingletonMonobehavior<AssetBundleManager>.CreateInstance();
		}
	}

	void OnApplicationWillExit () {
		Pause();
	}

	void OnApplicationResume() {
		Resume();
	}

	/// <summary>
	/// The strategy-AI and constant tables are loaded from CSV before Init receives the battle.
	/// Challenge mode is interactive, and in tutorial mode time stays frozen until
	/// OnTutorialCompleted. Betting mode runs non-interactive, always advances time and never shows
	/// the combat tutorial.
	/// </summary>
	void Play(SimulationConfig config) {		
		_battle = config.currentChallenge.CurrentBattle;
		_simMode = config.mode;

		_battleLogic.strategyAI.FromCSV(Singleton<GameDatabase>.Instance.LoadText("CombatRules/StrategyAI", ".txt"));
		_battleLogic.consts.FromCSV(Singleton<GameDatabase>.Instance.LoadText("CombatRules/Params", ".txt"));
		_battleLogic.Init (_battle, _battle.generator);
		_battleLogic.tutorialMode = config.tutorialMode;

		if(config.mode == SimulationConfig.SimulationMode.ChallengeMode){
			_battleLogic.interactiveSim = true;
			_battleLogic.bettingMode = false;
			_showTutorial = config.showCombatTutor;
			_battleLogic.canAdvanceTime = !config.tutorialMode;
		} else {
			_battleLogic.bettingMode = true;
			_battleLogic.interactiveSim = false;
			_battleLogic.canAdvanceTime = true;
			_showTutorial = false;
		}

		player.sim = this;
		adversary.sim = this;
		// The player controller always drives fighter1 and the adversary fighter2, so fighter1 is
		// the one checked for KO-restore offers.
		player.Initialize (_battle.fighter1);
		adversary.Initialize (_battle.fighter2);

		eventSkin.Load (Singleton<GameDatabase>.Instance.LoadText ("Misc/HudEventsSkin", ".txt"));

		hud.InitBattle (_battle, this);
		
		PlayMusic ();
		// START_INTRO is handled on the next Update, which plays the intro and moves straight on
		// to INTRO.
		ChangeState (InternalState.START_INTRO);
	}

	void OnDestroy () {
	}

	#endregion

	#region Simulation

	void EnterIntro() {
		hud.StartIntro();
		intro.PlayIntro();
	}

	/// <summary>
	/// Fades the scene out, disables the skip button's collider and stops simulation time.
	/// OnTutorialCompleted undoes all three.
	/// </summary>
	void ShowTutorial(){
		sceneFader.ExitScene(0.2f,0.5f);
		hud.skipBtn.GetComponent<Collider>().enabled = false;
		_battleLogic.canAdvanceTime = false;
		boxingTutorial.StartTutorial ();
	}

	public void OnTutorialCompleted(){
		hud.skipBtn.GetComponent<Collider>().enabled = true;
		sceneFader.EnterScene (0.25f,1f);
		// The player's attack count is set back to zero before simulation time resumes.
		_battleLogic.GetFighter(0).numAttacks = 0;
		_battleLogic.canAdvanceTime = true;
	}

	/// <summary>
	/// Fades in and reaches ROUND_START through CHANGE_SCENE, so PreparteNewRound runs only after
	/// the fade ends.
	/// </summary>
	public void StartTutorialMatch(){
		sceneFader.EnterScene (0.5f,1f);
		FadeToState (InternalState.ROUND_START);
	}

	float GetFrameTime() {
		return Time.deltaTime;
	}

	void Update() {
		UpdateTimers ();
		// Timers run first, so the state handlers already see this frame's simulation time and
		// remaining wait.
		UpdateInternalState ();
	}

	void UpdateTimers() {
		// Battle time advances only in the fighting states, and _simulationTime mirrors it for
		// simCountdown.
		switch (_internalState) {
		case InternalState.ROUND_SIM:
		case InternalState.KNOCKOUT_SCENE:
		case InternalState.FIGHT_SCENE:
			_battleLogic.AdvanceTime (GetFrameTime());
			_simulationTime = _battleLogic.simTime;
			break;
		}

		// The wait counts down in every state using scaled delta time, so slow motion and pause
		// stretch it. It can overshoot below zero, which the <= 0 checks accept.
		if (_waitForSeconds > 0f) 
		{
			_waitForSeconds -= GetFrameTime();
		}

		if (!_battleLogic.simPaused && Time.timeScale < 1f) {
			Time.timeScale = Mixamo.Util.CrossFadeUp (Time.timeScale, slowMoUpTime);
		}
	}
		 
	/// <summary>
	/// Called every frame while a state waits. The switch happens on the first frame the wait has
	/// run out.
	/// </summary>
	void ChangeStateOnTimer(InternalState state) {
		if (_waitForSeconds <= 0.0f) {
			ChangeState(state);
		}
	}
	void FadeOutStateOnTimer(InternalState state, float fadeTime) {
		if (_waitForSeconds <= 0.0f) {
			ChangeState (state);
		}
	}
	/// <summary>
	/// Once the wait ends, it fades the scene in and reaches the target state through CHANGE_SCENE.
	/// </summary>
	void FadeInStateOnTimer(InternalState state) {
		if (_waitForSeconds <= 0.0f) {
			sceneFader.EnterScene(0.0F, 1.0f);
			FadeToState(state);
		}        
	}
	/// <summary>
	/// CHANGE_SCENE holds until the fader reports it has finished, then enters the stored target
	/// state and clears it.
	/// </summary>
	void UpdateFadeScene() {
		if (!sceneFader.IsFading) {
			ChangeState(_nextState);
			_nextState = InternalState.NONE;
		}        
	}

	/// <summary>
	/// Entry actions run only on a real change, so calling it again with the current state does
	/// nothing. States with no case here are simply recorded.
	/// </summary>
	void ChangeState(InternalState state) {
		if (_internalState != state) {
			_internalState = state;
			switch (_internalState) {
			case InternalState.MATCH_START: MatchStart (); break;
			case InternalState.SHOW_TUTORIAL: ShowTutorial (); break;
			case InternalState.ROUND_START: PreparteNewRound (); break;
			case InternalState.KNOCKOUT_SCENE: EnterKoScene (); break;
			case InternalState.MATCH_END: EndMatch(); break;
			case InternalState.END_ROUND_RECOVERY: EndRoundRecovery(); break;
			}
		}
	}

	/// <summary>
	/// INTRO and SHOW_TUTORIAL have no per-frame handler. They wait for OnIntroCompleted or
	/// StartTutorialMatch. START_INTRO runs EnterIntro once because it leaves the state
	/// immediately.
	/// </summary>
	void UpdateInternalState() {
		switch (_internalState) {
		case InternalState.START_INTRO: EnterIntro(); ChangeState (InternalState.INTRO); break;
		case InternalState.CHANGE_SCENE: UpdateFadeScene(); break;
		case InternalState.ROUND_SIM: UpdateRound(); break;
		case InternalState.MATCH_START: ChangeStateOnTimer(InternalState.ROUND_START); break;
		case InternalState.ROUND_START: UpdateRoundStart(); break;
		case InternalState.ROUND_END: UpdateRoundEnd(); break;
		case InternalState.END_ROUND_RECOVERY: UpdateEndRoundRecovery(); break;
		case InternalState.KNOCKOUT_SCENE: UpdateKoScene(); break;
		case InternalState.KNOCKOUT: UpdateKnockout(); break;
		case InternalState.MATCH_END: UpdateWinnerScene(); break;
		case InternalState.EXIT: CompleteChallengeMatch (); break;
		}
	}

	/// <summary>
	/// Runs after the 1.5-second wait set by PreparteNewRound. It rings the bell, sets both boxers
	/// moving and starts the round simulation.
	/// </summary>
	void UpdateRoundStart() {
		if (_waitForSeconds <= 0.0f) {
			speaker.RoundBell ();
			_fighters [0].DoMove ();
			_fighters [1].DoMove ();
			ChangeState (InternalState.ROUND_SIM);
		}
	}
	/// <summary>
	/// With NUM_ROUNDS at 3, rounds 1 and 2 lead to the recovery break and round 3 leads to the
	/// match end.
	/// </summary>
	void UpdateRoundEnd() {
		if (_waitForSeconds <= 0.0f) {
			if (_battleLogic.round < _battleLogic.consts.NUM_ROUNDS) {
				ChangeState (InternalState.END_ROUND_RECOVERY);
			} else {
				ChangeState (InternalState.MATCH_END);
			}
		}
	}

	/// <summary>
	/// Puts the boxers back at their centre marks after a knockout recovery and restores the
	/// strategy camera.
	/// </summary>
	private void ResetToCenter() {
		_fighters [0].SetPosition (playerCenterTransform);
		_fighters [1].SetPosition (adversaryCenterTransform);
		_fighters [0].DoMove ();
		_fighters [1].DoMove ();
		cameraMng.ActivateStrategyCamera ();
		sceneFader.EnterScene (0f, 1f);
		_resetToCenter = false;
	}

	/// <summary>
	/// Nothing happens until the match and the round have started and the sim is unpaused.
	/// </summary>
	void UpdateRound() {
		if(!_battleLogic.simStarted){
			return;
		}
		if(!_battleLogic.roundStarted || _battleLogic.simPaused){
			return;
		}

		if (_resetToCenter) {
			ResetToCenter();
		}

		// A knockout found by the logic waits until the downed controller reports IsKnockout, so
		// the fade starts after the fall. A round ends only when no knockout is pending and both
		// boxers are ready.
		if (_battleLogic.fighterKO != null && _fighters [_battleLogic.fighterKO.index].IsKnockout) {
			sceneFader.ExitScene (1f, 1f);
			FadeToState(InternalState.KNOCKOUT_SCENE);
		} else if (_battleLogic.CheckRoundCompleted() && !_battleLogic.ko && _battleLogic.fighterKO == null 
		           && _fighters[0].IsReady() && _fighters[1].IsReady()) 
		{
			EndRound();
		}
	}

	//Calcula el porcentaje de reducción o adición del daño de un ataque según las estadísticas del fighter que golpea y el que bloquea.
	public int DamageRatio(BoxerGameController attackFighter, BoxerGameController defenseFighter, int damage){
		int maxAttack	= attackFighter.fighterModel.damageInfo.maxAttack;
		int minAttack	= attackFighter.fighterModel.damageInfo.minAttack;
		int maxDefense	= defenseFighter.fighterModel.damageInfo.maxDefense;

		int daMax = maxAttack;
		if(daMax < 0){ daMax = 1; }

		// Subtracting the defender's maxDefense lowers the floor. A negative result becomes 1,
		// while 0 stays 0.
		int daMin = minAttack - maxDefense;
		if(daMin < 0){ daMin = 1; }

		// Equal bounds return 0, which also keeps the division below from dividing by zero.
		if(daMin == daMax){
			return 0;
		}

		// Maps damage linearly onto the range from the floor to maxAttack, with integer
		// truncation. For example, minAttack 20, maxDefense 5 and maxAttack 50 give a range of 15
		// to 50, and damage 32 gives 1700 / 35 = 48. Values outside the range fall below 0 or
		// above 100.
		int daCalc			= (damage - daMin) * 100;
		int daCalcDenom		= daMax - daMin;
		int ret				= daCalc / daCalcDenom;	

		return ret;
	}

	/// <summary>
	/// Buckets the ratio into 0 to 4 for the HUD, using the skin thresholds: weakest and weak are
	/// inclusive, strong and strongest exclusive. With thresholds 20/40/60/80 and a ratio of 48,
	/// the result is 2.
	/// </summary>
	private int ClassifyDamageForAttack(BoxerGameController attackFighter, BoxerGameController defenseFighter, int damage){
		int percent	= DamageRatio(attackFighter, defenseFighter, damage);
		if(percent <= eventSkin.weakest){
			return 0;
		}else if(percent <= eventSkin.weak){
			return 1;
		}else if(percent < eventSkin.strong){
			return 2;
		}else if(percent < eventSkin.strongest){
			return 3;
		}
		return 4;
	}

	/// <summary>
	/// Same buckets reversed, so a weak hit on the player counts as a strong defence. A ratio at or
	/// below weakest gives 4.
	/// </summary>
	private int ClassifyDamageForDefense(BoxerGameController attackFighter, BoxerGameController defenseFighter, int damage){
		int percent	= DamageRatio(attackFighter, defenseFighter, damage);
		if(percent <= eventSkin.weakest){
			return 4;
		}else if(percent <= eventSkin.weak){
			return 3;
		}else if(percent < eventSkin.strong){
			return 2;
		}else if(percent < eventSkin.strongest){
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// When the player attacks, the HUD shows an attack rating. When the adversary attacks, it
	/// shows the player's defence rating. Both cases drain the defender's energy bar.
	/// </summary>
	void NotifyDamage (BoxerGameController attackFighter, BoxerGameController defenseFighter, int damage) {		
		if(attackFighter.fighterModel.index == 0){
			int typeDamage = ClassifyDamageForAttack(attackFighter, defenseFighter, damage);
			hud.events.OnBoxerAttack(attackFighter.fighterModel, attackFighter.attackData, damage, typeDamage);
			hud.events.EnergyBarDamage(defenseFighter.fighterModel, damage);
		}else{
			int defense = ClassifyDamageForDefense(attackFighter, defenseFighter, damage);
			hud.events.OnBoxerDefense(defenseFighter.fighterModel, defenseFighter.defenseData, damage, defense);
			hud.events.EnergyBarDamage(defenseFighter.fighterModel, damage);
		}

		// Flashes the stats that shaped the hit on each side. Super and critical effects flash
		// only when they applied.
		hud.FlashStat (_battleLogic.GetDerivateStatPrimary("DamageBaseMax"), attackFighter.fighterModel.index);
		if(attackFighter.attackData.superAttack.bonus > 0){
			hud.FlashStat (_battleLogic.GetDerivateStatPrimary("SuperAttack"), attackFighter.fighterModel.index);
		}
		hud.FlashStat (_battleLogic.GetDerivateStatPrimary("GuardingBase"), defenseFighter.fighterModel.index);
		if(defenseFighter.defenseData.superDefense.bonus > 0){
			hud.FlashStat (_battleLogic.GetDerivateStatPrimary("SuperDefense"), defenseFighter.fighterModel.index);
		}
		// A non-negative critical item slot means an item took part, so the HUD consumes that
		// slot.
		if(attackFighter.attackData.critical.itemSlot >= 0){
			hud.UseItem(attackFighter.fighterModel.index, attackFighter.attackData.critical.itemSlot);
		}
	}

	void NotifyDodged (Fighter fighter) {
		hud.events.OnDodge(fighter);
		hud.FlashStat (_battleLogic.GetDerivateStatPrimary("Dodge"), fighter.index);
	}

	void NotifyMissed (Fighter fighter) {
		hud.events.OnMissed(fighter);
	}

	/// <summary>
	/// Announces a knockout recovery and flashes the stats involved. It consumes the HUD item slot
	/// when an item gave the recovery.
	/// </summary>
	void NotifyRecovery (Fighter fighter, KORecoveryEvent koRecovery) {
		hud.SendMessage("KnockoutRecovery");
		hud.events.OnBoxerRecovery(fighter, koRecovery.hpRestored);
		hud.FlashStat (_battleLogic.GetDerivateStatPrimary("KoRecovery"), fighter.index);
		hud.FlashStat (_battleLogic.GetDerivateStatPrimary("HpRecoveryAfterKO"), fighter.index);
		if(koRecovery.itemSlot >= 0){
			hud.UseItem(fighter.index, koRecovery.itemSlot);
		}
	}

	/// <summary>
	/// A fighter down with no HP left is a knockout. Otherwise the fall came from a critical hit,
	/// which is credited to the opponent.
	/// </summary>
	void NotifyToTheMat(Fighter fighter){
		if(fighter.hp.current <= 0){
			hud.events.OnBoxerKO();
		} else {
			hud.events.OnCriticalHit();
			Fighter attackFighter = _battle.GetFighter(fighter.index ^ 1);
			hud.FlashStat(_battleLogic.GetDerivateStatPrimary("DamageBaseMax"), attackFighter.index);
			hud.FlashStat(_battleLogic.GetDerivateStatPrimary("CriticalHit"), attackFighter.index);
		}
	}

	void NotifyUseRestoreItem (UseItemEvent ev) {
		// ya se actualizo la Fighter, falta actualizar el Fighter UI
		int itemSlot = _battle.GetFighter(ev.fighter.index).ItemSlot(ev.itemId);
		// The fighter's data has already been updated. The HUD slot is consumed only when UseItem
		// succeeds, while the item event is shown either way.
		if(_battle.GetFighter(ev.fighter.index).UseItem(itemSlot)){
			hud.UseItem(ev.fighter.index, itemSlot);
		}

		hud.events.OnUseItem(ev);
	}

	void NotifyEndRoundRestore (RestoreEvent ev) {
		hud.events.OnRestoreEndRound(ev);
	}

	/// <summary>
	/// A restore of zero or less shows nothing.
	/// </summary>
	public void NotifyHpRestore (Fighter fighter, int hpRestored){
		if(hpRestored > 0){
			hud.events.OnRestoreHp(fighter, hpRestored);
			hud.FlashStat (_battleLogic.GetDerivateStatPrimary("HpRecovery"), fighter.index);
		}
	}

	/// <summary>
	/// Triggers slow motion and the crowd reaction, unless the match is being finished by a skip.
	/// </summary>
	public void OnBoxerDodge(Fighter defenseFighter) {
		if(!_battleLogic.skipped){
			Time.timeScale = slowMoValue;

			crowd.OnHitEvent( defenseFighter.index == 0 );
			NotifyDodged(defenseFighter);
		}
	}

	/// <summary>
	/// Scores an animated hit through DamageAndKo, which also sets koHit. Camera shake takes the
	/// first matching case: a knockout hit shakes at 100, a super attack at twice the damage, and a
	/// super defence or any other damage at the damage value. Only the first three cases rouse the
	/// crowd.
	/// </summary>
	public void OnBoxerHit(BoxerGameController attackController, BoxerGameController defenseController) {
		if(_battleLogic.skipped) { return; }

		DefenseData defense		= defenseController.defenseData;
		AttackData attack		= attackController.attackData;
		Fighter defenseFighter	= defenseController.fighterModel;
		
		int damage = _battleLogic.DamageAndKo( defenseFighter, attack, defense );

		if(_battleLogic.koHit) {
			crowd.OnHitEvent( defenseFighter.index == 0 );
			cameraMng.strategyCamera.Shake(100);
		}
		else if( attackController.attackData.superAttack.bonus > 0 ) {
			crowd.OnHitEvent( defenseFighter.index == 0 );
			cameraMng.strategyCamera.Shake(damage * 2);
		}
		else if( defenseController.defenseData.superDefense.bonus > 0 ){
			crowd.OnHitEvent( defenseFighter.index == 0 );
			cameraMng.strategyCamera.Shake(damage);
		}
		else if( damage > 0 ){
			cameraMng.strategyCamera.Shake(damage);
		}

		// Damage feedback and the hit reaction play only for a landed hit that did damage. A miss
		// only posts the missed event.
		if(!attack.missed) {
			if(damage > 0) {
				NotifyDamage(attackController, defenseController, damage);
				defenseController.HitReaction (attack.type, damage, _battleLogic.koHit);
			}
		} else {
			NotifyMissed(attackController.fighterModel);
		}
	}

	/// <summary>
	/// Sets up the knockout presentation. The state switch itself happens in UpdateRound once the
	/// boxer is down.
	/// </summary>
	public void OnBoxerKO(BoxerGameController defenseController) {		
		crowd.Surprise();
		ringFlashes.SetKOFrequency();
		cameraMng.strategyCamera.SetKoTarget (defenseController);
	}

	public void OnBoxerKORecovered(Fighter fighter, KORecoveryEvent koRecovery) {
		if (fighter.index == 0) {
			crowd.Cheer ();
		} else {
			crowd.Booo();
		}

		// finish knockout (count and recovery..)
		ringFlashes.SetKOFrequency();
		// The two-second grace period starts UpdateKORecovery's countdown back to the fight.
		// Clearing fighterKO, koHit and ko lets UpdateRound resume normal round checks.
		_extraKoCount = 2.0f;
		_battleLogic.fighterKO = null;
		_battleLogic.koHit = false;
		_battleLogic.ko = false;

		// notify
		NotifyRecovery (fighter, koRecovery);
	}

	// effects
	void PlayMusic() {
		// Music plays only when a JukeBox exists, but the crowd ambience always starts.
		if(JukeBox.Get()) JukeBox.Get().PlayMusic (inGameMusic, false);
		crowd.Ambience();
	}

	void FadeMusic() {
		if(JukeBox.Get()) JukeBox.Get().FadeOutMusic (true);
		crowd.Stop();
	}

	// transitions
	void OnIntroCompleted() {
		ChangeState (InternalState.MATCH_START);
	}
	
	/// <summary>
	/// Starts the battle logic and waits half a second before the first round. With the tutorial
	/// enabled it moves on at once to SHOW_TUTORIAL, and the tutorial path reaches ROUND_START
	/// itself.
	/// </summary>
	void MatchStart() {
		_battleLogic.simPaused = false;
		_battleLogic.simStarted = true;

		hud.MatchStart ();
		waitForSeconds = 0.5f;
		cameraMng.ActivateCamera ("CameraFarRound");
		cameraMng.GetCamera().transform.GetChild(0).gameObject.SetActive(true);

		if(_showTutorial){ ChangeState(InternalState.SHOW_TUTORIAL); }
	}

	/// <summary>
	/// Starts a new round in the logic, resets the clock and places the boxers at the centre. The
	/// 1.5-second wait holds the bell in UpdateRoundStart.
	/// </summary>
	void PreparteNewRound() {
		_battleLogic.InitNewRound();
		_simulationTime = 0f;
		waitForSeconds = 1.5f;

		player.SetPosition (playerCenterTransform);
		adversary.SetPosition (adversaryCenterTransform);
		player.RoundStart();
		adversary.RoundStart();
		hud.RoundStart(_battleLogic.round);

		sceneFader.EnterScene(0f, 1f);
		cameraMng.ActivateStrategyCamera();
		ringFlashes.SetNormalFrequency ();

		// Prefetches the same ad tag that EndRoundRecovery checks before offering the free KO
		// restore.
		AdsManager.Prefetch("1bcd1fb7");
    }

	/// <summary>
	/// Pins the clock at full time and sends the boxers to their corners. The wait is 1 second
	/// between rounds and 2 after the last one. It keeps counting during the fade, so ROUND_END
	/// only waits out what remains.
	/// </summary>
	void EndRound() {
		_simulationTime = _battleLogic.consts.ROUND_TIME;
		_battleLogic.EndRound ();
		player.SetPosition ( playerCornerTransform);
		adversary.SetPosition ( adversaryCornerTransform);
		player.RoundEnd ();
		adversary.RoundEnd ();
		cameraMng.ActivateCamera ("CameraFarRound");
		hud.SendMessage("RoundEnd", _battleLogic.round);

		if (_battleLogic.round < _battleLogic.consts.NUM_ROUNDS) {
			waitForSeconds = 1.0f;
		} else {
			waitForSeconds = 2.0f;
		}
		sceneFader.EnterScene (0f, 1f);
		FadeToState(InternalState.ROUND_END);
	}

	/// <summary>
	/// Leaves EXIT first, so this runs once per entry. Time is frozen while the results command is
	/// in flight, and the command's completion callback restores it in ShowMatchResults.
	/// </summary>
	void CompleteChallengeMatch () {
		ChangeState (InternalState.NONE);

		if(_completed){
			Debug.LogWarning("Completing Challenge (already completed)");
			return;
		}

		_battleLogic.simPaused = true;
		Time.timeScale = 0.0F;

		var results = _battle.results.ToJSON();
		var json = BC_Json.op.Serialize(results);

		ChallengeCommand cmd;
		// In betting mode the BettingManager receives the result dictionary, together with whether
		// the match ended by the second skip.
		if(_simMode == SimulationConfig.SimulationMode.BettingMode){
			cmd = new BettingSetResults(json);
			cmd.OnComplete += (obj) => {
				Singleton<BettingManager>.Instance.OnBetResults(obj.Result as Dictionary<string,object>, _battle.results.skip2);
				ShowMatchResults();
			};
		} else {
			// In challenge mode the results are added to the local challenge before they are sent
			// with its ids and current match.
			_battle.challenge.AddMatchResults(_battle.results);

			cmd = new ChallengeSetResults(_battle.challenge.ChallengeId,
		                              				_battle.challenge.Player.id,
		                              				_battle.challenge.CurrentMatch,
		                              				json);
			cmd.OnComplete += (obj) => {
				ShowMatchResults();
			};	
		}
		
		cmd.Send();
		_completed = true;
	}

	/// <summary>
	/// Stops the music, hides both boxers and asks the GameManager to unload the simulation scene.
	/// </summary>
	private void ShowMatchResults() {
		FadeMusic();
		Time.timeScale = 1.0f;
		_fighters [0].gameObject.SetActive (false);
		_fighters [1].gameObject.SetActive (false);
		if(GameManager.Instance != null){
			GameManager.Instance.UnloadLoadSimulation();
		}
	}

	InternalState _nextState = InternalState.NONE;
	/// <summary>
	/// Switches to CHANGE_SCENE first and then stores the target. A call made while already in
	/// CHANGE_SCENE only replaces the target.
	/// </summary>
	void FadeToState(InternalState state) {
		ChangeState (InternalState.CHANGE_SCENE);
		_nextState = state;
	}

	/// <summary>
	/// Resets the referee count. _extraKoCount at -1 keeps UpdateKORecovery idle until
	/// OnBoxerKORecovered starts the grace period. A fighter that can still get up begins its
	/// recovery animation with its own recoveryTime.
	/// </summary>
	void EnterKoScene () {
		_koCount = 0f;
		_koCounter = 0;
		_extraKoCount = -1f;
		float recoveryTime = GetBoxer(_battleLogic.fighterKO.index).defenseData.koRecovery.recoveryTime;
		hud.SendMessage ("StartKnockoutCount");
		BoxerGameController defenseController = _fighters [_battleLogic.fighterKO.index];
		BoxerGameController attackController = _fighters [_battleLogic.fighterKO.index ^ 1];
		if(!_battleLogic.ko){ defenseController.DoRecovery (recoveryTime); }
		// The attacker goes to whichever corner is farther from the downed boxer, and a tie sends
		// it to the adversary's corner. Squared distances keep the same ordering without a square
		// root.
		float distP0 = (playerCornerTransform.localPosition - defenseController.transform.localPosition).sqrMagnitude;
		float distP1 = (adversaryCornerTransform.localPosition - defenseController.transform.localPosition).sqrMagnitude;
		if(distP0 > distP1){
			attackController.SetPosition (playerCornerTransform);
		} else {
			attackController.SetPosition (adversaryCornerTransform);
		}
		attackController.SetIdle ();
		ringFlashes.SetNormalFrequency ();
		cameraMng.ActivateKnockoutCamera (defenseController);

		sceneFader.EnterScene(0f, 1f);
		NotifyToTheMat (_battleLogic.fighterKO);
	}

	/// <summary>
	/// A final knockout counts up to MAX_COUNT and ends the match after 10.5 seconds, then waits 2
	/// seconds in KNOCKOUT.
	/// </summary>
	void UpdateKO() {
		RefereeCount(_battleLogic.consts.MAX_COUNT);
		if(_koCount >= 10.5f) {
			_battleLogic.EndRound ();
			hud.SendMessage ("Knockout");
			waitForSeconds = 2f;
			crowd.Surprise();
			ChangeState (InternalState.KNOCKOUT);
		}
	}

	/// <summary>
	/// A recovering fighter's count stops one number short of MAX_COUNT. Once the grace period
	/// ends, the fight fades back into ROUND_SIM with a reset to centre, or EndRound runs if the
	/// round time has already run out.
	/// </summary>
	void UpdateKORecovery() {
		RefereeCount(_battleLogic.consts.MAX_COUNT - 1);
		if (_extraKoCount > 0f) {
			_extraKoCount -= GetFrameTime();
			if(_extraKoCount <= 0f) {
				ringFlashes.SetNormalFrequency();
				if (!_battleLogic.CheckRoundCompleted()) {
					_resetToCenter = true;
					sceneFader.ExitScene (0f, 1f);
					FadeToState (InternalState.ROUND_SIM);
				} else {
					EndRound ();
				}
			}
		}
	}

	/// <summary>
	/// _koCount holds scaled seconds since the knockout scene began, and both branches derive the
	/// referee count from it.
	/// </summary>
	void UpdateKoScene() {
		_koCount += GetFrameTime();		
		if (_battleLogic.ko) {
			UpdateKO();
		} else {
			UpdateKORecovery();
		}
	}

	/// <summary>
	/// Announces each new whole second once, up to maxValue. For example, with _koCount at 3.7 and
	/// _koCounter at 2, it says 3 and stores it. Later frames at 3.x say nothing.
	/// </summary>
	void RefereeCount(int maxValue) {
		int c = Mathf.FloorToInt (_koCount);
		if (c <= maxValue) {
			if(_koCounter < c) {
				_koCounter = c;
				speaker.CountNo(c);
			}
		} 
	}

	void UpdateKnockout() {
		ChangeStateOnTimer(InternalState.MATCH_END);
	}

	/// <summary>
	/// Applies end-of-round HP recovery to both fighters, which queues events. In challenge mode
	/// the player is offered their first own KO-restore item, or else the free product if it is
	/// allowed and an ad can be shown. The offer appears only when the player's HP percentage is at
	/// or below the item's trigger.
	/// </summary>
	void EndRoundRecovery () {
		_battleLogic.HpRecoveryEndRound (_battle.fighter2, _events);
		_battleLogic.HpRecoveryEndRound (_battle.fighter1, _events);
		if(_simMode == SimulationConfig.SimulationMode.ChallengeMode){
			ShopProductProxy freeProduct = Singleton<GameDatabase>.Instance.ShopDB.GetFreeKoRecharge(_battle.fighter1.Weight);
			ShopItem item = null;
			_recoveryGUIShown = false;
			if(_battle.fighter1.koRestoreItems != null && _battle.fighter1.koRestoreItems.Count > 0){ item = _battle.fighter1.koRestoreItems[0]; }
			else if(freeProduct != null && _battleLogic.CanUseFreeKoRestore && AdsManager.CanShowTag("1bcd1fb7")){ item = freeProduct.Details; }
			if(item != null && _battle.fighter1.hp.percentace <= item.actions[0].descriptor.trigger) {
				// The second argument is true when the offer is the free product, meaning the
				// player owns no restore items.
				hud.ShowRecoveryGUI(item, _battle.fighter1.koRestoreItems == null || _battle.fighter1.koRestoreItems.Count == 0);
				_recoveryGUIShown = true;
			} else {
				waitForSeconds = 1f;			
			} 
		} else {
			waitForSeconds = 1f;						
		}
	}

	/// <summary>
	/// Shows one queued event per frame and resets the one-second wait each time, so the next round
	/// starts a second after the last event. It also waits while the recovery offer is open.
	/// </summary>
	void UpdateEndRoundRecovery() {
		// Process event messages
		if(_events.Count > 0) {
			SimAction ev = _events[0];
			_events.RemoveAt(0);
			if(ev.GetType() == typeof(UseItemEvent)) {
				UseItemEvent useEv = ev as UseItemEvent;
				_fighters[useEv.fighter.index].UpdateHitPoints();
				_waitForSeconds = 1f;
				NotifyUseRestoreItem(useEv);
			} else {
				// Any event that is not a UseItemEvent is handled as a RestoreEvent.
				RestoreEvent restoreEv = ev as RestoreEvent;
				_fighters[restoreEv.fighter.index].UpdateHitPoints();
				_waitForSeconds = 1f;
				NotifyEndRoundRestore(restoreEv);
			}
		} else if (!_recoveryGUIShown) {
			ChangeStateOnTimer(InternalState.ROUND_START);
		}
	}

	/// <summary>
	/// Computes the results, moves the boxers to their celebration marks and plays winner and loser
	/// animations, where winner 0 is the player. _sceneFading lets UpdateWinnerScene announce the
	/// result once the fade ends.
	/// </summary>
	void EndMatch () {
		_battleLogic.ComputeMatchResults();
		hud.SendMessage("MatchEnd", SendMessageOptions.DontRequireReceiver);
		player.SetPosition (playerCelebration);
		adversary.SetPosition (adversaryCelebration);
		if (_battle.results.winner == 0) {
			player.SetWinningAnimation ();
			adversary.SetLoserAnimation ();
		} else {
			adversary.SetWinningAnimation ();
			player.SetLoserAnimation ();
		}
		sceneFader.EnterScene (0f, 1f);
		_sceneFading = true;

		speaker.EndMatchBell ();
		cameraMng.ActivateCamera ("CameraCelebration");
		ringFlashes.SetIntroFrequency();
		ringFlashes.Play(); 
	}

	/// <summary>
	/// The win or loss call happens on the first frame the fader stops, and only once because
	/// _sceneFading stays false afterwards. The match leaves for EXIT once both animators report
	/// layer 0 finished.
	/// </summary>
	void UpdateWinnerScene () {
		if (_sceneFading) {
			_sceneFading = sceneFader.IsFading;
			if (!_sceneFading) {
				_sceneFading = false;
				if (_battle.Won ()) {
					speaker.YouWin ();
					crowd.Cheer ();
				} else {
					speaker.YouLose ();
					crowd.Booo();
				}
			}
		}
		if (player.animator.IsAnimFinished(0)
		    && adversary.animator.IsAnimFinished(0)) {
			ChangeState (InternalState.EXIT);
		}
	}

	#endregion

	#region Simulation

	/// <summary>
	/// Returns the time until this fighter's next attack. An instant attack costs 0. Inside a
	/// sequence it uses the sequence timing. Otherwise it starts a new sequence of random length,
	/// and the time comes from moving the boxers.
	/// </summary>
	float Sim_AttackTime(Fighter fa, Fighter fb, BoxingRules.AIParams faAI) {
		float t;
		int instantAttackProb = faAI.InstantProb(fa.numAttacks, fb.numAttacks);
		if(instantAttackProb > 100 || _battleLogic.D100() < instantAttackProb){
			fa.numInstantAttacks++;
			t = 0;
		} else {
			if(fa.attackInSequence > 0){
				t = _battleLogic.SequenceAttackTime(fa);
			} else {
				fa.attackInSequence = _battleLogic.Rng.Range(faAI.AI_MIN_ATT_SEQ, faAI.AI_MAX_ATT_SEQ);
				t = _battleLogic.MoveBoxers(fa, fb);
			}
		}		
		return t;
	}

	/// <summary>
	/// A coin flip picks which fighter is evaluated first, and that fighter wins ties. Both times
	/// are computed, the clock advances by the smaller one, and that fighter attacks. For example,
	/// with t0 at 0.8 and t1 at 0.5, time advances by 0.5 and the second fighter attacks.
	/// </summary>
	int Sim_ChooseFighterInAttack() {
		int index = 0;
		if(_battleLogic.D100() < 50) {
			index = 0;
		} else {
			index = 1;
		}
		Fighter fa = _battleLogic.GetFighter(index);
		Fighter fb = _battleLogic.GetFighter(index ^ 1);
		BoxingRules.AIParams faAI = _battleLogic.strategyAI.GetAIParams(fa.level);
		BoxingRules.AIParams fbAI = _battleLogic.strategyAI.GetAIParams(fb.level);
		float t0 = Sim_AttackTime(fa, fb, faAI);
		float t1 = Sim_AttackTime(fb, fa, fbAI);
		if(t1 < t0) {
			_battleLogic.AdvanceTime(t1);
			return fb.index;
		} else {
			_battleLogic.AdvanceTime(t0);
			return fa.index;
		}
	}

	/// <summary>
	/// Plays exchanges until the round time is reached or a final knockout happens. Each exchange
	/// picks an attacker, an AI attack and, unless the defence misses, an AI defence, then scores
	/// it with DamageAndKo.
	/// </summary>
	void Sim_Round() {
		while (_battleLogic.simTime < _battleLogic.consts.ROUND_TIME && !_battleLogic.ko) {
			int attackIndex	= Sim_ChooseFighterInAttack();
			int defenseIndex	= attackIndex ^ 1;
			Fighter attackFighter = _battleLogic.GetFighter(attackIndex);
			Fighter defenseFighter = _battleLogic.GetFighter(defenseIndex);
			if(attackFighter.attackInSequence > 0){
				attackFighter.attackInSequence--;
			}
			_battleLogic.SelectRandomAIAttack(attackFighter, defenseFighter);
			_battleLogic.StartNewAttack(attackFighter.attackData, attackFighter);
			// failure on defense
			int missDefProb = defenseFighter.missDefProb;
			// A missDefProb of 100 or more always leaves the defender without a defence.
			if(missDefProb >= 100 || _battleLogic.D100() <= missDefProb){
				defenseFighter.defense = BoxingRules.Strategy.None;
			} else {
				_battleLogic.SelectRandomAIDefense(defenseFighter, attackFighter);
				_battleLogic.StartNewDefense(defenseFighter.defenseData, defenseFighter);
			}

			// #ko hit
			_battleLogic.DamageAndKo(defenseFighter, attackFighter.attackData, defenseFighter.defenseData);
			
			// recovery
			_battleLogic.RestoreKo(attackFighter);
			_battleLogic.RestoreEnergyInAttack(attackFighter);

			// After a knockdown the defender regains HP from its KO recovery. Otherwise both sides
			// take their normal restores.
			if(!_battleLogic.ko) {
				if(_battleLogic.koHit) {
					_battleLogic.HpRecoveryAfterKO(defenseFighter, defenseFighter.defenseData.koRecovery.hpRestored);
				} else {
					// we dont use gameplay effects, we recover from damage..
					_battleLogic.RestoreKo(defenseFighter);
					_battleLogic.RestoreEnergyInDefense(defenseFighter);
				}
			}
			// Clearing both data sets keeps the next exchange from reusing this one's attack and
			// defence.
			attackFighter.attackData.Reset();
			defenseFighter.defenseData.Reset();
		}
	}

	/// <summary>
	/// Finishes what was in flight when the match was skipped. An attack still animating is scored
	/// if its hit was not computed yet, and the player is checked first. A pending knockdown
	/// recovery moves the clock forward by the recovery time, less the count already elapsed in the
	/// knockout scene.
	/// </summary>
	void CompletePendingActions () {
		int index;
		if(_fighters[0].IsAttacking()){
			index = 0;
		} else if(_fighters[1].IsAttacking()){
			index = 1;
		} else {
			index = -1;
		}
		if(index >= 0){ // complete attack
			if(!_fighters[index].attackData.hitComputed){
				_battleLogic.DamageAndKo( _fighters[index ^ 1].fighterModel, _fighters[index].attackData, _fighters[index ^ 1].defenseData );
			}
			_battleLogic.RestoreKo(_fighters[index].fighterModel);
			_battleLogic.RestoreEnergyInAttack(_fighters[index].fighterModel);
			if(!_battleLogic.koHit){
				_battleLogic.RestoreKo(_fighters[index ^ 1].fighterModel);
				_battleLogic.RestoreEnergyInAttack(_fighters[index ^ 1].fighterModel);
			}
		}
		if(_battleLogic.koHit && !_battleLogic.ko) { // complete ko through
			if(_internalState == InternalState.KNOCKOUT_SCENE) {
				float recoveryTime = _battleLogic.fighterKO.defenseData.koRecovery.recoveryTime - _koCount;
				_battleLogic.AdvanceTime(recoveryTime);
			} else {
				_battleLogic.AdvanceTime(_battleLogic.fighterKO.defenseData.koRecovery.recoveryTime);
			}
		}
	}

	/// <summary>
	/// Switches the logic to headless simulation. It starts a round if none has begun, then plays
	/// rounds until roundNo exceeds NUM_ROUNDS or a final knockout happens. If the match is already
	/// a knockout it just closes the round, and the results are computed in every case.
	/// </summary>
	public void ContinueMatchSimulation() {
		_battleLogic.interactiveSim = false;
		_battleLogic.simulated = true;
		if(!_battleLogic.ko) {
			if(_battleLogic.roundNo == 0) { _battleLogic.InitNewRound(); }
			CompletePendingActions();
			while(_battleLogic.roundNo <= _battleLogic.consts.NUM_ROUNDS && !_battleLogic.ko) {
				Sim_Round ();
				_battleLogic.EndRound ();
				if(!_battleLogic.ko) {
					// End-of-round HP recovery applies only between rounds, not after the last
					// one, and queues no events because the list is null.
					if(_battleLogic.roundNo < _battleLogic.consts.NUM_ROUNDS) {
						_battleLogic.HpRecoveryEndRound (_battleLogic.GetFighter(0), null);
						_battleLogic.HpRecoveryEndRound (_battleLogic.GetFighter(1), null);
					}
					_battleLogic.InitNewRound();
				}
			}
		} else {
			_battleLogic.EndRound ();
		}
		_battleLogic.ComputeMatchResults();
	}
	
	#endregion
	void LateUpdate () {
	}

	Vector3 sp1 = Vector3.zero;
	Vector3 sp2 = Vector3.zero;

	/// <summary>
	/// Spins ringCenter about the vertical axis and lerps each boxer toward its own centre offset,
	/// which rotates with the ring. The result is both boxers circling the centre.
	/// </summary>
	void BoxerNearbyCenter(){

		if(tRot <= 0){
			// While tRot is not positive, each call re-rolls the spin direction with even odds.
			// tRot is only counted down here.
			cmVel = UnityEngine.Random.value > 0.5f ? -cmVel : cmVel;
		}
		tRot -= Time.deltaTime;

		ringCenter.Rotate(Vector3.up * Time.deltaTime * cmVel);

		// A zero offset means not yet captured, so each boxer's offset from the ring centre is
		// taken on the first call.
		if(sp1 == Vector3.zero){
			sp1 = playerCenterTransform.localPosition - ringCenter.localPosition;
		}
		if(sp2 == Vector3.zero){
			sp2 = adversaryCenterTransform.localPosition - ringCenter.localPosition;
		}

		Vector3 v1 = ringCenter.TransformPoint(sp1);
		Vector3 v2 = ringCenter.TransformPoint(sp2);

		// The fraction Time.deltaTime times p0Vel closes part of the remaining gap each frame, so
		// the boxers ease toward their points rather than snapping to them.
		_fighters[0].transform.position = Vector3.Lerp(_fighters[0].transform.position, v1, Time.deltaTime * p0Vel);
		_fighters[1].transform.position = Vector3.Lerp(_fighters[1].transform.position, v2, Time.deltaTime * p0Vel);
	}

	/// <summary>
	/// The states handled by UpdateInternalState each frame and by ChangeState on entry.
	/// </summary>
	private enum InternalState {
		NONE = 0,
		START_INTRO = 1,
		INTRO = 2,
		MATCH_START = 3,
		SHOW_TUTORIAL = 4,
		ROUND_START = 5,
		ROUND_SIM = 6,
		ROUND_END = 7,
		END_ROUND_RECOVERY = 8,
		KNOCKOUT_SCENE = 9,
		FIGHT_SCENE = 10,
		KNOCKOUT = 11,
		MATCH_END = 12,
		CHANGE_SCENE = 13,
		EXIT = 14,
	}
}
