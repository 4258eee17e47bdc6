/// <summary>
/// Grade of a minigame hit, best first. The values index Mini03_GameController's 5 x 5 outcome
/// table, so Null (a miss) must stay last.
/// </summary>
public enum QTERank
{
	Perfect,
	Good,
	Normal,
	Bad,
	Null
}
