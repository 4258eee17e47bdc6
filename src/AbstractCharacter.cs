/*
 * Holds a character's identity strings, an XP-based level and a table of per-stat XP attributes.
 * The XpTable constructor builds one attribute for each name in CharacterAttributes.stats, using
 * that stat's chart from the table, and a level attribute with no chart. Copy takes another
 * character's fields but assigns its stats dictionary reference, so both characters use one
 * dictionary, whereas CloneStats builds a separate one. Training queries default to locked and
 * idle, and subclasses can override them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Defines the foundation for player and opponent. Basically, it provides all the parameters required
/// to perform further calculations.
/// </summary>
public class AbstractCharacter
{
    protected string _name;
    protected string _alias;
    protected string _nation;
    protected string _weight;
    protected string _customization;

    protected string _gym;
    protected string _gymName;

    protected XpBasedAttribute _level;
    protected Dictionary<string, XpBasedAttribute> _stats;
    protected XpTable _xpTable;


    /// <summary>
    /// _stats stays null here, so GetStat and HasStat throw until Copy or a subclass sets it.
    /// </summary>
    protected AbstractCharacter()
    {
        
    }

    protected AbstractCharacter(XpTable xpTable)
    {
        _stats = new Dictionary<string, XpBasedAttribute>();
        _xpTable = xpTable;

        foreach (string stat in CharacterAttributes.stats)
        {
            XpBasedAttribute s = new XpBasedAttribute(stat, xpTable.GetChart(stat));
            // Add throws if CharacterAttributes.stats lists the same name twice.
            _stats.Add(stat, s);
        }

        // The cast selects the XpChart constructor overload for the null argument.
        _level = new XpBasedAttribute("level", (XpChart)null);
    }

    /// <summary>
    /// _xpTable is not copied, and after this any stat added to or removed from either character's
    /// dictionary shows up in both.
    /// </summary>
    protected void Copy(AbstractCharacter share)
    {
        _name = share._name;
        _alias = share._alias;
        _weight = share._weight;
        _nation = share._nation;
        _stats = share._stats;
        _level = share._level;

        _gym = share._gym;
        _gymName = share._gymName;

        _customization = share._customization;
    }

    public virtual XpBasedAttribute GetStat(string name)
    {
        // An unknown name throws KeyNotFoundException, so check with HasStat first.
        return _stats[name];
    }

    public virtual bool HasStat(string name)
    {
        return _stats.ContainsKey(name);
    }

    public virtual bool HasTrainingLocked() 
    {
        return true;
    }

    public virtual bool HasRunningTraining()
    {
        return false;
    }

    public virtual bool IsTraining()
    {
        return false;
    }

    public string Name
    {
        get { return _name; }
        set { _name = value; }
    }

    public string Alias
    {
        get { return _alias; }
        set { _alias = value; }
    }

    public string Weight
    {
        get { return _weight; }
        set { _weight = value; }
    }

    public string Nation
    {
        get { return _nation; }
        set { _nation = value; }
    }

    public string Gym
    {
        get { return _gym; }
        set { _gym = value; }
    }

    public string GymName
    {
        get { return _gymName; }
        set { _gymName = value; }
    }

    public int level
    {
        get { return _level.value; }
    }

    public int levelXp
    {
        get { return _level.baseXp; }
    }

    public int maxLevel
    {
        get { return _level.maxLevel; }
    }

    public string customization
    {
        get { return _customization; }
        set { _customization = value; }
    }

    /// <summary>
    /// Returns the level atttribute object.
    /// </summary>
    public XpBasedAttribute GetLevel()
    {
        return _level;
    }

    /// <summary>
    /// Creates a copy of the character stats.
    /// </summary>
    public Dictionary<string, XpBasedAttribute> CloneStats()
    {
        Dictionary<string, XpBasedAttribute> n = new Dictionary<string, XpBasedAttribute>(_stats.Count);

        foreach (var pair in _stats)
        {
            // Each entry is a new XpBasedAttribute built from the original with a null string, so
            // adding or removing entries in the result leaves _stats unchanged.
            XpBasedAttribute stat = new XpBasedAttribute(pair.Value, (string)null);
            n.Add(pair.Key, stat);
        }
        return n;
    }
}
