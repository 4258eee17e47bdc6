/// <summary>
/// Source of the fight's random draws.
/// </summary>
public interface IRandomGenerator {

	/// <summary>A number in [0, 1).</summary>
	float Random();

	/// <summary>An integer from min to max, both included.</summary>
	int Range(int min, int max);
}
