/*
 * Data types for a tournament board. UserTournament owns the participant list: UpdateParticipants
 * parses the server entries into reused participant objects and picks out the local player. It
 * then refreshes that player's score from local data. Sort orders everyone by rankValue, renumbers
 * ranks, measures how far the player moved and reports group changes to analytics. Groups map
 * inclusive rank ranges to outcomes, and TournamentFinalPlacement carries a finished tournament's
 * result.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using BC_Json;
using UnityEngine;
using RenmeVia;

public class TournamentFinalPlacement
{
	public int position;
	public TournamentCategory nextCategory;
	public bool promoted;
	public bool regression;
	public VirtualCurrency.Credits reward = VirtualCurrency.Zero;
}

public class TournamentPartecipant : ParticipantDetails, JsonParsable
{
	/// <summary>
	/// Raw score from the server; points reports it minus _initial_points.
	/// </summary>
	private int _points;
	private int _initial_points;
	public int rank;
	public long rankValue;
	public int index;
	public int bits;
	
	public bool isPlayer
	{
		// True only when bit 1 is set and bit 2 is clear: bits 1 or 5 give true, bits 3 give
		// false.
		get { return (bits & 1) != 0 && (bits & 2) == 0; }
	}
	
	public void ParseFromJSON( object data )
	{
		BC_Json.JsonObject info = data as BC_Json.JsonObject;
        
		_points = info.ParseInt("score", 0);
		_initial_points = info.ParseInt("initial_score", 0);
		name = info.ParseString("name",null);
		fbId = info.ParseString("fbUserId",null);
		userId = info.ParseULong("user_id",0);
		index = info.ParseInt("index",0);
		rankValue = info.ParseLong("rank_value",0);
		bits = info.ParseInt("bits",0);

		// Without a "rank" key, the previous rank is kept; UpdateParticipants renumbers ranks
		// anyway.
		if (info.ContainsKey ("rank")) {
			rank = info.ParseInt("rank",0);
		}
	}
	
	public static int SortByScore(TournamentPartecipant p1, TournamentPartecipant p2)
	{
		// Arguments are swapped so the list sorts by descending rankValue.
		return p2.rankValue.CompareTo (p1.rankValue);
	}
	
	public void update(string fb, int score)
	{
		fbId = fb;
		_points = score;
		long p0 = _points - _initial_points;
		// Gained points fill the high bits and index the low ten bits, so points decide order and
		// index only breaks ties while it stays below 1024. Example: score 150, initial 100, index
		// 7 gives 50*1024+7 = 51207.
		rankValue = (p0 << 10) + index;
	}

	public int points
	{
		get { return _points - _initial_points; }
	}
}

public class UserTournament
{
	public enum Status
	{
        DONE = 0,
		RUNNING = 1,
		COMPLETED = 2
	};

	/// <summary>
	/// Why the player is in this tier: the redeem outcomes (as TournamentManager's PROMOTED,
	/// DROPPED and SAME) or a newly unlocked category; NONE when the server sent none.
	/// </summary>
	public enum Condition
	{
		NONE = -1,
		PROMOTED,
		DROPPED,
		SAME,
		UNLOCK_CATEGORY
	}

	public string tier;
	public TournamentCategory category;
	public TournamentCategory prevCategory;
	public TournamentCategory nextCategory;
	
	public DateTime startDate;
	public DateTime endDate;
	public TournamentPartecipant userData;
	public TournamentGroup[] groups;
	public List<TournamentPartecipant> mParticipants;
	public int finalGroup;

	/// <summary>
	/// NONE until something sets a reason.
	/// </summary>
	public Condition condition = Condition.NONE;

	/// <summary>
	/// -1 marks "not recorded yet"; the first Sort fills both in.
	/// </summary>
	private int lastPos = -1;
	private int lastGroup = -1;
	private Status status = Status.DONE;
	private bool changed = false;
	private int deltaPos = 0;

	public void setStatus(int value)
	{
		status = (Status)value;
	}

	public void setStatus(Status value)
	{
		status = value;
	}
	
	public bool isChanged
	{
		get { return changed; }
		set { changed = value; }
	}
    
	public bool isPositionChanged
	{
		get { return deltaPos != 0;}
		// Assigning any value acknowledges the move: the delta clears and the current rank becomes
		// the new baseline.
		set { deltaPos = 0; lastPos = userData.rank; }
	}
	
	public int positionDelta
	{
		get { return deltaPos; }
	}
	
	public bool isRunning
	{
		get { return status == Status.RUNNING;	}
	}
	
	public bool isCompleted
	{
		get { return status == Status.COMPLETED;	}
	}
	
	public bool isDone
	{
		get { return status == Status.DONE;	}
	}

	public bool hasResults
	{
		get 
		{ 
            return finalGroup != -1; 
        }
	}
	
	public int getPosition()
	{
		return userData.rank;
	}
	
	public int getGroupIndex()
	{
		// Returns the first group whose inclusive range holds the player's rank, or -1 when none
		// does.
		for (int i=0; i<groups.Length; ++i)
		{
			TournamentGroup g = groups[i];
			if (g.minBoardPosition <= userData.rank && userData.rank <= g.maxBoardPosition)
				return i;
		}
		return -1;
	}
	
	public string getGroup()
	{
		int index = getGroupIndex ();
		if (index >= 0)
		{
			return groups[index].id;
		}
		return string.Empty;
	}

	public int getMaxPositionForPromotion(){
		int i=0;
		int maxPosition=0;
		
		// Walks the leading run of promoting groups and returns the last one's bottom rank, so it
		// relies on groups being ordered by rank. Example: groups 1–3 and 4–5 promote and 6–20
		// does not, which returns 5; if the first group does not promote, the result is 0.
		while(i<groups.Length && groups[i].promoteToNextCategory){
			maxPosition = groups[i].maxBoardPosition;
			++i;
		}
		
		return maxPosition;
	}
	
	public void UpdateParticipants( IList<object> partecipants)
	{
		if(mParticipants == null)
		{
			// The list is created on the first call and grows when later calls list more
			// participants.
			mParticipants = new List<TournamentPartecipant>( 30 );
		}

		// The list only grows, reusing existing objects so references held elsewhere stay valid.
		while( mParticipants.Count < partecipants.Count )
			mParticipants.Add( new TournamentPartecipant() );
		
		for( int n = 0; n < partecipants.Count; ++n )
		{
			mParticipants[n].ParseFromJSON( partecipants[n] );

			// Provisional rank from server order; Sort replaces it.
			mParticipants[n].rank = n+1;
			if (mParticipants[n].isPlayer)
			{
				// If several entries are flagged as the player, the last one wins.
				userData = mParticipants[n];
			}
		}
		
		UpdateLocalUser();
		Sort ();		
	}
	
	public void UpdateLocalUser()
	{
		// When bit 8 is clear, the server score is replaced by the local global score, which also
		// recomputes rankValue.
		if ((userData.bits & 8)==0)
		{
			int score = Singleton<PlayerData>.Instance.Scores.GetGlobalScore();
			string fbId = Singleton<PlayerData>.Instance.Player.fbUserID;
			userData.update(fbId, score);
		}
	}

	public void Sort()
	{
		mParticipants.Sort( TournamentPartecipant.SortByScore );
		for (int i=0; i<mParticipants.Count; ++i)
		{
			mParticipants[i].rank = i + 1;
		}
		
		changed = true;
		
		// On the first sort the baseline is the current rank, so the delta starts at 0. The delta
		// is positive when the player moved up: lastPos 8 and rank 5 give +3. lastPos changes only
		// when isPositionChanged is assigned, so the delta accumulates across sorts until
		// acknowledged.
		if (lastPos < 0)
		{
			lastPos = userData.rank;
		}
		deltaPos = lastPos - userData.rank;
		// A higher group index means a lower band, so a rise in index is reported as GroupDown.
		if (lastGroup == -1)
		{
			lastGroup = getGroupIndex ();
		}
		else if (deltaPos != 0)
		{
			int newGp = getGroupIndex ();
			if (newGp > lastGroup)
			{
				Analytics.SendDesignEvent(Analytics.EventArea.GP, "TOURNAMENT", "GroupDown", tier, groups[newGp].id);
			}
			else if (newGp < lastGroup)
			{
				Analytics.SendDesignEvent(Analytics.EventArea.GP, "TOURNAMENT", "GroupUp", tier, groups[newGp].id);
			}
			lastGroup = newGp;
		}
		
	}
};
