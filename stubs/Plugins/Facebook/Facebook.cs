// Stands in for the Facebook SDK: Facebook.Unity's result types, AccessToken, HttpMethod and
// FacebookDelegate<T>, plus one global FB holding both the Facebook.Unity calls and the older
// FB.AppRequest/FBResult call (a global FB hides Facebook.Unity.FB in the game's files).
// Offline sign-in: Init succeeds, the user stays logged out, and Login answers as the SDK does when
// the user cancels. Answers come on the next frame.
using System;
using System.Collections.Generic;
using Facebook.Unity;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result);

	public enum HttpMethod { GET, DELETE }

	/// <summary>Nobody signs in offline: CurrentAccessToken stays null.</summary>
	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; }

		public string TokenString { get; }
		public string UserId { get; }
		public IEnumerable<string> Permissions { get; }
	}

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface IGraphResult : IResult { IList<object> ResultList { get; } }
	public interface ILoginResult : IResult { }
	public interface IAppLinkResult : IResult { string TargetUrl { get; } }
	public interface IAppInviteResult : IResult { }
	public interface IAppRequestResult : IResult { }

	internal class Result : IGraphResult, ILoginResult, IAppLinkResult, IAppInviteResult, IAppRequestResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
		public IDictionary<string, object> ResultDictionary { get; set; }
		public IList<object> ResultList { get; set; }
		public string TargetUrl { get; set; }
	}
}

/// <summary>The SDK 6 result of FB.AppRequest: Text is the JSON answer.</summary>
public class FBResult
{
	public string Error { get; internal set; }
	public string Text { get; internal set; }
}

public static class FB
{
	public static bool IsInitialized { get; private set; }
	public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

	public static void Init() { IsInitialized = true; }

	public static void ActivateApp() { }

	public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
	{
		Answer(callback, new Result { Cancelled = true });
	}

	public static void LogOut() { }

	/// <summary>No network: every Graph call fails.</summary>
	public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
	{
		Answer(callback, new Result { Error = "Graph API unavailable offline" });
	}

	/// <summary>The app was not opened from a link.</summary>
	public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback) { Answer(callback, new Result()); }

	/// <summary>The request dialog is cancelled.</summary>
	public static void AppRequest(string message, string[] to, object filters, string[] excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<FBResult> callback)
	{
		Answer(callback, new FBResult { Text = "{\"cancelled\":true}" });
	}

	public static class Mobile
	{
		/// <summary>The invite dialog is cancelled.</summary>
		public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
		{
			Answer(callback, new Result { Cancelled = true });
		}
	}

	static void Answer<T>(FacebookDelegate<T> callback, T result)
	{
		if (callback != null) PluginRunner.Later(() => callback(result));
	}
}
