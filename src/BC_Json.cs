/*
 * Turns JSON text into nested JsonObject dictionaries, JsonList lists and boxed primitives with
 * System.Text.Json, then reads values back by key with typed conversions and defaults.
 * ObjectFromJson runs op.Deserialize, whose Read walks the parsed element tree and copies it out.
 * JsonObject's getters look values up through Find and convert them with the utils helpers.
 * ParseFromJSON builds a JsonParsable by creating it and handing it the raw value, so nested
 * objects and lists map onto game classes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

public interface JsonParsable
{
	void ParseFromJSON(object data);
}

public static class BC_JsonExtensions
{
	public static BC_Json.JsonObject ObjectFromJson(this string json)
	{
		return BC_Json.op.Deserialize(json) as BC_Json.JsonObject;
	}

	public static string toJson(this object obj)
	{
		return BC_Json.op.Serialize(obj);
	}
}

namespace BC_Json
{
	/// <summary>
	/// A JSON object as Deserialize builds it. ParseInt/ParseFloat/ParseBool(key) without a default
	/// throw when the key is missing; the rest give the default, null, or MinValue for times.
	/// A dotted key ("level.xp") is read literally first, then as a path through nested objects.
	/// </summary>
	public class JsonObject : Dictionary<string, object>
	{
		/// <summary>
		/// Tries the literal key first, then splits at the first dot and recurses: "level.xp" looks
		/// up "level", and if that is an object, looks up "xp" inside it. A key starting with a dot
		/// is never split. A key that is missing, a prefix that is not an object, and a stored JSON
		/// null all give null.
		/// </summary>
		object Find(string key)
		{
			object v;
			if (TryGetValue(key, out v))
				return v;
			int dot = key.IndexOf('.');
			JsonObject parent = dot > 0 ? Find(key.Substring(0, dot)) as JsonObject : null;
			return parent == null ? null : parent.Find(key.Substring(dot + 1));
		}

		/// <summary>
		/// When Find gives null, the indexer throws KeyNotFoundException for a key that is truly
		/// absent. A key present with a null value returns null instead.
		/// </summary>
		object Get(string key) { return Find(key) ?? this[key]; }

		public int ParseInt(string key) { return utils.ParseInt(Get(key)); }
		public int ParseInt(string key, int def) { return utils.ParseInt(Find(key), def); }
		public long ParseLong(string key, long def) { return utils.Convert(Find(key), def); }
		public ulong ParseULong(string key, ulong def) { return utils.Convert(Find(key), def); }
		public float ParseFloat(string key) { return utils.Convert<float>(Get(key)); }
		public float ParseFloat(string key, float def) { return utils.Convert(Find(key), def); }
		public bool ParseBool(string key) { return utils.Convert<bool>(Get(key)); }
		public bool ParseBool(string key, bool def) { return utils.ParseBool(Find(key), def); }
		/// <summary>
		/// Numbers and bools come back as invariant text, so 42L gives "42" and true gives "True".
		/// </summary>
		public string ParseString(string key, string def = null) { return utils.ParseString(Find(key)) ?? def; }
		public string ParseID(string key) { return ParseString(key); }
		public DateTime ParseTime(string key) { return utils.ParseTime(Find(key)); }

		public DateTime ParseDate(string key)
		{
			string s = ParseString(key);
			// A missing or empty value gives MinValue without calling the date parser.
			return string.IsNullOrEmpty(s) ? DateTime.MinValue : DateTimeUtils.ParseDate(s);
		}

		public JsonObject GetObject(string key) { return Find(key) as JsonObject; }
		public IList<object> GetList(string key) { return Find(key) as IList<object>; }

		T[] ParseArray<T>(string key, Func<object, T> parse)
		{
			IList<object> list = GetList(key);
			// A missing key, or a value that is not a list, gives null rather than an empty array.
			return list == null ? null : list.Select(parse).ToArray();
		}

		public string[] ParseStringArray(string key) { return ParseArray(key, utils.ParseString); }
		/// <summary>
		/// Each element falls back to 0 on its own: [1, "x", 2.7] gives [1, 0, 3], because the
		/// conversion rounds doubles.
		/// </summary>
		public int[] ParseIntArray(string key) { return ParseArray(key, v => utils.ParseInt(v, 0)); }
		public bool[] ParseBoolArray(string key) { return ParseArray(key, v => utils.ParseBool(v)); }

		public List<string> ParseStringList(string key)
		{
			string[] list = ParseStringArray(key);
			return list == null ? null : list.ToList();
		}

		/// <summary>
		/// Merges into target, overwriting keys it already has. If the key is absent, target is
		/// left untouched.
		/// </summary>
		public void ParseDict(string key, Dictionary<string, int> target)
		{
			JsonObject o = GetObject(key);
			if (o != null)
				foreach (KeyValuePair<string, object> kv in o)
					target[kv.Key] = utils.ParseInt(kv.Value, 0);
		}

		public T ParseFromJSON<T>() where T : JsonParsable, new() { return utils.ParseFromJSON<T>(this); }

		public T ParseFromJSON<T>(string key) where T : JsonParsable, new()
		{
			object v = Find(key);
			// A missing key gives default(T), which is null for classes. The parameterless
			// overload instead always builds an instance.
			return v == null ? default(T) : utils.ParseFromJSON<T>(v);
		}

		public List<T> ParseListFromJSON<T>(string key) where T : JsonParsable, new() { return utils.ParseListFromJSON<T>(GetList(key)); }

		public T[] ParseArrayFromJSON<T>(string key) where T : JsonParsable, new()
		{
			List<T> list = ParseListFromJSON<T>(key);
			return list == null ? null : list.ToArray();
		}
	}

	public class JsonList : List<object>
	{
	}

	/// <summary>
	/// Conversions of single JSON values (integers arrive as long, other numbers as double).
	/// ParseInt(v) and Convert(v) throw on a value that doesn't convert; forms with a default return it.
	/// </summary>
	public static partial class utils
	{
		public static T Convert<T>(object v)
		{
			return (T)System.Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Any failed conversion returns def. This covers a bad format, an overflow such as 3e10
		/// into int, and an invalid cast.
		/// </summary>
		public static T Convert<T>(object v, T def)
		{
			try { return v == null ? def : Convert<T>(v); }
			catch (Exception) { return def; }
		}

		/// <summary>
		/// Throws on an unconvertible value, but null converts to 0.
		/// </summary>
		public static int ParseInt(object v) { return System.Convert.ToInt32(v, CultureInfo.InvariantCulture); }
		public static int ParseInt(object v, int def) { return Convert(v, def); }
		public static bool ParseBool(object v, bool def = false) { return Convert(v, def); }
		public static string ParseString(object v) { return v == null ? null : System.Convert.ToString(v, CultureInfo.InvariantCulture); }
		public static DateTime ParseTime(object v) { return DateTimeUtils.ParseTime(ParseString(v)); }

		public static T ParseFromJSON<T>(object v) where T : JsonParsable, new()
		{
			T item = new T();
			item.ParseFromJSON(v);
			return item;
		}

		public static List<T> ParseListFromJSON<T>(IList<object> list) where T : JsonParsable, new()
		{
			return list == null ? null : list.Select(ParseFromJSON<T>).ToList();
		}
	}

	public static class op
	{
		/// <summary>Objects become JsonObject, arrays JsonList, integers long, other numbers double.</summary>
		public static object Deserialize(string json)
		{
			// Read copies every value out, so nothing refers to the document once it is disposed.
			// Malformed text throws JsonException.
			using (JsonDocument doc = JsonDocument.Parse(json))
				return Read(doc.RootElement);
		}

		static object Read(JsonElement e)
		{
			switch (e.ValueKind)
			{
			case JsonValueKind.Object:
				JsonObject o = new JsonObject();
				foreach (JsonProperty p in e.EnumerateObject())
					o[p.Name] = Read(p.Value);
				return o;
			case JsonValueKind.Array:
				JsonList l = new JsonList();
				foreach (JsonElement x in e.EnumerateArray())
					l.Add(Read(x));
				return l;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number:
				long n;
				// TryGetInt64 fails for fractions or values beyond long, so 2.5 or 1e20 arrive as
				// double.
				return e.TryGetInt64(out n) ? (object)n : e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			// JSON null is stored as a null entry, which Find cannot tell apart from a missing
			// key.
			default: return null;
			}
		}

		public static string Serialize(object obj)
		{
			// Uses the default serializer options, under which public fields are not written, only
			// public properties.
			return JsonSerializer.Serialize(obj);
		}
	}

	public static class JSON
	{
		public static string Serialize(object obj) { return op.Serialize(obj); }
	}
}
