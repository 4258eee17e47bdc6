public enum ADCVideoZoneType
{
	/// <summary>
	/// Values are explicit, so members keep their numbers if reordered.
	/// </summary>
	None = 0,
	Interstitial = 1,
	V4VC = 2
}
