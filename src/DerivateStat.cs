using UnityEngine;

/// <summary>
/// Base for stats computed from a named primary stat.
/// </summary>
public abstract class IDerivateStat
{
    protected string _name;
    protected string _primary;

    public IDerivateStat(string statName, string primaryStat)
	{
        _name = statName;
        _primary = primaryStat;
	}

    public string name
    {
        get { return _name; }
    }

    public string primary
    {
        get { return _primary; }
    }
}

// Derivate Stat is a type of stat attribute that calculate a result based 
// on an XpBasedAttribute and a formula function
public class DerivateStat : IDerivateStat
{
    private Formula<int> _formula;

    public DerivateStat(string statName, string primaryStat, Formula<int> func = null)
        : base(statName, primaryStat)
    {
        _formula = func;
    }
	
    public Formula<int> formula { get { return _formula; } set { _formula = value; } }

    // statValue must be pre-moddifed 
	public int value(int statValue)
	{
		// The input is used directly as the table index and clamped, so it should already include
		// modifiers.
		return _formula.eval(statValue);
	}

    // the returned value is the base value of the primary stat
    public int value(Fighter figher)
    {
        // Looks up the primary stat on the fighter by its name.
        return _formula.eval(figher.GetStatValue(_primary));
    }

    // the returned value is the base value of the primary stat
    public int value(XpBasedAttribute stat)
    {
        return _formula.eval(stat.value);
    }
	
	public float lerp(XpBasedAttribute stat)
	{
        int v1 = stat.value;
        float v2 = stat.GetXpResidual();
        // Blends the outputs of the current and next levels by progress through the level. At the
        // top level the clamped index makes both ends equal.
        return Mathf.Lerp(_formula.eval(v1), _formula.eval(v1 + 1), v2);
	}
}

// Taking the min-max of the Formula output rather than computing min-max given fixed formula
public class DerivateRangeStat : IDerivateStat
{
    private Formula<int> _minFormula;
    private Formula<int> _maxFormula;

    public DerivateRangeStat(string statName, string primaryStat)
        : base(statName, primaryStat)
    {
        _minFormula = null;
        _maxFormula = null;
    }

    public Formula<int> minFormula { get { return _minFormula; } set { _minFormula = value; } }
    public Formula<int> maxFormula { get { return _maxFormula; } set { _maxFormula = value; } }

    public int min(XpBasedAttribute stat)
    {
        return _minFormula.eval(stat.value);
    }

    public int max(XpBasedAttribute stat)
    {
        return _maxFormula.eval(stat.value);
    }

    // takes a random interpolation to get a value from a min-max
    public int value(XpBasedAttribute stat, IRandomGenerator rng)
    {
        // Uniform pick between the min and max tables, rounded down. Assumes rng.Random returns 0
        // to 1, since Lerp clamps any value outside.
        return Mathf.FloorToInt(Mathf.Lerp(min(stat), max(stat), rng.Random()));
	}	
}

// DerivedAttribute is a stat attribute that is based primarily on another
public class DerivedAttribute
{
    private DerivateStat _derivedStat;
    private XpBasedAttribute _primary;

    public DerivedAttribute(DerivateStat derived, XpBasedAttribute primary)
    {
        _derivedStat = derived;
        _primary = primary;
    }

    public int value()
    {
        return _derivedStat.value(_primary);
    }
}

public class DerivedRangeAttribute
{
    private DerivateRangeStat _derivedStat;
    private XpBasedAttribute _primary;

    public DerivedRangeAttribute(DerivateRangeStat derived, XpBasedAttribute primary)
    {
        _derivedStat = derived;
        _primary = primary;
    }

    public int min()
    {
        return _derivedStat.min(_primary);
    }

    public int max()
    {
        return _derivedStat.max(_primary);
    }

    public int value(IRandomGenerator rng)
    {
        return _derivedStat.value(_primary, rng);
    }
}
