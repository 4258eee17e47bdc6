using System.Collections.Generic;

public static class RandomUtils {

	/// <summary>
	/// A random element of the list, from index first on (0: any element).
	/// </summary>
	public static T sample<T>(List<T> list, int first) {
		return list[UnityEngine.Random.Range(first, list.Count)];
	}
}
