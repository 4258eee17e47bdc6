namespace ChartboostSDK
{
	public enum CBStatusBarBehavior
	{
		/// <summary>
		/// default(int) is 0, so an unset value reads as Ignore.
		/// </summary>
		Ignore = default(int),
		RespectButtons = 1,
		Respect = 2
	}
	
}
