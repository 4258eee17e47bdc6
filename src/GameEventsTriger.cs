/*
 * Runs game events one at a time from a queue: Update dequeues and executes the next
 * GameEventAction only when none is active, then waits for that action's IsCompleted to return
 * true before freeing the slot. The static methods reach the single component through the instance
 * field set in Awake, so they need Awake to have run first. CheckForEvents picks at most one event
 * per call, in priority order: tournament over, market unlock, betting unlock, fight tutorial,
 * buy-boxer hint, sell-boxer hint. The hint countdowns and the last trophy are read from
 * PlayerData local data in Awake and written back whenever they change.
 */
using System ;
using UnityEngine ;
using System.Collections ;
using System.Collections.Generic;


public class GameEventsTrigger : MonoBehaviour
{
	public GameObject tutorBettingUnlocked ;
	public GameObject tutorMarketUnlocked ;
	public GameObject tournamentCompletedDlg ;

	public float popupDelay = 0.25f ;	
	public float helpScreenDelay = 0.25f ;

	public float TIME_BEFORE_TRIGGERS = 30.0f; 
	
	/// <summary>
	/// Pending actions in FIFO order; 10 is only the starting capacity, and the queue grows past
	/// it.
	/// </summary>
	Queue< GameEventAction > 	eventQueue ;
	/// <summary>
	/// The action now running; null lets Update start the next queued one.
	/// </summary>
	GameEventAction				activeAction ;
	/// <summary>
	/// Assigned in Awake; every static member dereferences it, so a call before Awake throws a
	/// NullReferenceException.
	/// </summary>
	static GameEventsTrigger instance;

	const string BuyBoxerTriggerPref = "Trigger:BuyBoxer";
	const string SellBoxerTriggerPref = "Trigger:SellBoxer";
	const string LastTierWon = "Trigger:LastTierWon";

	/// <summary>
	/// Countdowns that ShowBuyBoxerHint and ShowSellBoxerHint decrement; a hint is queued when the
	/// count reaches zero or below.
	/// </summary>
	int triggerBuyBoxer;
	int triggerSellBoxer;
	/// <summary>
	/// Set by TrainingStarted once the market is unlocked, and cleared by ShowBuyBoxerHint; it is
	/// what ShouldShowBuyBoxerHint reports.
	/// </summary>
	bool trainingStartedTrigger;
	bool triggeredFromTop;

	String newTrophy;

	void Awake()
	{
		name = "GameTriggers";
		instance = this;
		this.eventQueue = new Queue< GameEventAction >( 10 ) ;
		this.activeAction = null ;
		trainingStartedTrigger = false;

		triggerBuyBoxer = Singleton<PlayerData>.Instance.LocalData.GetInt(BuyBoxerTriggerPref);
		triggerSellBoxer = Singleton<PlayerData>.Instance.LocalData.GetInt(SellBoxerTriggerPref);

		newTrophy = Singleton<PlayerData>.Instance.LocalData.GetString(LastTierWon);
	}

	/// <summary>
	/// The else-if chain stops at the first match, so a lower-priority event waits for a later
	/// call. The fight tutorial branch calls GotoFight directly instead of queueing an action.
	/// </summary>
	public static void CheckForEvents() {
		if (Singleton<TournamentManager>.Instance.IsTournamentOver()) {
			AddEvent(new TournamentCompletedEvent(null));
		} else if (Singleton<PlayerData>.Instance.Features.ShouldNotifyUnlockedFeature(GameFeature.MARKET)) {
			ShowFeatureUnlockedTutor(GameFeature.MARKET);
		} else if (Singleton<PlayerData>.Instance.Features.ShouldNotifyUnlockedFeature(GameFeature.BETTING)) {
			ShowFeatureUnlockedTutor(GameFeature.BETTING);
		} else if (ShouldStartFightTutorial()) {
			SingletonMonobehavior<Tutorial>.Instance.SecondTutorial.GotoFight();
		} else if (ShouldShowBuyBoxerHint()) {
			ShowBuyBoxerHint();
		} else if (ShouldShowSellBoxerHint()) {
			ShowSellBoxerHint();
		}
	}

	public static void TrainingStarted() {
		if (Singleton<PlayerData>.Instance.Features.IsLocked(GameFeature.MARKET)) {
			return;
		}
		instance.trainingStartedTrigger = true;
	}
	
	public static void TriggeredTop() {
		instance.triggeredFromTop = true;
	}

	public static string NewTrophy {
		get { return instance.newTrophy; }
		// The setter writes straight to local data, so the value survives a restart without any
		// further save call.
		set { instance.newTrophy = value; Singleton<PlayerData>.Instance.LocalData.SetString(LastTierWon, instance.newTrophy); }
	}

	/// <summary>
	/// An action whose name is non-null is dropped if a queued action has the same name; null names
	/// are always queued. Only queued actions are compared, not activeAction, and methods that call
	/// Enqueue directly skip this check.
	/// </summary>
	public static void AddEvent(GameEventAction act) {
		var items = instance.eventQueue.ToArray();

		if ( items != null && act.name != null )
		{
			foreach (GameEventAction a in items)
			{
				if ( act.name == a.name )
				{
					Debug.Log("Action already in queue");
					return;
				}
			}
		}

		instance.eventQueue.Enqueue( act ) ;
	}

		
	/// <summary>
	/// Any feature other than MARKET shows the betting screen.
	/// </summary>
	public static void ShowFeatureUnlockedTutor(GameFeature feature) {
		if (feature == GameFeature.MARKET) {
			instance.eventQueue.Enqueue(new ShowUnlockScreenAction(instance.tutorMarketUnlocked));
		} else {
			instance.eventQueue.Enqueue(new ShowUnlockScreenAction(instance.tutorBettingUnlocked));
		}
	}
	
	public static void ShowBuyBoxerHint() {
		if (Singleton< PlayerData >.Instance.Features.IsLocked( GameFeature.MARKET )) {
			return;
		}
		instance.trainingStartedTrigger = false;
		if (CharacterManager.CurrentCharacter().HasRunningTraining()) 	{	// only works in primary boxer
			instance.triggerBuyBoxer -- ;
			if ( instance.triggerBuyBoxer <= 0 ) {
				instance.eventQueue.Enqueue( new HintBuyBoxer() ) ;
				// The countdown restarts at the configured count times current gym power, rounded:
				// for example 2 × 3.4 = 6.8 gives 7, so the hint comes back after seven more
				// qualifying calls.
				instance.triggerBuyBoxer = Mathf.RoundToInt(Singleton< GameDatabase >.Instance.Configuration.hintBuyBoxerCountBeforeShow * Singleton< PlayerData >.Instance.gymPower.current);
				Singleton<PlayerData>.Instance.LocalData.SetInt(BuyBoxerTriggerPref, instance.triggerBuyBoxer);
			}				
		}
	}
	
	public static void ShowSellBoxerHint() {
		if (Singleton< PlayerData >.Instance.Features.IsLocked( GameFeature.MARKET )) {
			return;
		}
		instance.triggerSellBoxer -- ;
		if ( instance.triggerSellBoxer <= 0 ) {
			instance.eventQueue.Enqueue( new HintSellBoxer() ) ;
			// Uses the same reset formula, with the same configuration value, as the buy-boxer
			// hint.
			instance.triggerSellBoxer = Mathf.RoundToInt(Singleton< GameDatabase >.Instance.Configuration.hintBuyBoxerCountBeforeShow * Singleton< PlayerData >.Instance.gymPower.current) ;
			Singleton<PlayerData>.Instance.LocalData.SetInt(SellBoxerTriggerPref, instance.triggerSellBoxer);
		}
	}
	
	public static bool ShouldStartFightTutorial() {
		return ( UIManager.Instance.TopLevel() && SingletonMonobehavior< Tutorial >.Instance.CheckFightTutorialTrigger() ) ;
	}
	
	public static bool ShouldShowBuyBoxerHint() {
		return instance.trainingStartedTrigger;		
	}
	
	public static bool ShouldShowSellBoxerHint() {
		bool ret = false ;
		GameConfiguration config = Singleton< GameDatabase >.Instance.Configuration ;
		// All three must hold: triggeredFromTop was set, the market is unlocked, and there are at
		// least hintSellMinCount characters. The loop then needs one boxer whose level is strictly
		// above hintSellMinLevel.
		if ( instance.triggeredFromTop && Singleton< PlayerData >.Instance.Features.IsUnlocked( GameFeature.MARKET ) && Singleton< CharacterManager >.Instance.Characters.Count >= config.hintSellMinCount ) {
			foreach ( Character boxer in Singleton< CharacterManager >.Instance.Characters ) {
				if ( boxer.level > config.hintSellMinLevel ) {
					ret = true ;
					break ;
				}
			}
		}
		return ret ;
	}
	
	/// <summary>
	/// Starting an action and clearing a finished one take separate frames, so even actions that
	/// complete at once run at most one every two frames.
	/// </summary>
	void Update()
	{
		if ( this.activeAction == null )
		{
			if ( this.eventQueue.Count > 0 )
			{
				this.activeAction = this.eventQueue.Dequeue() ;
				this.activeAction.Execute( this ) ;
			}
		}
		else
		{
			if ( this.activeAction.IsCompleted() )
				this.activeAction = null ;
		}
	}
}


/// <summary>
/// name is what AddEvent compares to reject duplicates; IsCompleted is polled each frame after
/// Execute.
/// </summary>
public abstract class GameEventAction
	{
		public string name { get; set; }

		public abstract void Execute( GameEventsTrigger trigger ) ;
		public abstract bool IsCompleted() ;
	}
	
	public class ShowUIPopup : GameEventAction
	{
		public GameObject screen ;
		public bool instantiate ;
		
		public ShowUIPopup( GameObject toShow, bool instance = false )
		{
			this.instantiate = instance;
			this.screen = toShow ;
		}
		
		public override void Execute( GameEventsTrigger trigger )
		{
			UIManager.ShowPopup( screen, instantiate );
		}
		
		/// <summary>
		/// Reports completion at once, so the queue moves on without waiting for the popup to
		/// close.
		/// </summary>
		public override bool IsCompleted()
		{
			return true ;
		}
	}
