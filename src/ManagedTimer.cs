using UnityEngine;

using System;
using System.Collections.Generic;

/// <summary>
/// Counts down to an end time; Completed is true whenever the remaining seconds are zero or less,
/// including before it is started.
/// </summary>
public class ManagedTimer
{
	private DateTime mEndTime;
	private float mRemaining;
	private string mName;
	private bool mStarted = false;
	
	public Action<ManagedTimer> onStarted;
	public Action<ManagedTimer> onCompleted;
	
	public ManagedTimer(string name)
	{
		mName = name;
		mRemaining = 0;
		mStarted = false;
	}
	
	public ManagedTimer(string name, DateTime endTime)
	{
		mName = name;
		mEndTime = endTime;
		mRemaining = 0;
		mStarted = false;
	}

	public string Name
	{
		get { return mName; }
	}
	
	public DateTime EndTime
	{
		get { return mEndTime; }
		set { mEndTime = value; }
	}

	public bool Completed
	{
		get { return (mRemaining <= 0); }
	}
	
	public bool Started
	{
		get { return mStarted; }
	}

	public int RemainingSeconds
	{
		// Rounds up, so 0.2 seconds left shows as 1 and only exactly 0 shows as 0.
		get { return Mathf.CeilToInt(mRemaining); }
	}
	
	public void Start(DateTime utcNow, DateTime utcEnd)
	{
		// Start only takes effect once; later calls are ignored even after Stop.
		if(!mStarted) 
		{
			mStarted = true;
			mEndTime = utcEnd;
			mRemaining = DateTimeUtils.DeltaSeconds(mEndTime, utcNow);
		}
	}
	
	public void Start(DateTime utcNow, float duration)
	{
		if(!mStarted)
		{
			mStarted = true;
			mEndTime = utcNow.AddSeconds(duration);
			mRemaining = DateTimeUtils.DeltaSeconds(mEndTime, utcNow);			
		}
	}
	
	public void Start(DateTime utcNow)
	{
		if(!mStarted)
		{			
			mStarted = true;
			// Uses the end time given to the constructor or the EndTime setter; if none was set it
			// is DateTime.MinValue and the timer completes at once.
			mRemaining = DateTimeUtils.DeltaSeconds(mEndTime, utcNow);			
		}
	}
	
	public void ExpireNow(DateTime utcNow)
	{
		// Only moves the end time; the next Update recomputes remaining as zero or less and marks
		// it completed.
		mEndTime = utcNow;
	}
	
	public void Stop()
	{
		mRemaining = 0;
	}
	
	// it is assumed that it is called in each frame
	public void Update(DateTime utcNow)
	{
		// Once remaining reaches zero it is never recomputed, so moving EndTime later cannot
		// revive a completed timer.
		if(mRemaining > 0)
			mRemaining = DateTimeUtils.DeltaSeconds(mEndTime, utcNow);		
		
		if(mRemaining < 0)
			mRemaining = 0;
	}
	
	public void NotifyStarted()
	{
		if(onStarted != null)
			onStarted(this);
	}
	
	public void NotifyCompleted()
	{
		if(onCompleted != null)
			onCompleted(this);
	}
}

// a singleton class to manage all time counters in game
class TimerManager: Singleton<TimerManager>
{
	private LinkedList<ManagedTimer> mTimers;
	
	public TimerManager()
	{
		mTimers = new LinkedList<ManagedTimer>();
	}
	
	public void AddTimer(ManagedTimer timer)
	{
		mTimers.AddLast(timer);
	}
	
	public ManagedTimer AddTimer(string name, DateTime endTime)
	{
		ManagedTimer timer = new ManagedTimer(name, endTime);
		mTimers.AddLast(timer);
		
		return timer;
	}
	
	public void RemoveTimer(ManagedTimer timer)
	{
		mTimers.Remove(timer);
	}
	
	public void ResetTimers()
	{
		mTimers.Clear();
	}
	
	public void StopTimer(string name)
	{
		for(LinkedListNode<ManagedTimer> one = mTimers.First; one != null; one = one.Next)
		{
			// Only the first timer with a matching name is affected; names are not required to be
			// unique.
			if(one.Value.Name == name) 
			{
				one.Value.Stop();
				break;
			}
		}
	}

	public void ExpireTimer(string name)
	{
		for(LinkedListNode<ManagedTimer> one = mTimers.First; one != null; one = one.Next)
		{
			if(one.Value.Name == name)
			{
				one.Value.ExpireNow(ChallengeClient.Now);
				break;
			}
		}
	}
	
	public void RemoveTimer(string name)
	{
		for(LinkedListNode<ManagedTimer> one = mTimers.First; one != null; one = one.Next)
		{
			if(one.Value.Name == name) 
			{
				mTimers.Remove(one);
				break;
			}
		}
	}
	
	// assume that it is called in each frame in order to make the time accurate
	public void Update()
	{
		// no timer existing, do nothing
		if(mTimers.Count == 0)
			return;
		
		DateTime utcNow = ChallengeClient.Now;
		List<ManagedTimer> completed = new List<ManagedTimer>();
		
		// update all timers
		LinkedListNode<ManagedTimer> current = mTimers.First;
		while(current != null)
		{ 
			ManagedTimer timer = current.Value;
			// save it ahead of time, since current node might be removed after update
			LinkedListNode<ManagedTimer> next = current.Next;
			
			// if it is new registered timer, start it first
			if (!timer.Started)
			{
				// A newly added timer is only started on this pass and is checked for completion
				// on the next one, so a timer that is already expired completes one frame later.
				timer.Start(utcNow);
				timer.NotifyStarted();
			} 
			else // otherwise, just update it and send notification if necessary
			{
				timer.Update(utcNow);
				
				if(timer.Completed)
				{
					// The timer is removed here and its callback runs after this walk, so the
					// callback may add or remove timers without breaking the walk.
					mTimers.Remove(current);
					completed.Add(timer);
				}
			}
			
			current = next;
		}
		
		foreach(ManagedTimer done in completed)
			done.NotifyCompleted();
	}
}
