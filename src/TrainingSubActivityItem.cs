/*
 * Drives one row of the training list for a single sub-activity. RefreshData stores the activity,
 * and FillData, run from Start or from a later refresh, shows title, icon, duration, required
 * level, price, energy cost and either minigame or regular stat gains. Start wires the start and
 * boost buttons to the OnStart and OnBoost callbacks, so both must be assigned before a click.
 * Update blinks boosted gain icons, re-enables the buttons once the current character reaches the
 * required level, and counts down a locked minigame's timer, unlocking it when the time runs out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TrainingSubActivityItem : MonoBehaviour
{
	TrainingActivity	_subActivity = null;
	public TrainingActivity subActivity { get { return _subActivity; } }
	
	public float	blinkDuration = 2.0f;
	/// <summary>
	/// Bit i set means child i of gains blinks; in minigame mode only the value 1 is used, as a
	/// flag.
	/// </summary>
	int blinkingChildrens = 0;
	
	public GameObject btnStart;
	public GameObject btnBoost;
	public GameObject boxerEnergy;
	public GameObject boxerLvl;
	public GameObject price;
	public Transform gains;
	public Transform	miniGains;
    public GameObject miniSticker;

    public Action<TrainingSubActivityItem> OnStart;
    public Action<TrainingSubActivityItem> OnBoost;

	// Private utility properties
	GameObject	timer;
	/// <summary>
	/// RefreshData before Start only stores the activity, and Start then fills the row, so
	/// _subActivity must be set before Start runs or FillData throws.
	/// </summary>
	bool		started = false;
	bool 		canUseTraining;
	bool		hasBoostedStats;
	float		blinkPeriod;
	float		animTime;
	int			lastTime;
	
	void	Start()
	{
		UIEventListener.Get( btnStart.gameObject ).onClick = ( GameObject go ) => { OnStart( this ); };
		UIEventListener.Get( btnBoost.gameObject ).onClick = ( GameObject go ) => { OnBoost( this ); };
		
		started = true;
		// Throws if the row has no child named "timer".
		timer = transform.Find( "timer" ).gameObject;
		
		// |sin(π/duration · t)| repeats every blinkDuration seconds: with 2.0 the color is white
		// at t = 0 and fully red at t = 1.
		blinkPeriod = Mathf.PI / blinkDuration;

		FillData();
	}
	
	public void RefreshData( object trainingSubActivity )
	{
		_subActivity = trainingSubActivity as TrainingActivity;
		if ( started )
			FillData();
	}
	
	public void FillData()
	{
		Transform tr = transform.FindChild( "description" );
		UITools.SetLocalizedText( tr, "txt_trainingTitle", _subActivity.activity_id );

		UITools.ChangeSpriteAtPath( tr, "img_icon_large", _subActivity.icon );
		UITools.SetLabelText( tr, "txt_timeValue", TimerHelper.FormatDuration( this.subActivity.duration ) );
		
		UITools.SetLabelValue( boxerLvl, "txt_boxer_level", _subActivity.min_level );
		
		// Also rechecked every frame in Update, which only ever turns it from false to true.
		canUseTraining = _subActivity.min_level <= CharacterManager.CurrentCharacter().level;
		
		animTime = 0.0f;
		blinkingChildrens = 0;

		if ( _subActivity.minigame )
		{
			MinigameStatus status = Singleton< MiniGameManager >.Instance.GetMiniStatus( _subActivity.id );
			FillMiniGains(status);
		}
		else
		{
			UITools.SetLocalizedText( btnStart, "TXT_start" );
			ShowTimer( false );
			FillStatsGains();
		}
        miniSticker.SetActive(_subActivity.minigame);
		
		Character boxer = CharacterManager.CurrentCharacter();
		int percent = subActivity.GetEnergyCost( boxer );
		VirtualCurrency.Credits cost = subActivity.GetCost( boxer );
		if ( subActivity.HasPrice )
		{
			price.SetActive( true );
			UITools.FillPrice( price, cost );
		}
		else
		{
			price.SetActive( false );
		}
		
		// Energy is shown only for minigames that cost energy, placed 80 units to the left of the
		// price widget.
		if ( _subActivity.minigame && percent > 0 )
		{
			boxerEnergy.SetActive( true );
			UITools.SetLabelDecrement( boxerEnergy, "txt_boxer_energy", percent );
			
			UIMath.AnchorWidgetToLeft( boxerEnergy.transform, price.transform, 80 );
		}
		else
		{
			boxerEnergy.SetActive( false );
		}
	}
	
	
	public void FillMiniGains( MinigameStatus status )
	{
		miniGains.gameObject.SetActive( true );
		gains.gameObject.SetActive( false );

		Character character = CharacterManager.CurrentCharacter();

		int multiplier = Singleton< GameDatabase >.Instance.TrainingMultipliers.GetGainMultiplier( character.Weight, character.trainingLevel );
		hasBoostedStats = false;
		TrainingBoost boosts = character.GetTrainingBoost( subActivity.id );
		
		MiniGameParameters miniParams = subActivity.miniParams;
		foreach ( KeyValuePair< string, int > gain in subActivity.gains )
		{
			// The training_level gain is never displayed.
			if ( gain.Key != "training_level" )
			{
				// Every stat is written into the same miniGains labels, so only the last
				// non-training_level stat stays visible.
				UITools.ChangeSpriteAtPath( miniGains, "img_icon", CharacterAttributes.stats_icons[ gain.Key ] );
				int boost = boosts == null ? 0 : boosts.GetBoost( gain.Key );
				
				// The multiplier and the minigame modifier are both percentages, so the product is
				// divided by 10000. For example, gain 10, multiplier 120 and perfect +50 give 1200
				// × 150 / 10000 = 18, and poor −50 gives 6.
				int baseGain = gain.Value * multiplier;
				int maxGain = baseGain * ( 100 + miniParams.perfectMultiplier ) / 10000;
				int minGain = baseGain * ( 100 + miniParams.poorMultiplier ) / 10000;
				UITools.SetLabelIncrement( miniGains, "txt_pointsMax", TrainingActivity.GetGainValue( maxGain, boost ) );
				UITools.SetLabelIncrement( miniGains, "txt_pointsMin", TrainingActivity.GetGainValue( minGain, boost ) );
				if ( boost > 0 )
				{
					UITools.SetLabelIncrementPercent( miniGains, "txt_valuePercent", boost );
				}
				else
				{
					UITools.SetEmptyText( miniGains, "txt_valuePercent" );
				}
				
				if ( boost > 0 )
				{
					blinkingChildrens = 1;
					hasBoostedStats = true;
				}
			}
		}
		
		// A locked minigame shows "play now" and the countdown; otherwise the row unlocks and the
		// button states are refreshed.
		if ( status != null && status.IsLocked() )
		{
			SetMiniLocked( status );
		}
		else
		{
			SetMiniUnlocked();
			UpdateButtonStatus();
		}
	}
	
	public void	FillStatsGains()
	{
		miniGains.gameObject.SetActive( false );
		gains.gameObject.SetActive( true );

		Character character = CharacterManager.CurrentCharacter();
		
		int multiplier = Singleton< GameDatabase >.Instance.TrainingMultipliers.GetGainMultiplier( character.Weight, character.trainingLevel );
		// Children are filled from the last index downward, one per displayed stat, so gains needs
		// at least as many children as there are displayed stats. For example, 4 children and 2
		// stats fill children 3 and 2, and the loop below hides 1 and 0.
		int	currChildren = gains.transform.childCount - 1;
		hasBoostedStats = false;
		TrainingBoost boosts = character.GetTrainingBoost( subActivity.id );
		
		foreach ( KeyValuePair< string, int > gain in subActivity.gains )
		{
			GameObject tr = gains.transform.GetChild( currChildren ).gameObject;
			if ( gain.Key != "training_level" )
			{
				tr.SetActive( true );
				UITools.ChangeSpriteAtPath( tr, "img_icon", CharacterAttributes.stats_icons[ gain.Key ] );
				int boost = boosts == null ? 0 : boosts.GetBoost( gain.Key );
				
				int gainValue = gain.Value * multiplier / 100;
				UITools.SetLabelIncrement( tr, "txt_pointsValue", TrainingActivity.GetGainValue( gainValue, boost ) );
				if ( boost > 0 )
				{
					UITools.SetLabelIncrementPercent( tr, "txt_valuePercent", boost );
				}
				else
				{
					UITools.SetEmptyText( tr, "txt_valuePercent" );
				}
				
				if ( boost > 0 )
				{
					// Child 3 sets bit 8; the mask stays within a 32-bit int.
					blinkingChildrens |= 1 << ( currChildren & 0x1F );	// currChildren % 32
					hasBoostedStats = true;
				}
				--currChildren;
			}
		}
		
		for ( ; currChildren >= 0; currChildren-- )
		{
			gains.transform.GetChild( currChildren ).gameObject.SetActive( false );
		}
		
		UpdateButtonStatus();
	}
	
	/// <summary>
	/// The boost button is hidden once any stat is already boosted. Otherwise it, like the start
	/// button, is enabled or disabled by canUseTraining.
	/// </summary>
	void	UpdateButtonStatus()
	{
		if ( hasBoostedStats )
		{
			btnBoost.SetActive( false );
		}
		else
		{
			btnBoost.SetActive( true );
			if ( canUseTraining )
			{
				btnBoost.GetComponent< UIImageButtonEx >().SetNormal();
			}
			else
			{
				btnBoost.GetComponent< UIImageButtonEx >().SetDisabled();
			}
		}
		
		if ( canUseTraining )
		{
			btnStart.GetComponent< UIImageButtonEx >().SetNormal();
		}
		else
		{
			btnStart.GetComponent< UIImageButtonEx >().SetDisabled();
		}
	}
	
	public void	ShowTimer( bool show, MinigameStatus status = null )
	{
		if ( timer != null )
		{
			timer.SetActive( show );
			
			// -1 cannot equal a real countdown value, so the next frame always writes the timer
			// label.
			if ( show )
				lastTime = -1;
		}
	}
	
	void	SetMiniLocked( MinigameStatus status )
	{
		// Change button
		UITools.SetLocalizedText( btnStart, "TXT_play_now" );
		btnBoost.SetActive( false );
		// Show timer
		ShowTimer( true, status );
	}
	
	public void	SetMiniUnlocked()
	{
		// Change button
		btnBoost.SetActive( true );
		UITools.SetLocalizedText( btnStart, "TXT_play" );
		// Hide timer
		ShowTimer( false );
	}
	
	/// <summary>
	/// Unlocks the stored minigame status and switches the row back to play mode.
	/// </summary>
	void	OnTimerExpired()
	{
		MinigameStatus status = Singleton< MiniGameManager >.Instance.GetMiniStatus( _subActivity.id );
		status.Unlock();
		SetMiniUnlocked();
		
		UpdateButtonStatus();
	}
	
	void Update()
	{
		if ( hasBoostedStats )
		{
			BlinkBoostedStats();
		}
		
		if ( ! canUseTraining && CharacterManager.CurrentCharacter().level >= _subActivity.min_level )
		{
			canUseTraining = true;
			UpdateButtonStatus();
		}
		
		// Mini game timer
		if ( timer != null && timer.activeSelf )
		{
			MinigameStatus status = Singleton< MiniGameManager >.Instance.GetMiniStatus( _subActivity.id );
			// Whole seconds left, rounded up; a negative value means the unlock time has passed.
			int delta = DateTimeUtils.CeilDeltaSeconds( status.nextAvailableDate, ChallengeClient.Now );
			if ( delta >= 0 )
			{
				// The label is rewritten only when the displayed value changes, not every frame.
				if ( TimerHelper.CheckTimeChanged( lastTime, delta ) )
				{
					UITools.SetLabelTime( timer, delta );
					lastTime = delta;
				}
			}
			else
			{
				timer.SetActive( false );
				OnTimerExpired();
			}
		}
	}
	
	void	BlinkBoostedStats()
	{
		animTime += Time.deltaTime;
		float blink = Mathf.Abs( Mathf.Sin( blinkPeriod * animTime ) );
		Color color = Color.Lerp( Color.white, Color.red, blink );
		
		// Minigame mode tints the first child sprite of miniGains; regular mode tints the first
		// child sprite of each gain whose bit is set in blinkingChildrens.
		if ( miniGains.gameObject.activeSelf )
		{
			miniGains.GetChild( 0 ).GetComponent< UISprite >().color = color;
		}
		else
		{
			for ( int i = gains.transform.childCount - 1; i >= 0; --i )
			{
				if ( ( blinkingChildrens & ( 1 << ( i & 0x1F ) ) ) > 0 )
				{
					gains.transform.GetChild(i).GetChild(0).GetComponent< UISprite >().color = color;
				}
			}
		}
	}
}
