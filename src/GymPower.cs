using System.Globalization;
using UnityEngine;

/// <summary>
/// The gym's power: a multiplier on every match score (1 = 100%), set by the server and raised
/// locally by the score table's increment whenever one of the player's boxers levels up.
/// </summary>
public class GymPower
{
	public float current = 1f;

	public void UpdatePower(Character boxer)
	{
		current += Singleton<GameDatabase>.Instance.ScoreSystem.gpTable.GetIncrement(boxer.Weight, boxer.level);
	}

	/// <summary>E.g. 1.25 gives "125%".</summary>
	public static string ToPercent(float power)
	{
		return Mathf.RoundToInt(power * 100f) + "%";
	}

	/// <summary>E.g. 1.25 gives "x1.25".</summary>
	public static string ToString(float power)
	{
		return "x" + power.ToString("0.00", CultureInfo.InvariantCulture);
	}

	public override string ToString()
	{
		return ToString(current);
	}
}
