/// <summary>
/// Posts a new nickname to /account/nickname as the "nick" argument and keeps it readable through
/// Nick.
/// </summary>
public class ChangeNickName : ChallengeCommand
{
	private string nick;
	
	public ChangeNickName(string nickname) : base(HttpVerb.Post, "/account/nickname")
	{
		nick = nickname;
		SetArg("nick", nick);
	}

	public string Nick
	{
		get { return nick; }
	}
}
