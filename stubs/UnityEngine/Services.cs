// Stand-in for the engine services: Debug, PlayerPrefs, Resources, ResourceRequest, TextAsset,
// Application, SystemInfo, Input, WWW, AssetBundle. Headless: no network, a temp data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace UnityEngine
{
	public static class Debug
	{
		// number of LogError*/LogException calls so far (tests count errors with it)
		public static int ErrorCount;
		public static bool isDebugBuild { get { return true; } }
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Interlocked.Increment(ref ErrorCount); Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception e) { Interlocked.Increment(ref ErrorCount); Console.Error.WriteLine("Exception: " + e); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
	}

	// string store kept in <persistentDataPath>/PlayerPrefs.json
	public static class PlayerPrefs
	{
		static Dictionary<string, string> prefs;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, string> Prefs
		{
			get
			{
				string path = FilePath;
				// When the data path changes, the store is read again from the new path's file, so
				// any values not yet saved are dropped.
				if (prefs == null || path != loadedFrom)
				{
					loadedFrom = path;
					prefs = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
				}
				return prefs;
			}
		}

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return Prefs.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetString(string key, string value) { Prefs[key] = value; }
		public static void DeleteKey(string key) { Prefs.Remove(key); }
		/// <summary>
		/// Values reach the file only here; Unity also writes them when the application quits.
		/// </summary>
		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs)); }
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	// Resources folder = <folder of the binaries>/Resources; only text assets exist headless
	public static class Resources
	{
		static readonly string[] textExtensions = { ".txt", ".csv", ".json", ".bytes" };

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type type)
		{
			if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
			string basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			foreach (string ext in textExtensions)
				if (File.Exists(basePath + ext))
					return new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(basePath + ext) };
			return null;
		}

		/// <summary>
		/// The asset is loaded before the request is returned, where Unity loads it over later
		/// frames.
		/// </summary>
		public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { asset = Load(path, type) }; }
	}

	public static class Application
	{
		// headless: not the editor, neither Android nor iOS, on the local network
		public static bool isEditor { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		// UNITY_PERSISTENT_DATA_PATH overrides the default temp folder
		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "headless-game-data");
				Directory.CreateDirectory(p);
				return p;
			}
		}

		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			// The level is loaded before the operation is returned, while Unity loads it in the
			// background over later frames.
			Headless.LoadLevel(levelName);
			return new AsyncOperation();
		}
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Headless"; } }
	}

	public static class Input
	{
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
	}

	// No network: an http(s) request ends at once with an error; file:// URLs are read from disk.
	public class WWW : IDisposable
	{
		public WWW(string url)
		{
			this.url = url;
			responseHeaders = new Dictionary<string, string>();
			if (url.StartsWith("file://"))
			{
				string path = url.Substring(7);
				if (File.Exists(path)) bytes = File.ReadAllBytes(path);
				else error = "Couldn't open file " + path;
			}
			else error = "Cannot connect to destination host (no network)";
		}
		public string url { get; private set; }
		public bool isDone { get { return true; } }
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }
		public Dictionary<string, string> responseHeaders { get; private set; }
		public Texture2D texture
		{
			get { Texture2D t = new Texture2D(2, 2); if (bytes != null) t.LoadImage(bytes); return t; }
		}
		public void Dispose() { }
	}

	public class AssetBundle : Object
	{
		public Object mainAsset { get; set; }
	}
}
