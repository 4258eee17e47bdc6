using BC_Json;
using System;

// this will implement restoration of a per-second or hourly rate until it reaches max
public class RestorableAttribute
{
	private int _maxValue;
    private int _value;
	private int _rate;
	
	private string _name;
	private bool _restoring;
	
	// timestamp when the regen started
	private long _regenStart;
	
	// the active time where current count would restore e.g. 60s => 3 seconds until next restore interval
	private int _restoreTime;
	
	public RestorableAttribute(string name, int baseMaxValue, int rate)
	{
		_name = name;
		_maxValue = baseMaxValue;
		
		_rate = rate;
		_restoring = false;
		_restoreTime = 0;
		_regenStart = 0;
	}
	
	public string name { get { return _name; } }
	public int value { get { return _value; } }
	public float valuePercent() 
	{
		return (float) _value / (float) _maxValue;
	}
	
	public int maxValue { get { return _maxValue; } }
	public bool restoring { get { return _restoring; } }
	public int restoreTime { get { return _restoreTime; } }
	
	public int rate
	{
		get { return _rate; }
		set { _rate = value; }
	}
	
	public void Use(int quantity)
	{
		// Going below max starts regeneration only if it is not already running, so the original
		// start time is kept.
		_value -= quantity;
		
		if(_value < 0)
			_value = 0;
		
		// start count down
		if( _value < _maxValue )
		{
			StartRegen();
		}
	}
	
	public void Restore(int quantity)
	{
		// quantity is a percentage to restore
		_value += quantity * _maxValue / 100;
		
		if(_value >= _maxValue)
			StopRegen();
	}
	
	public void FromJSON(JsonObject data)
	{
		// Energy is read from the "energy" key. A saved start time resumes regeneration, and the
		// first Recharge catches up on any offline time.
		_regenStart = data.ParseLong("regenStart", 0);
		_value = data.ParseInt("energy", 0);
		
		if(_value >= _maxValue)
		{
			_regenStart = 0;
			_restoring = false;
		}
		else if(_regenStart > 0 && _rate > 0)
		{
			_restoring = true;
			_restoreTime = 0;
		}
		else
		{
			_restoring = false;
			_restoreTime = 0;
		}
	}

	// this should be called regularly by the background simulation
	// returns the number of energy units restored
	public int Recharge(long currentTime)
	{
		// A value above max, e.g. after Restore, skips recharging.
		if(!_restoring || _value > _maxValue)
			return 0;
		
		// Both times are in whole seconds. The cast to int assumes the gap fits in an int.
		int elapsed = (int) (currentTime - _regenStart);

		// discretise time
		if(elapsed >= _rate)
		{
			// find out how many chunks of rates have passed
			int vals = Math.DivRem(elapsed, _rate, out _restoreTime);
			
			// adjust regen_start to remaining time
			_regenStart += vals * _rate;
			
			// restore time is the remaining time to restore
			_restoreTime = _rate - _restoreTime;
			
			//////////////
			// update energy count
			int next = _value + vals; 
			
			// if we are already at the max, no restoration needed
			if(next >= _maxValue)
			{
				// Reports only the units actually added before reaching max.
				vals = _maxValue - value;	
				
				_value = _maxValue;
				
				StopRegen();
			}
			else
			{
				_value = next;
			}

			return vals;			
		}
		else
		{
			if(elapsed > 0)
			{
				// This stores the elapsed time, whereas the branch above stores the time
				// remaining.
				_restoreTime = elapsed;
				
				// this shouldn't happen
				if(_restoreTime < 0)
				{
					_restoreTime = 0;
				}
			}
			
			return 0;
		}
	}
	
	private void StartRegen()
	{
		if(_rate > 0 && !_restoring)
		{
			_restoring = true;
			_restoreTime = _rate;
			_regenStart = DateTimeUtils.Ticks(ChallengeClient.Now);
		}				
	}
	
	private void StopRegen()
	{
		_restoring = false;
		_regenStart = 0;
	}
}
