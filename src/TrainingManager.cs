/*
 * Tracks training tasks in two lists, started and completed, and moves them through server
 * commands. CreateTrainingTask builds a task and sends a start command; only when that command
 * completes is the task added to _started, with the server's end time. Update then starts each new
 * task, advances it, and moves finished tasks into _completed while publishing events.
 * ConsumeTrainingTask and QuickComplete send further commands whose completion handlers update the
 * lists. Syncronize rebuilds started tasks from server data, and Initialize must run before
 * anything reads _trainings.
 */
using System;
using System.Collections.Generic;
using BC_Json;
using UnityEngine;


public class TrainingManager : Singleton< TrainingManager >
{
	// Private data
	private TrainingDB				_trainings;
	private Dictionary< string, TrainingBoost >	_trainingBoosts;
	private List< TrainingTask >	_started;
	private List< TrainingTask >	_completed;

	public Action< TrainingTask >	OnTrainingStarted;
	
	public TrainingManager()
	{
		_started = new List< TrainingTask >();
		_completed = new List< TrainingTask >();
		_trainings = null;
		_trainingBoosts = null;
	}
	
	/// <summary>
	/// Clears task state only; the activity database loaded by Initialize is kept.
	/// </summary>
	public void	ResetState()
	{
		if( _trainingBoosts != null )
		{
			_trainingBoosts.Clear();
		}

		_started.Clear();
		_completed.Clear();
	}

	/// <summary>
	/// Dereferences _trainings, so it throws if Initialize has not run.
	/// </summary>
	public List< TrainingCategory > activities
	{
		get { return _trainings.TrainingCategories; }
	}

	public TrainingActivity GetSubActivityById( string subActivityId )
	{
		return _trainings.GetActivityById( subActivityId );
	}

	public void	Initialize()
	{
		_trainings = Singleton< GameDatabase >.Instance.TrainingActivities;
	}

	public void CancelPendingActivities( Character character )
	{
		CancelActivities( (obj) => { return obj.character == character; } );
	}
	
	public TrainingTask GetCharacterTraining( Character character, TrainingCategory activity )
	{
		// Find checks started tasks before completed ones, so a task that is finished but not yet
		// consumed still counts as the character's training for that category.
		TrainingTask task = Find( (obj) => { return ( obj.character == character && obj.activity == activity ); } );
		
		return task;
	}

	/// <summary>
	/// Matches on the category id string rather than on the category object.
	/// </summary>
	public TrainingTask GetCharacterTraining( Character character, string cat )
	{
		TrainingTask task = Find( (obj) =>
			{ return ( obj.character == character && obj.activity.id == cat ); }
			);
		
		return task;
	}
	
	public TrainingTask GetRunningTask( Character character, TrainingCategory activity )
	{
		TrainingTask task = _started.Find( ( obj ) => { return obj.character == character && obj.activity == activity; } );
		
		return task;
	}
	
	public TrainingTask GetCompletedTask( Character character, TrainingCategory activity )
	{
		TrainingTask task = _completed.Find( ( obj ) => { return obj.character == character && obj.activity == activity; } );
		
		return task;
	}
	
	/// <summary>
	/// Logs an error and returns null when the id is unknown; callers get null rather than an
	/// exception.
	/// </summary>
	public TrainingCategory FindActivity( string id )
	{
		TrainingCategory cat = _trainings.TrainingCategories.Find( ( obj ) => { return obj.id == id; } );
		
		if ( cat == null )
		{
			DbgUtil.Error( "[TrainingManager] Activity " + id + " not found" );
		}
		
		return cat;
	}
	
	public int GetNumPendingActivities()
	{
		return _started.Count;
	}
	
	/// <summary>
	/// Refuses with a logged error and a null result while the character already has a started or
	/// unconsumed completed task in this category. The task returned here is not in _started until
	/// the server confirms the start.
	/// </summary>
	public TrainingTask CreateTrainingTask( TrainingCategory activity, TrainingActivity subActivity, Character character )
	{
		TrainingTask task = GetCharacterTraining( character, activity );
		
		if ( task == null )
		{
			SortedList< string, int > gains = new SortedList< string, int >( subActivity.gains.Count );
			int multiplier = Singleton< GameDatabase >.Instance.TrainingMultipliers.GetGainMultiplier( character.Weight, character.trainingLevel );
			foreach ( var gain in subActivity.gains )
			{
				// Gains are scaled by the multiplier as a percentage with integer division: a gain
				// of 15 at multiplier 120 gives 18, and 7 at 150 gives 10 because 10.5 is
				// truncated.
				gains[ gain.Key ] = gain.Value * multiplier / 100;
			}
			
			TrainingBoost boost = character.GetTrainingBoost( subActivity.id );
			task = new TrainingTask( activity, subActivity, character, gains, boost );
			
			ChallengeCommand cmd = task.CreateStartCommand();
			// The cost sent is whatever GameActivities.LastPrice holds, so that price must be set
			// for this activity before the call.
			cmd.SetArg( "cost.coins", GameActivities.LastPrice.coins );
			cmd.SetArg( "cost.gems", GameActivities.LastPrice.gems );
			cmd.OnComplete += HandleStartCommandCompleted;
			cmd.Send();
			
			return task;
		}
		else
		{
			DbgUtil.Error( "Cannot start another subactivity. The selected training already have a pending task to complete." );
		}
		
		return null;
	}
	
	/// <summary>
	/// Always acts on the current character, not on a passed one. The callback is attached to the
	/// task before sending, and HandleConsumeOnComplete calls task.NotifyConsumed.
	/// </summary>
	public void ConsumeTrainingTask( TrainingCategory activity, Action< TrainingTask > onConsumed )
	{
		Character character = CharacterManager.CurrentCharacter();
		TrainingTask completedTask = GetCompletedTask( character, activity );
		
		if ( completedTask != null )
		{
			completedTask.onConsumed += onConsumed;
			ChallengeCommand cmd = completedTask.CreateConsumeCommand();
			cmd.OnComplete += HandleConsumeOnComplete;
			cmd.Send();
		}
		else
		{
			DbgUtil.Error( "Cannot consume activity " + ( activity != null ? activity.id : "null" ) + " Not found in completed list" );
		}
	}
	
	public void QuickComplete( Character boxer, TrainingActivity info, int percent, DateTime unlockTime )
	{
		TrainingTask task = GetCharacterTraining( boxer, info.category );
		
		// Only tasks still running are sent; a missing task (null) or an already completed task is
		// ignored silently.
		if ( _started.Contains( task ) )
		{
			ChallengeCommand cmd = task.CreateQuickCompleteCommand();
			cmd.SetArg( "cost.coins", GameActivities.LastPrice.coins );
			cmd.SetArg( "cost.gems", GameActivities.LastPrice.gems );
			cmd.SetArg( "percent", percent );
			cmd.SetArg( "unlock_time", DateTimeUtils.ToTimeStamp( unlockTime ) );
			cmd.OnComplete += HandleQuickCommandCompleted;
			cmd.Send();
		}
	}
	
	/// <summary>
	/// The command is returned unsent, so the caller must send it; its result is parsed when it
	/// completes.
	/// </summary>
	public ChallengeCommand Syncronize()
	{
		TrainingsActivitiesFetch cmd = new TrainingsActivitiesFetch();
		cmd.OnComplete += ( AsyncCommand obj ) => { SynchronizeTrainingActivities( obj.Result ); };
		
		return cmd;
	}
	
	/// <summary>
	/// A result that is not a list is ignored. Each element must be a JSON object, since ParseTask
	/// reads from it without a null check.
	/// </summary>
	public void SynchronizeTrainingActivities( object serverData )
	{
		IList< object > jsonArray = serverData as IList< object >;
		
		if ( jsonArray != null )
		{
			for ( int i = 0; i < jsonArray.Count; ++i )
		    {
				ParseTask( jsonArray[ i ] as JsonObject );
			}
		}
	}

	/// <summary>
	/// stats, gains and boosts are parallel lists matched by index, so gains and boosts must be at
	/// least as long as stats. For example, stats ["power","speed"] with gains [5,3] give power 5
	/// and speed 3. SortedList.Add throws on a repeated stat name.
	/// </summary>
	private void ParseTask( JsonObject jsonData )
	{
		string subActivityId = jsonData.ParseString( "subActivity", null );
		string characterId = jsonData.ParseID( "cid" );
		DateTime startDate = jsonData.ParseTime( "startDate" );
		DateTime endDate = jsonData.ParseTime( "endDate" );
		IList< object > stats = jsonData.GetList( "stats" );
		IList< object > gains = jsonData.GetList( "gains" );

		SortedList< string, int >	baseGains = new SortedList<string, int>( stats.Count );
		for ( int i = 0; i < stats.Count; i++ )
		{
			baseGains.Add( stats[ i ] as string, BC_Json.utils.ParseInt( gains[ i ], 0 ) );
		}

		IList< object > boosts = jsonData.GetList( "boosts"); 
		TrainingBoost statsBoosts = new TrainingBoost();
		for ( int i = 0; i < stats.Count; i++ )
		{
			statsBoosts.AddBoost( stats[ i ] as string, BC_Json.utils.ParseInt( boosts[ i ], 0 ) );
		}

		TrainingActivity	subActivity = GetSubActivityById( subActivityId );
		TrainingCategory	cat = FindActivity( subActivity.category );
		Character			boxer = Singleton< CharacterManager >.Instance.GetCharacterById( characterId );

		TrainingTask task = new TrainingTask( cat, subActivity, boxer, baseGains, statsBoosts );
		task.Start( startDate, endDate );
		// The task is attached to the character and placed in _started with the server's start and
		// end dates.
		boxer.AddTraining( task );
		
		_started.Add( task );
	}

	/// <summary>
	/// Each frame, a task that has not yet started is started at the server clock time. It is then
	/// attached to its character, reported through OnTrainingStarted, given a local notification
	/// and published as TRAINING_STARTED. Every task is then advanced, and finished ones are copied
	/// to _completed and published as TRAINING_COMPLETED.
	/// </summary>
	public void Update()
	{
		if ( _started != null && _started.Count > 0 )
		{
			DateTime now = ChallengeClient.Now;
		
			foreach ( TrainingTask task in _started )
			{
				if ( ! task.Started )
				{
					task.Start( now );
					task.character.AddTraining( task );

					if (OnTrainingStarted != null)
                    {
						OnTrainingStarted(task);
                    }
					LocalNotifyTraining( task );
					
					Singleton< EventPublisher >.Instance.notifyEvent( GameEvent.TRAINING_STARTED );
				}

				task.Update( now );
			
				if ( task.Completed )
				{
					_completed.Add( task );
					
					Singleton< EventPublisher >.Instance.notifyEvent( GameEvent.TRAINING_COMPLETED, task );
				}
			}

			// Finished tasks are removed after the loop, because removing them inside the foreach
			// would invalidate the enumerator and throw.
			_started.RemoveAll( ( obj ) => { return obj.Completed; } );
		}
	}
	
	void CancelLocalNotify( TrainingTask task )
	{
		// The id must be built exactly as in LocalNotifyTraining ("subActivityId_characterId") so
		// the cancel reaches the same scheduled notification.
		string id = string.Format( "{0}_{1}", task.subActivity.id, task.character.id );
		AppNotifications.CancelLocal( id );
	}
	

	void LocalNotifyTraining( TrainingTask task )
	{
		if ( AppNotifications.HasAskedPermission() )
		{
			string id = string.Format( "{0}_{1}", task.subActivity.id, task.character.id );
			string activityName = TextManager.GetText( task.subActivity.activity_id );
			
			string title = TextManager.GetText( "TXT_local_notif_title" );
			string body = TextManager.GetFormattedText( "TXT_local_notif_body", activityName );
			AppNotifications.ScheduleLocal( id, title, body, task.EndTime );
		}
		else
		{
			// Without permission yet, this registers a callback that calls the method again; the
			// notification is scheduled for task.EndTime once permission has been asked.
			AppNotifications.RegisterForNotifications( () => LocalNotifyTraining( task ) );
		}
	}

	public int GetCompletedCount()
	{
		return _completed.Count;
	}
		
	public int	GetCompletedCount( Predicate< TrainingTask > predicate )
	{
		int count = 0;
		foreach ( TrainingTask task in _completed )
		{
			if ( predicate( task ) ) ++count;
		}
		
		return count;
	}
	
	public bool HasCompletedActivities( Predicate< TrainingTask > predicate )
	{
		return ( _completed.FindIndex( predicate ) >= 0 );
	}

	private TrainingTask Find( Predicate< TrainingTask > predicate )
	{
		TrainingTask task = _started.Find( predicate );
		
		if ( task == null )
		{
			task = _completed.Find( predicate );
		}
		
		return task;
	}
	
	/// <summary>
	/// Removes matching tasks from both lists only; no command is sent, and the tasks are not
	/// removed from the character here.
	/// </summary>
	public void CancelActivities( Predicate< TrainingTask > predicate )
	{
		_started.RemoveAll( predicate );
		_completed.RemoveAll( predicate );
	}
	
	void HandleStartCommandCompleted( AsyncCommand command )
	{
		ActivityCommand cmd = command as ActivityCommand;

		JsonObject jsonData = cmd.GetJsonObject();
		DateTime endDate = jsonData.ParseTime("endDate");

		TrainingTask task = cmd.activity;
		
		// Consumes the character's boost for this sub-activity once the server accepts the start,
		// so that boost is used up.
		task.character.ConsumeTrainingBoost(task.subActivity.id);

		// The server's end date replaces any local estimate; the next Update starts the task
		// because it is now in _started.
		task.EndTime = endDate;
		
		_started.Add( task );
	}
	
	void HandleConsumeOnComplete( AsyncCommand command )
	{
		ActivityCommand cmd = command as ActivityCommand;
		
		TrainingTask task = cmd.activity;
		task.NotifyConsumed();
		task.character.RemoveTraining( task );
		// The task leaves _completed only after the server confirms, so it stays visible until
		// then.
		_completed.Remove( cmd.activity );
	}
	
	void	HandleQuickCommandCompleted( AsyncCommand command )
	{
		ActivityCommand cmd = command as ActivityCommand;

		TrainingTask task = cmd.activity;
		cmd.activity.ExpireNow( ChallengeClient.Now );

		// The price key joins the sub-activity's weight category and category strings.
		GameActivities.ApplyPriceCost( "QuickSkip", task.subActivity.weight_category + task.subActivity.category );

		// The training ends early, so its scheduled finish notification is cancelled.
		CancelLocalNotify( task );
	}
}
