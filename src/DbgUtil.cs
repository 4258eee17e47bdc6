using UnityEngine;

/// <summary>
/// Debug messages to the engine log.
/// </summary>
public static class DbgUtil {

	/// <summary>
	/// With arguments the message is a format string; without, it is logged as it is.
	/// </summary>
	public static void Error(string msg, params object[] args) {
		Debug.LogError(args.Length == 0 ? msg : string.Format(msg, args));
	}

	public static void Warning(string msg) {
		Debug.LogWarning(msg);
	}

	public static void LogBlue(string msg) {
		Debug.Log("<color=blue>" + msg + "</color>");
	}
}
