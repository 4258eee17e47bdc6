/*
 * Checks two shared services: the rate prompt counting wins it hears through the event publisher
 * singleton, and the seeded random generator's replay and inclusive ranges.
 */
using System.Collections.Generic;
using Xunit;

public class InfrastructureTests
{
	[Fact]
	public void MatchWonReachesRateUsUntilItUnregisters()
	{
		// The publisher is created only when absent, since another test may have made it already.
		if (Singleton<EventPublisher>.Instance == null)
			Singleton<EventPublisher>.CreateInstance();
		EventPublisher publisher = Singleton<EventPublisher>.Instance;
		var data = new PlayerData();
		var rateUs = new RateUs();
		rateUs.Initialize(data);

		publisher.notifyEvent(GameEvent.CHALLENGE_MATCH_WON);
		// Only the win counts, so the completed event leaves the count at 1.
		publisher.notifyEvent(GameEvent.CHALLENGE_MATCH_COMPLETED);
		Assert.Equal(1, data.LocalData.GetInt("RateUs_EventCount"));
		Assert.Equal(ClientConfig.Instance.GetVersionInt(), data.LocalData.GetInt("RateUS_Version"));

		// After ResetState the next win no longer reaches RateUs, and the count stays at 1.
		rateUs.ResetState();
		publisher.notifyEvent(GameEvent.CHALLENGE_MATCH_WON);
		Assert.Equal(1, data.LocalData.GetInt("RateUs_EventCount"));
	}

	/// <summary>
	/// Each call seeds a fresh generator, so equal seed and stream must yield equal eight-value
	/// sequences.
	/// </summary>
	static float[] Draws(long seed, int stream)
	{
		var rng = new RandomGenerator();
		rng.SetSeed(seed, stream);
		var draws = new float[8];
		for (int i = 0; i < draws.Length; i++)
			draws[i] = rng.Random();
		return draws;
	}

	[Fact]
	public void SameSeedAndStreamReplayTheMatchAndAnotherStreamDoesNot()
	{
		Assert.Equal(Draws(987654321, 2), Draws(987654321, 2));
		Assert.NotEqual(Draws(987654321, 2), Draws(987654321, 3));

		// Range includes max: a 1..3 roll gives every value from 1 to 3.
		var rng = new RandomGenerator(7);
		var seen = new SortedSet<int>();
		for (int i = 0; i < 200; i++)
			seen.Add(rng.Range(1, 3));
		Assert.Equal(new[] { 1, 2, 3 }, seen);
	}
}
