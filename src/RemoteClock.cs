/*
 * Keeps an estimate of server UTC. SetServerTime anchors it to a time taken from a server reply,
 * and Update then advances it by local elapsed time each frame. Every five minutes it queues a
 * silent background ping, whose reply can re-anchor it through ChallengeClient.
 */
using UnityEngine;
using System;
using BC_Json;

public class RemoteClock : MonoBehaviour
{
	enum State
	{
		NotSynchronized,
		Synchronized
	}
	
	const float _resyncPeriod 				= 5 * 60.0f; // 5 min
	const float _notSynchedPeriod			= 10.0f; // try evey 10 secs
	public const float DELTA_SECONDS_FROM_SERVER = 0.0f;
	const double TIME_ADJUSTMENT = 1.0;

	DateTime _serverTime;
	DateTime _currentTime;
	State _syncState;
	bool _synchronizing;
	DateTime prev;

	float _nextResync;
	
	void Start ()
	{
		_currentTime = DateTime.UtcNow;
		_serverTime = DateTime.UtcNow;
		_syncState = State.NotSynchronized;
		_nextResync = Time.realtimeSinceStartup + _resyncPeriod;
		prev = DateTime.Now;
	}

	public void Update()
	{
		var now = DateTime.Now;
		double m = ( now - prev ).TotalSeconds * TIME_ADJUSTMENT;

		prev = now;
		// Before the first SetServerTime, neither time advances, so UtcNow keeps the value taken
		// in Start.
		if( _syncState == State.Synchronized ) {
			_serverTime = _serverTime.AddSeconds( m );
			_currentTime = _currentTime.AddSeconds( m );

			Sync();
		}
	}

	public bool Synchronized
	{
		get { return _syncState == State.Synchronized; }
	}
	
	public DateTime UtcNow
	{
		get { return _currentTime; }
	}

	public void SetServerTime( DateTime utcTime )
	{
		_serverTime = utcTime;
		_currentTime = _serverTime.AddSeconds(DELTA_SECONDS_FROM_SERVER);

		// Only the first anchor schedules the next ping; later anchors leave that schedule
		// unchanged.
		if( _syncState == State.NotSynchronized ) {
			_syncState = State.Synchronized;
			_nextResync = Time.realtimeSinceStartup + _resyncPeriod;
		}
	}

	void Sync()
	{
		if( Time.realtimeSinceStartup > _nextResync ) {

			HttpCommand		cmd = new HttpCommand(HttpVerb.Get, "/ping", false);
			cmd.background = true;
			cmd.silent = true;
			cmd.Send();
			_nextResync = Time.realtimeSinceStartup + _resyncPeriod;
		}
	}
}
