// Stands in for the Tapjoy SDK (TapjoyUnity): it connects by itself at the app's start (the auto-connect,
// done by the plug-in runner's start) and on Connect (OnConnectSuccess on the next frame); a
// placement's content is ready on the frame after it is requested while connected, and shown content
// is dismissed on the next frame. No offer is ever completed, so nothing is credited through it.
using System;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		public static event Action OnConnectSuccess;

		public static bool IsConnected { get; private set; }

		/// <summary>A reset ends the process's connection and drops its listeners.</summary>
		internal static void Reset() { OnConnectSuccess = null; IsConnected = false; TJPlacement.Reset(); }

		public static void Connect()
		{
			PluginRunner.Later(() => {
				IsConnected = true;
				if (OnConnectSuccess != null) OnConnectSuccess();
			});
		}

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
		bool ready;

		TJPlacement(string name) { this.name = name; }

		internal static void Reset() { OnContentShow = OnContentDismiss = OnContentReady = null; OnRequestFailure = null; }

		public static TJPlacement CreatePlacement(string name) { return new TJPlacement(name); }

		public string GetName() { return name; }

		public void RequestContent()
		{
			PluginRunner.Later(() => {
				ready = Tapjoy.IsConnected;
				if (ready && OnContentReady != null) OnContentReady(this);
				else if (!ready && OnRequestFailure != null) OnRequestFailure(this, "not connected");
			});
		}

		public void ShowContent()
		{
			if (!ready) return;
			ready = false;
			if (OnContentShow != null) OnContentShow(this);
			PluginRunner.Later(() => { if (OnContentDismiss != null) OnContentDismiss(this); });
		}

		public bool IsContentAvailable() { return ready; }
		public bool IsContentReady() { return ready; }
	}
}
