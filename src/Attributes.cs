/*
 * Maps experience points to levels. XpChart holds rising XP thresholds, one per level, and
 * converts XP to a level and a level back to XP. XpBasedAttribute keeps raw XP and scales it by
 * modifier and boost percentages into modded XP. It then asks its chart for the level, capped at a
 * maximum that defaults to the chart's level count. IntAttribute holds a plain number that can
 * also be read as a percentage.
 */
using UnityEngine;
using System.Collections.Generic;

public class XpChart
{
	private string _chartName;
	/// <summary>
	/// With _zeroBased, entry i is the XP at which level i begins; otherwise it is where level i+1
	/// begins.
	/// </summary>
	private List<int> _xpChart;
	private bool _zeroBased;
	
	public XpChart(string name, int capacity = 0, bool zeroBased = true)
	{
		_chartName = name;
		_xpChart = new List<int>(capacity);
		_zeroBased = zeroBased;
	}
	
	public string name
	{
		get { return _chartName; }
	}
	
	public void AddLevel(int xp)
	{
		_xpChart.Add(xp);
	}
	
	public void SetChart(List<int> chart)
	{
		_xpChart = chart;
	}
	
	/// <summary>
	/// Returns the highest level whose threshold xp reaches, never above levelCap. Take
	/// [0,100,250,500], zero-based, with cap 10: the cap drops to 3. xp 120 stops the scan at 250
	/// and returns 1, and xp 600 returns 3.
	/// </summary>
	public int GetLevel(int xp, int levelCap)
	{
		// cap the level
		if (levelCap >= _xpChart.Count)
		{
			levelCap = _xpChart.Count - 1;
		}
		
		if (xp < _xpChart[levelCap])
		{
			int index = 0;
			while (++index <= levelCap && xp >= _xpChart[index]);
			if (_zeroBased) 
			{
				return index - 1;
			}
			else
			{
				return index;
			}
		}
		
		return levelCap;
	}
	
	/// <summary>
	/// Negative levels give 0, and levels past the table give the last entry: with the chart above,
	/// level 2 gives 250 and level 9 gives 500.
	/// </summary>
	public int GetXpForLevel(int level)
	{
		if (level < 0)
		{
			return 0;
		}
		if (level < _xpChart.Count)
		{
			if (_zeroBased)
			{
				return _xpChart[level];
			}
			else
			{
				return _xpChart[level-1];
			}
		}
		
		return _xpChart[_xpChart.Count-1];
	}
	
	public int MaxXp()
	{
		return _xpChart[_xpChart.Count-1];
	}

	/// <summary>
	/// Four zero-based entries count as 3 levels, since entry 0 only marks where level 0 starts.
	/// </summary>
	public int NumLevels
	{
		get 
		{
			if (_zeroBased)
				return _xpChart.Count-1;
			else
				return _xpChart.Count;
		}
	}
}

public class IntAttribute
{
	int _value;
	
	public IntAttribute(int value)
	{
		_value = value;
	}
	
	public int value
	{
		get { return _value; }
	}
	
	public void SetCurrentValue(int level)
	{
		_value = level;
	}
	
	public float valuePercent()
	{
		return _value * 0.01f;
	}
}

public class XpBasedAttribute
{	
	/// <summary>
	/// Raw XP is the only input; modded XP and level are derived from it. They stay stale until
	/// RecalculateLevel, SetCurrentXp, SetXpBoost or ResetModifier runs.
	/// </summary>
	private int _currentLevel;
	private int _currentXp;
	private int _modifier;
	private int _maxLevel;
	private int _boost;
	private int _moddedXp;
	private string _name;
	private XpChart _xpChart;

	public XpBasedAttribute(XpBasedAttribute toCopy, string name = null)
	{
		_name = name == null ? toCopy._name : name;
		_currentXp = toCopy._currentXp;
		_moddedXp = toCopy._moddedXp;
		_currentLevel = toCopy._currentLevel;
		_maxLevel = toCopy._maxLevel;
		_xpChart = toCopy._xpChart;
		_boost = toCopy._boost;
		_modifier = toCopy._modifier;
	}
	public XpBasedAttribute(string name, XpChart chart)
	{
		_currentXp = 0;
		_currentLevel = 0;
		_modifier = 0;
		_boost = 0;
		_moddedXp = 0;
		_name = name;

        // With a null chart the maximum level stays 0, and SetXpTable must supply a chart before
        // anything reads it.
        if (chart != null)
        {
            _maxLevel = chart.NumLevels;
            _xpChart = chart;
        }
	}
	
	public void SetXpTable(XpChart chart)
	{
		_xpChart = chart;
		_maxLevel = chart.NumLevels;
	}
	public XpChart GetXpChart()
	{
		return _xpChart;
	}
	
	public string name { get { return _name; } }
	public int value { get { return _currentLevel; } }
	public float valuePercent() 
	{
		return (float) _currentLevel / (float) _maxLevel;
	}
	
	public int moddedXp { get { return _moddedXp; } }
	public int cappedXp { get { return Mathf.Min(_moddedXp, _xpChart.GetXpForLevel(_maxLevel)); } }
	public int baseXp { get { return _currentXp; } }
	public int nextXp { get { return _xpChart.GetXpForLevel(_currentLevel+1); } }
	public int currentLevelXp { get { return _xpChart.GetXpForLevel(_currentLevel); } }
	public int maxLevel { get { return _maxLevel; } }
	public int numLevels { get { return _xpChart.NumLevels; } }

	public int getCapXp()
	{
		return _xpChart.GetXpForLevel(_maxLevel);
	}
	
	public bool hasModifier { get { return _modifier != 0; } }
	public bool isCapped { get { return _moddedXp >= _xpChart.GetXpForLevel(_maxLevel); } }
	public bool hasBoost { get { return _boost != 0; } }
	
	public int modifier { 
		get { return _modifier; } 
		set { _modifier = value; }
	}
	public int boost { 
		get { return _boost; } 
		set { _boost = value; }
	}
	
	// percent of the boost, for example, 15 -> 15% more xp
	public void SetXpBoost(int percent)
	{
		_boost = percent;
		RecalculateLevel();
	}
	
	public void ResetModifier(bool recomputeLevel = true)
	{
		_modifier = 0;
		
		if (recomputeLevel)
		{
			RecalculateLevel();
		}
	}
	
	public void RecalculateLevel()
	{
		// apply modifiers
		_moddedXp = _ApplyModifiers();
		
		// recalculate the level
		_currentLevel = _xpChart.GetLevel(_moddedXp, _maxLevel);
	}
	
	/// <summary>
	/// Returns true only when recomputing raises the level; a drop still updates the level but
	/// returns false.
	/// </summary>
	public bool LevelUp()
	{
		int oldLevel = _currentLevel;
		
		RecalculateLevel();

		return _currentLevel > oldLevel;
	}
	
	public int EarnXp(int xp)
	{
		// check for max level
		xp = TryEarnXp(xp);
		
		_currentXp += xp;
		
		return xp;
	}

	public int TryEarnXp(int xp)
	{
		int totalXp = _xpChart.GetXpForLevel(_maxLevel);
		// Caps raw XP, not modded XP, at the top threshold: with a cap of 500 and 450 already
		// held, earning 100 yields 50.
		if (_currentXp + xp > totalXp)
		{
			xp = totalXp - _currentXp;
		}

		return xp;
	}
	
	/// <summary>
	/// A preview from raw XP with no modifier or boost applied; nothing is stored.
	/// </summary>
	public int TryLevelUp(int xp)
	{
		xp = TryEarnXp(xp);
		return _xpChart.GetLevel(_currentXp + xp, _maxLevel);
	}
	
	public void SetCurrentXp(int currentXp)
	{
		// recalculate the current level
		_currentXp = currentXp;

		// apply modifiers
		_moddedXp = _ApplyModifiers();

		// determine level
		_currentLevel = _xpChart.GetLevel(_moddedXp, _maxLevel);
	}
	
	public override string ToString()
	{
		return value.ToString();
	}
	
	/// <summary>
	/// Fraction of the way through the current level: thresholds 100 and 250 with capped XP 175
	/// give 0.5. At the chart's top level both thresholds are the last entry, giving 0.
	/// </summary>
	public float GetXpResidual()
	{
		float lerp = 0;
		
		int next = nextXp;
		int curr = currentLevelXp;
		int total = cappedXp;
		
		if(next > curr)
		{
			lerp = (float)(total - curr) / (float)(next - curr);
		}
		else
		{
			lerp = 0;
		}
		
        return lerp;
    }
	
	public float GetRealValue()
	{
		float lerp = GetXpResidual();
		
		// now convert xp to continuous level value
		return _currentLevel + lerp;
	}

	/// <summary>
	/// Applies the modifier, then the boost, each as a whole percent with truncating division. For
	/// example, 200 XP with modifier 10 gives 220, and boost 15 then gives 253. Zero or negative
	/// values are skipped.
	/// </summary>
	private int _ApplyModifiers()
	{
		int xp = _currentXp;
		
		if (_modifier > 0)
		{
			xp = _currentXp * (100 + _modifier) / 100;
		}
		
		if (_boost > 0)
		{
			xp = (xp * (100 + _boost)) / 100;
		}
		
		return xp;
	}

    // all it will do is limit the world into the supported levels
    private void CapLevel(int level)
    {
        if (level >= _xpChart.NumLevels)
        {
            level = _xpChart.NumLevels - 1;
        }

        _maxLevel = level;
    }

    // this is different from body creation copy
    // just the values that we mean to copy
    public void Copy(XpBasedAttribute toCopy)
    {
		_currentXp = toCopy._currentXp;
		_moddedXp = toCopy._moddedXp;
		_currentLevel = toCopy._currentLevel;
		_maxLevel = toCopy._maxLevel;
		_boost = toCopy._boost;
		_modifier = toCopy._modifier;
    }
}
