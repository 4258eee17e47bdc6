/// <summary>
/// Seeded random numbers on a PCG32 generator. A challenge seeds it with its seed and the match
/// index as the stream, so each match draws its own sequence, the same on every device and reload.
/// </summary>
public class RandomGenerator : IRandomGenerator {

	Rng.Pcg32 pcg;

	public RandomGenerator() : this(0) {
	}

	public RandomGenerator(long seed) {
		SetSeed(seed);
	}

	public void SetSeed(long seed) {
		SetSeed(seed, 0);
	}

	public void SetSeed(long seed, int stream) {
		pcg = new Rng.Pcg32(seed, stream);
	}

	/// <summary>
	/// The top 24 bits of a draw scaled to [0, 1); a float holds them exactly, so 1 is never
	/// returned.
	/// </summary>
	public float Random() {
		return (pcg.next() >> 8) * (1f / 16777216f);
	}

	public int Range(int min, int max) {
		return min + (int)(Random() * (max - min + 1));
	}
}
