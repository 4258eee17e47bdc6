/*
 * Command types for betting and credit purchases. Each fixes an HTTP verb and a server path, adds
 * its arguments through ChallengeCommand, and is sent like any other AsyncCommand.
 */
using UnityEngine;
using System.IO;
using BC_Json;

public class GetBettingActivity : ChallengeCommand
{
	public GetBettingActivity () : base ( HttpVerb.Get, "/betting/activity")
	{
	}
}

public class StartBetChallenge : ChallengeCommand
{
	public BettingMatch match;

	public StartBetChallenge ( BettingMatch bettingMatch, string fighter, int coinsBet) : base ( HttpVerb.Post)
	{
		match = bettingMatch;

		// The match id goes into the path, so a match with id 42 posts to "/betting/bets/42".
		Path = string.Format ("/betting/bets/{0}", bettingMatch.matchId);

		SetArg ("fighter", fighter);
		SetArg ("bet", coinsBet);
	}
}

public class CompleteBet : ChallengeCommand
{
	public CompleteBet()  : base ( HttpVerb.Post)
	{
		Path = string.Format ("/betting/current/completed");
	}
}

public class UnlockBetting: ChallengeCommand
{
	public UnlockBetting () : base ( HttpVerb.Post, "/betting/unlock")
	{
	}
}

public class NewDailyBetting: ChallengeCommand
{
	public NewDailyBetting () : base ( HttpVerb.Get, "/betting/new")
	{
	}
}

public class BettingSetResults: ChallengeCommand
{
	public BettingSetResults (string jsonData) : base ( HttpVerb.Post, "/betting/current/results" )
	{
		// The results travel as one argument holding the already-serialized string.
		SetArg ("match_results", jsonData);
	}
}

public class BuyCredits : ChallengeCommand
{
	CreditsSKU	creditSku;

	/// <summary>
	/// The SKU id becomes the last path segment, and the SKU itself is kept and exposed through
	/// SKU.
	/// </summary>
	public BuyCredits( CreditsSKU sku ) : base ( HttpVerb.Post, "/me/credits/purchase/" + sku.id)
	{
		creditSku = sku;
	}

	public CreditsSKU SKU 
	{
		get { return creditSku; }
	}
}
