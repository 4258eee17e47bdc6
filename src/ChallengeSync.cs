/// <summary>
/// Command that sends a GET request to /challenges/running.
/// </summary>
public class ChallengeSync: ChallengeCommand {

	private string _challenge_id;
	private int _fight_id;
	
	public ChallengeSync (): base(HttpVerb.Get, "/challenges/running")
	{
		
	}



}
