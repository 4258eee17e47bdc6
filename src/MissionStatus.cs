/// <summary>
/// State of a mission: running, completed (reward waiting) or redeemed.
/// </summary>
public enum MissionStatus
{
	RUNNING,
	COMPLETED,
	REDEEMED
}
