/// <summary>
/// What a challenge list row shows (AbstractChallengeListItem.RefreshData): the challenge's
/// description and its state, checked in the order locked, completed, recovery (waiting for its
/// unlock time), running, available.
/// </summary>
public class ChallengeItemData
{
	public ChallengeDescription desc;
	public bool locked;
	public bool completed;
	public bool recovery;
	public bool running;
	public bool available;
}
