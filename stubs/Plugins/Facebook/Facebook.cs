// Stands in for the Facebook SDK: Facebook.Unity's result types, AccessToken, HttpMethod and
// FacebookDelegate<T>, plus one global FB holding both the Facebook.Unity calls and the older
// FB.AppRequest/FBResult call (a global FB hides Facebook.Unity.FB in the game's files).
// Sign-in: each device (its data folder, Application.persistentDataPath) has a Facebook identity of
// its own, made on first use and kept in the folder's facebook.txt with its session, as the SDK keeps
// its session; the identities used in this process know each other. Login signs the device's identity
// in (a token, the permissions asked for, its user id), LogOut ends the session. The Graph API answers
// from those identities: /me/friends (the others who are signed in), /me/invitable_friends (the
// others), /me/apprequests (the requests sent to this user) and DELETE /<request id>; AppRequest
// records one request per recipient. Answers come on the next frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.Unity;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result);

	public enum HttpMethod { GET, DELETE }

	/// <summary>The device's session while its identity is signed in, else null.</summary>
	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get { return FB.Device.token; } }

		public string TokenString { get; internal set; }
		public string UserId { get; internal set; }
		public IEnumerable<string> Permissions { get; internal set; }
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
	/// <summary>A Facebook user: id and name, and the session of the device it belongs to (null when signed out).</summary>
	internal class Identity
	{
		public string id, name;
		public AccessToken token;
	}

	static readonly Dictionary<string, Identity> known = new Dictionary<string, Identity>();
	static readonly List<Dictionary<string, object>> requests = new List<Dictionary<string, object>>();
	static Identity device;
	static string devicePath;

	/// <summary>The identity of the device whose data folder is in use, read from (or made in) that folder.</summary>
	internal static Identity Device
	{
		get
		{
			string path = Path.Combine(Application.persistentDataPath, "facebook.txt");
			if (device == null || path != devicePath) {
				devicePath = path;
				bool made = !File.Exists(path);
				string[] lines = made ? new[] { NewId() } : File.ReadAllLines(path);
				if (!known.TryGetValue(lines[0], out device))
					known[lines[0]] = device = new Identity { id = lines[0], name = "User " + lines[0] };
				device.token = lines.Length < 3 ? null : new AccessToken { UserId = device.id, TokenString = lines[1], Permissions = lines[2].Split(',') };
				if (made) Save();
			}
			return device;
		}
	}

	static string NewId() { return System.Random.Shared.NextInt64(100000000000000, 999999999999999).ToString(); }

	static void Save()
	{
		File.WriteAllLines(devicePath, device.token == null ? new[] { device.id } : new[] { device.id, device.token.TokenString, string.Join(",", device.token.Permissions) });
	}

	static Dictionary<string, object> User(Identity user)
	{
		return new Dictionary<string, object> { ["id"] = user.id, ["name"] = user.name };
	}

	public static bool IsInitialized { get; private set; }
	public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

	public static void Init() { IsInitialized = true; }

	public static void ActivateApp() { }

	/// <summary>Signs the device's identity in with the permissions it holds and those asked for.</summary>
	public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
	{
		Identity me = Device;
		me.token = new AccessToken { UserId = me.id, TokenString = Guid.NewGuid().ToString("N"), Permissions = (me.token == null ? permissions : me.token.Permissions.Union(permissions)).ToList() };
		Save();
		Answer(callback, new Result());
	}

	public static void LogOut()
	{
		Device.token = null;
		Save();
	}

	/// <summary>The Graph paths the game asks for, answered from the identities and requests of this process; others fail.</summary>
	public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
	{
		Identity me = Device;
		// Signed out, every call fails.
		string path = me.token == null ? null : query.Split('?')[0];
		List<object> data = null;
		if (method == HttpMethod.DELETE)
			data = requests.RemoveAll(q => "/" + q["id"] == path) > 0 ? new List<object>() : null;
		else if (path == "/me/friends")
			data = known.Values.Where(o => o != me && o.token != null).Select(o => { var u = User(o); u["installed"] = true; return (object)u; }).ToList();
		else if (path == "/me/invitable_friends")
			data = known.Values.Where(o => o != me).Select(o => (object)User(o)).ToList();
		else if (path == "/me/apprequests")
			data = requests.Where(q => (string)((Dictionary<string, object>)q["to"])["id"] == me.id).Cast<object>().ToList();
		Answer(callback, data == null ? new Result { Error = "Graph request " + query + " failed" } : new Result { ResultDictionary = new Dictionary<string, object> { ["data"] = data } });
	}

	/// <summary>The app was not opened from a link.</summary>
	public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback) { Answer(callback, new Result()); }

	/// <summary>The request dialog sent: one request per recipient (id "<request>_<recipient>"), answered as not cancelled.</summary>
	public static void AppRequest(string message, string[] to, object filters, string[] excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<FBResult> callback)
	{
		Identity me = Device;
		string request = NewId();
		foreach (string id in to)
			requests.Add(new Dictionary<string, object> {
				["id"] = request + "_" + id, ["from"] = User(me), ["to"] = new Dictionary<string, object> { ["id"] = id },
				["data"] = data, ["created_time"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssK"),
			});
		Answer(callback, new FBResult { Text = "{}" });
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
