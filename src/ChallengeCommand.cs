/*
 * Parses a server reply to a challenge request, for example a result submission. The reply's
 * status is read first: status 500 records and logs the error number, and sends an analytics
 * design event for error numbers 90 and 91. Any other status stores the reply's "result" value
 * instead.
 */
using System;
using BC_Json;

/// <summary>
/// チャレンジ通信機能を提供するコマンド.
/// </summary>
/// <remarks>
/// チャレンジの結果送信などで使用することを想定.
/// </remarks>
public class ChallengeCommand : HttpCommand
{
	//============================================================
	// Constructor
	//============================================================
	public ChallengeCommand(HttpVerb method, string path) : base(method, path, true)
	{}

	/// <summary>
	/// Same as the constructor above, but without a path argument.
	/// </summary>
	public ChallengeCommand(HttpVerb method) : base(method, true)
	{}
	
	//============================================================
	// Protected methods
	//============================================================
	// ### ChallengeCommand Protected
	protected override void SetTextData(string data)
	{
		JsonObject jsonObject = op.Deserialize(data) as JsonObject;

		// A missing "status" gives 0, which takes the non-error branch.
		Status = jsonObject.ParseInt("status", 0);
		if(Status == 500)
		{
			// A missing "error" gives 0; it is logged, but no analytics event is sent.
			ErrNo = jsonObject.ParseInt("error", 0);
			DbgUtil.Error("Server Error. ErrorCode {0}", ErrNo.ToString());
			if (ErrNo == 90)
			{
				DbgUtil.Error("Client/Server data not synchronized. NOT ENOUGH VIRTUAL CURRENCY");
				Analytics.SendDesignEvent(Analytics.EventArea.NULL, "ERROR:NO_CURRENCY");
			}
			else if (ErrNo == 91)
			{
				DbgUtil.Error("Client/Server data not synchronized. NOT ENOUGH ENERGY");
				Analytics.SendDesignEvent(Analytics.EventArea.NULL, "ERROR:NO_ENERGY");
			}
		}
		else
		{
			// Reached for every status except 500, including 200 and the default 0.
			jsonObject.TryGetValue("result", out _result);
		}
	}
	
	//============================================================
	// Private methods
	//============================================================
	// ### ChallengeCommand Private
	private void ParseJSON(JsonObject jsonObject)
	{
	}
	
	//============================================================
	// Dynamic Structs
	//============================================================
	public class InvalidDataError : Exception
	{
		public InvalidDataError()
		{}
	}
}
