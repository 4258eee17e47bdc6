// Stands in for the Tapjoy SDK (TapjoyUnity): offline it never connects and no placement has content,
// so the offer wall is "not available".
using System;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		public static event Action OnConnectSuccess;

		public static bool IsConnected { get { return false; } }

		public static void Connect() { }
		public static void SetUserID(string userId) { }
		public static void SetUserLevel(int level) { }
		public static void SetUserCohortVariable(int variableIndex, string value) { }
		public static void TrackEvent(string name, long value) { }
	}

	public class TJPlacement
	{
		public static event Action<TJPlacement> OnContentShow, OnContentDismiss, OnContentReady;
		public static event Action<TJPlacement, string> OnRequestFailure;

		readonly string name;

		TJPlacement(string name) { this.name = name; }

		public static TJPlacement CreatePlacement(string name) { return new TJPlacement(name); }

		public string GetName() { return name; }
		public void RequestContent() { }
		public void ShowContent() { }
		public bool IsContentAvailable() { return false; }
		public bool IsContentReady() { return false; }
	}
}
