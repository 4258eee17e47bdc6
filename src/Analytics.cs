using UnityEngine;

/// <summary>
/// The game's analytics events (design, value, resource source/sink, progression, first-time
/// events). No analytics service is behind it: every event is written to the log.
/// </summary>
public static class Analytics {

	public enum EventArea { NULL, GP }

	/// <summary>Where the last Facebook sign-in was started from.</summary>
	public static string fbSigninArea = "";

	/// <summary>Event names by match index and by upgrade level - 1.</summary>
	public static string[] MATCHES = Names("Match");
	public static string[] UPGRADES = Names("Upgrade");

	static string[] Names(string prefix) {
		string[] a = new string[10];
		for (int i = 0; i < a.Length; i++)
			a[i] = prefix + (i + 1);
		return a;
	}

	static void Log(string kind, params object[] parts) {
		Debug.Log("[Analytics] " + kind + " " + string.Join(":", parts));
	}

	public static void SendDesignEvent(EventArea area, string evt, params object[] parts) {
		SendDesignEvent(area, 0, 0, evt, parts);
	}

	/// <summary>value is the event's worth in coins.</summary>
	public static void SendDesignEvent(EventArea area, int value, string evt, params object[] parts) {
		SendDesignEvent(area, value, 0, evt, parts);
	}

	public static void SendDesignEvent(EventArea area, int coins, int gems, string evt, params object[] parts) {
		Log("design", area, coins, gems, evt, string.Join(":", parts));
	}

	public static void SendValueEvent(EventArea area, string evt, params object[] parts) {
		Log("value", area, evt, string.Join(":", parts));
	}

	public static void SendOptionalEvent(EventArea area, string category, string step, bool once = false) {
		Log("optional", area, category, step, once);
	}

	public static void SendFTE(string firstTimeEvent, bool send = true) {
		Log("fte", firstTimeEvent, send);
	}

	/// <summary>currency is "coins", "bucks" or "energy".</summary>
	public static void Source(string currency, int amount, string itemType, string itemId) {
		Log("source", currency, amount, itemType, itemId);
	}

	public static void Sink(string currency, int amount, string itemType, string itemId) {
		Log("sink", currency, amount, itemType, itemId);
	}

	public static void Progression_Start(string id, int score) {
		Log("progression start", id, score);
	}

	public static void Progression_Complete(string id, int score) {
		Log("progression complete", id, score);
	}

	public static void Progression_Fail(string id, int score) {
		Log("progression fail", id, score);
	}

	public static void StartFirstSession(ulong userId) {
		Log("first session", userId);
	}

	public static void SetCustom2() {
		Log("custom2");
	}

	public static string GetLoginPlatform() {
		return PlatformUtils.CurrentPlatformName();
	}

	public static string MiniName(string minigameType) {
		return minigameType;
	}

	public static string RankingCategory(string category) {
		return category;
	}
}
