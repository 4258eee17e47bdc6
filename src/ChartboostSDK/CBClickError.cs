namespace ChartboostSDK
{
	public enum CBClickError
	{
		/// <summary>
		/// default(int) is 0, so an unset value reads as UriInvalid.
		/// </summary>
		UriInvalid = default(int),
		UriUnrecognized = 1,
		AgeGateFailure = 2,
		Internal = 3
	}

}
