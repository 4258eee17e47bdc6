/*
 * Holds small shared types: an error code and a response status, both 0 by default, with one
 * shared Empty response, and the GET command for /me/data.
 */
using BC_Json;

public class CommandError
{
    public int errorCode;
    
    public CommandError()
    {
        errorCode = 0;
    }
    
    public CommandError(int statuCode)
    {
        errorCode = statuCode;
    }
    

}


public class ResponseData 
{
	public int status;
	
	public ResponseData()
	{
		status = 0;
	}
	
	public static ResponseData	Empty = new ResponseData();
}
 
public class FetchPlayerData : ChallengeCommand
{
	public FetchPlayerData() : base(HttpVerb.Get, "/me/data")
	{
	}
}
