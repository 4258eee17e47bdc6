namespace ChartboostSDK
{
	public enum CBLevelType
	{
		/// <summary>
		/// Numbering starts at 1, so the others are 2 to 5 and zero matches no member.
		/// </summary>
		HIGHEST_LEVEL_REACHED = 1,
		CURRENT_AREA,
		CHARACTER_LEVEL,
		OTHER_SEQUENTIAL,
		OTHER_NONSEQUENTIAL,
	}

}
