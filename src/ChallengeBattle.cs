/// <summary>
/// Holds one match's two fighters, its results and a seeded random generator. One of the three
/// initializers must run before the accessors are used. Initialize is for a played challenge,
/// InitBetting sets up a match with no human fighter, and InitTest takes an explicit seed and no
/// challenge. SetBattleResults then swaps in fetched results, keeps this battle's human index on
/// them, and reseeds the generator from the results' match seed.
/// </summary>
public class ChallengeBattle {
	private RandomGenerator _generator;
	private Challenge _challenge;
	private Fighter _fighter1;
	private Fighter _fighter2;
	private ChallengeMatchResults _results;
	private int _humanIndex;

	public void Initialize(Challenge challenge, Character player, Character adversary, int playerIndex, bool tutorialMode) {
		_challenge = challenge;
		_humanIndex = playerIndex;
		// Fighter index 0 is fighter1; the last argument marks the side at playerIndex as human,
		// so a playerIndex outside 0..1 leaves both sides non-human.
		_fighter1 = new Fighter(player, "fighter1", 0, playerIndex == 0);
		_fighter2 = new Fighter(adversary, "fighter2", 1, playerIndex == 1);
		_results = new ChallengeMatchResults();
		_results.humanIndex = _humanIndex;
		_generator = new RandomGenerator(challenge.MatchSeed);
	}

	public void InitBetting(Challenge challenge, Character player, Character adversary, bool tutorialMode) {
		_challenge = challenge;
		// With no human fighter, humanIndex 0 makes Won report whether fighter1 won.
		_humanIndex = 0;
		_fighter1 = new Fighter(player, "fighter1", 0, false);
		_fighter2 = new Fighter(adversary, "fighter2", 1, false);
		_results = new ChallengeMatchResults();
		_results.humanIndex = _humanIndex;
		_generator = new RandomGenerator(challenge.MatchSeed);
	}

	public void InitTest(Character player, Character adversary, int playerIndex, int matchSeed, bool tutorialMode) {
		_challenge = null;
		_humanIndex = playerIndex;
		_fighter1 = new Fighter(player, "fighter1", 0, playerIndex == 0);
		_fighter2 = new Fighter(adversary, "fighter2", 1, playerIndex == 1);
		_results = new ChallengeMatchResults();
		_results.humanIndex = _humanIndex;
		_generator = new RandomGenerator(matchSeed);
	}
	
	public void SetBattleResults(ChallengeMatchResults fightResults) {
		_results = fightResults;
		// The index is overwritten so that Won and other readers of the results compare against
		// this battle's human side.
		_results.humanIndex = _humanIndex;
		_generator.SetSeed(fightResults.match_seed);
	}

	public Challenge challenge {
		get { return _challenge; }
	}

	public Fighter fighter1 {
		get { return _fighter1; }
	}
	
	public Fighter fighter2 {
		get { return _fighter2; }
	}
	
	public int winnerIndex {
		get { return _results.winner; }
	}
	
	public RandomGenerator generator {
        get { return _generator; }
	}

	public ChallengeMatchResults results {
		get { return _results; }
	}

	public ChallengeRoundResults GetRoundResult(int round) {
		return _results.roundResults[round];
	}

	public Fighter GetFighter(int index) {
		// Any index other than 0 returns fighter2.
		return index == 0? _fighter1 : _fighter2;
	}

	public bool Won() {
		// Returns false before any results exist; with _humanIndex 1 and winner 1 it returns true.
		return _results != null && _results.winner == _humanIndex;
	}
}
