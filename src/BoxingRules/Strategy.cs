namespace BoxingRules
{
	/// <summary>
	/// Fight strategies: Attack1 and Defense1 are the super attack and super defense, Attack2 and
	/// Defense2 the plain ones, None the balanced stance. Each has its CombatRules table.
	/// </summary>
	public enum Strategy
	{
		None,
		Attack1,
		Attack2,
		Defense1,
		Defense2
	}
}
