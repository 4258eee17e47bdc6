using UnityEngine;
public static class MathUtils {

	/// <summary>
	/// a / b rounded up, for a &gt;= 0 and b &gt; 0: 300000 / 10000 gives 30, 300001 / 10000 gives 31.
	/// </summary>
	public static int CeilIntDiv(int a, int b) {
		return (a + b - 1) / b;
	}

	/// <summary>
	/// a / b rounded up, and at least min (a cost that rounds to 0 still costs min).
	/// </summary>
	public static int CeilIntDiv(int a, int b, int min) {
		int q = CeilIntDiv(a, b);
		return q < min ? min : q;
	}

	/// <summary>
	/// The share of a wait still left, in percent rounded up (0 to 100): 1 hour left of 4 gives 25; 100 with no total.
	/// </summary>
	public static int PercentLeft(float left, float total) {
		return total > 0f ? Mathf.Clamp(Mathf.CeilToInt(100f * left / total), 0, 100) : 100;
	}
}
