/*
 * Base class for calls that are queued on ChallengeClient and polled there. The client calls
 * Initialize, then calls Execute once per frame until it returns false, then picks OnComplete or
 * OnFailure from Status and calls Done. ErrNo stays 200 unless a command records another code, and
 * Status decides IsSuccess. AsyncCompositeCommand runs a list of child commands one after another
 * inside a single queued slot, copying each child's codes onto itself.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BC_Json;

public abstract class AsyncCommand
{
	public const float CALL_TIMEOUT = 20.0f;
	
	protected object 	_result;
	int					_error;
	int 				_status;
	bool				_background;
	bool 				_silent;
	protected float 	_timeout;
	protected DateTime	_serverTime;
	bool				_blocking = true;
	bool 				_completed = true;
	protected ChallengeClient	_client;
	
	public AsyncCommand() {
		Reset ();
	}
	
	/// <summary>
	/// Return true while work is still pending. Returning false tells the caller the command has
	/// finished and its ErrNo, Status and Result are final.
	/// </summary>
	public abstract bool Execute();
	
	public event Action<AsyncCommand> OnComplete;
	public event Action<AsyncCommand> OnFailure;
	
	public virtual void Initialize( ChallengeClient client ) {
		Reset ();
		_client = client;
		_timeout = CALL_TIMEOUT;
	}
	
	public virtual void Done() {
		_completed = true;
	}
	
	public float timeout {
		set { _timeout = value; }
	}
	
	public int ErrNo
	{
		get { return _error; }
		set { _error = value; }
	}
	
	public int Status 
	{
		get { return _status; }
		set { _status = value; }
	}
	
	public DateTime ServerTime 
	{
		get { return _serverTime; }
		set { _serverTime = value; }
	}
	
	public object Result 
	{
		get { return _result; }
		set { _result = value; }
	}
	
	public T GetResult< T >() where T : class
	{	
		return _result as T;
	}
	
	public JsonObject GetJsonObject()
	{	
		return _result as JsonObject;
	}
	
	public JsonList GetJsonList()
	{	
		return _result as JsonList;
	}
	
	public bool background 
	{
		get { return _background; }
		set { _background = value; }
	}
	
	public bool block_ui
	{
		get { return _blocking; }
		set { _blocking = value; }
	}

	public bool silent
	{
		get { return _silent; }
		set { _silent = value; }
	}

	public bool IsCompleted 
	{
		get { return _completed; }
		protected set { _completed = value; }
	}
	
	public bool IsSuccess
	{
		get {
			// Status 0 also counts, so a command whose Status was never changed after Reset reads
			// as a success.
			return _status == 0 || _status == 204 || _status == 304;
		}
	}
	
	public void Send()
	{
		// This only queues the command, which runs on a later frame, so handlers attached right
		// after Send are still in place. If no ChallengeClient can be found, the command is
		// dropped.
		ChallengeClient.PostCommand(this);
	}
	
	public void Dispatch()
	{
		// Events fire only while ErrNo is still 200; any other code leaves both events unraised
		// here.
		if ( _error != 200) {
			return;
		}
		
		if( IsSuccess ) { 
			dispatchSuccessEvent();
		} else {
			dispatchErrorEvent();
		}
	}
	
	public void dispatchSuccessEvent()
	{
		if( OnComplete != null ) {
			OnComplete(this);
		}
	}
	
	public void dispatchErrorEvent()
	{
		if( OnFailure != null ) {
			OnFailure(this);
		}
	}
	
	
	public virtual void Reset()
	{
		_error = 200;
		_status = 0;
		_result = null;
		_completed = false;
		_timeout = CALL_TIMEOUT;
	}
}

public class AsyncCompositeCommand : AsyncCommand
{
	List<AsyncCommand> commands;
	AsyncCommand currentCommand;
	
	int current;
	bool stopOnError = true;
	bool immediate = true;
	float callInterval = 0.1f;
	
	public AsyncCompositeCommand()
	{
		commands = new List<AsyncCommand>();
		currentCommand = null;
		current = 0;
		ErrNo = 200;
	}

	public bool Immediate
	{
		get { return immediate; }
		set { immediate = value;}
	}

	public float CallInterval
	{
		get { return callInterval; }
		set { callInterval = value; }
	}
	
	public void AddCommand( AsyncCommand command )
	{
		if (command == this) {
			throw new Exception ("AsyncCompositeCommand command == this");
		}

		commands.Add(command);
	}
	
	public void AddCommandAt( int index, AsyncCommand command )
	{
		if (command == this) {
			throw new Exception ("AsyncCompositeCommand command == this");
		}

		commands.Insert( index, command );
	}
	
	public int CommandCount
	{
		get { return commands.Count; }	
	}
	
	public AsyncCommand CurrentCommand
	{
		get { return currentCommand; }
		set { currentCommand = value; }
	}
	
	public bool StopOnError
	{
		get { return stopOnError; }
		set { stopOnError = value; }
	}
	
	public override void Initialize (ChallengeClient client)
	{
		base.Initialize (client);
		current = 0;
		if( commands.Count > 0 ) {
			currentCommand = commands[current];
			currentCommand.Initialize( _client );
		}
	}
	
	public override void Done ()
	{
		base.Done ();
		currentCommand = null;
	}
	
	/// <summary>
	/// Drives the current child once per call. When a child finishes, its ErrNo and Status are
	/// copied up, its own events fire through Dispatch, and MoveNext starts the next child, which
	/// first executes on the following call. Example with three children and StopOnError on: the
	/// second ends with ErrNo 500, so the third never runs and the composite finishes with ErrNo
	/// 500.
	/// </summary>
	public override bool Execute ()
	{
		if( currentCommand != null ) {
			
			if( currentCommand.Execute() ) {
				return true;
			} else { 
				ErrNo = currentCommand.ErrNo;
				Status = currentCommand.Status;
				currentCommand.Dispatch();
				return MoveNext();
			}
		}
		
		return false;
	}
	
	public override void Reset ()
	{
		base.Reset ();
		current = 0;
		currentCommand = null;
		
		// The base constructor calls Reset before this constructor's body creates the list, so
		// commands is null on that first call.
		if( commands != null ) {
			foreach( AsyncCommand c in commands ) {
				c.Reset();
			}
		}
	}
	
	bool MoveNext()
	{
		if( ErrNo != 200 && stopOnError ) {
			return false;
		}
		
		current++;
		if( current == commands.Count ) {
			return false;
		}

		currentCommand = commands[current];
		currentCommand.Initialize( _client );
		
		return true;
	}
}
