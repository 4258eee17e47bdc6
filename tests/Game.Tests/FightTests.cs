using System.Collections.Generic;
using BC_Json;
using BoxingRules;
using UnityEngine;
using Xunit;

/// <summary>
/// Whole matches from the data tables, played by the fight scene's own BoxingSimulation as it
/// finishes a skipped or betting match: BattleLogic set up as Play sets it (CombatRules tables, a
/// ChallengeBattle with its seeded RandomGenerator), rounds until a KO or the round limit, then
/// ComputeMatchResults.
/// </summary>
[Collection("Headless")]
public class FightTests
{
	public FightTests()
	{
		Headless.ResetAll();
		TestDatabase.Load();
		if (Singleton<CharacterManager>.Instance == null)
			Singleton<CharacterManager>.CreateInstance();
		Singleton<CharacterManager>.Instance.Initialize();
	}

	static Character Boxer(string name, int statXp)
	{
		Character c = CharacterManager.CreateCharacter();
		c.id = name;
		c.Name = name;
		c.Weight = "LIGHT";
		foreach (XpBasedAttribute stat in c.GetStats().Values)
			stat.SetCurrentXp(statXp);
		c.ComputeTrainingLevel();
		return c;
	}

	static ChallengeMatchResults Play(int playerXp, int adversaryXp, int seed)
	{
		ChallengeBattle battle = new ChallengeBattle();
		battle.InitTest(Boxer("player", playerXp), Boxer("adversary", adversaryXp), 0, seed, false);
		BoxingSimulation sim = TestGame.Simulation(battle);
		sim.Logic.interactiveSim = true;
		sim.ContinueMatchSimulation();
		return battle.results;
	}

	static string Json(ChallengeMatchResults r)
	{
		return op.Serialize(r.ToJSON());
	}

	[Fact]
	public void SameSeedPlaysTheSameMatch()
	{
		for (int seed = 1; seed <= 3; seed++)
			Assert.Equal(Json(Play(600, 600, seed)), Json(Play(600, 600, seed)));
		Assert.NotEqual(Json(Play(600, 600, 1)), Json(Play(600, 600, 2)));
	}

	[Fact]
	public void MuchStrongerBoxerWins()
	{
		for (int seed = 1; seed <= 5; seed++)
		{
			Assert.Equal(0, Play(1400, 0, seed).winner);
			Assert.Equal(1, Play(0, 1400, seed).winner);
		}
	}

	/// <summary>
	/// The adversary's punches all miss (as forceMissAttackAI makes them) at a player left with 1 HP: no knockdown,
	/// and none of them counts as damage the player's defense reduced.
	/// </summary>
	[Fact]
	public void MissedPunchesNeitherKnockDownNorCountAsDefense()
	{
		ChallengeBattle battle = new ChallengeBattle();
		battle.InitTest(Boxer("player", 600), Boxer("adversary", 600), 0, 1, false);
		BattleLogic logic = TestGame.Simulation(battle).Logic;
		logic.forceMissAttackAI = true;
		logic.InitNewRound();
		Fighter player = logic.GetFighter(0), adversary = logic.GetFighter(1);
		player.ApplyDamage(player.hp.current - 1);
		for (int i = 0; i < 20; i++)
		{
			logic.SelectRandomAIAttack(adversary, player);
			logic.StartNewAttack(adversary.attackData, adversary);
			Assert.Equal(0, logic.DamageAndKo(player, adversary.attackData, player.defenseData));
			Assert.False(logic.koHit);
		}
		logic.EndRound();
		Assert.Equal(0, battle.results.defenseBonus);
	}

	[Fact]
	public void ResultsCarryWhatChallengeSetResultsSends()
	{
		ChallengeMatchResults r = Play(1400, 120, 11);
		int rounds = new SimParams().NUM_ROUNDS;
		Assert.Equal(0, r.winner);
		Assert.InRange(r.roundResults.Count, 1, rounds);
		Assert.True(r.ko || r.roundResults.Count == rounds);
		Assert.Equal(r.ko, r.roundResults[r.roundResults.Count - 1].adversaryKO);
		Assert.Equal(r.roundWinScore + r.koBonus + r.attackBonus + r.defenseBonus, r.matchScoreBase);
		Assert.True(r.matchScoreBase > 0);

		// As CompleteChallengeMatch posts it (match_results) and the server reads it back.
		JsonObject sent = op.Deserialize(Json(r)) as JsonObject;
		foreach (string key in new[] { "matchScore", "matchScoreBase", "numKO", "numRoundsWon", "koBonus", "attackBonus",
			"defenseBonus", "roundWinScore", "humanIndex", "flags", "roundResults", "match_seed", "winner", "ko", "skip1", "skip2", "useSponsored" })
			Assert.True(sent.ContainsKey(key), key);
		ChallengeMatchResults back = new ChallengeMatchResults();
		back.ParseFromJSON(sent);
		Assert.Equal(r.winner, back.winner);
		Assert.Equal(r.numRoundsWon, back.numRoundsWon);
		Assert.Equal(r.roundResults.Count, back.roundResults.Count);
		Assert.Equal(r.roundResults[0].playerScore, back.roundResults[0].playerScore);
	}
}
