/*
 * Exposes static JSON value parsers under JsonUtils, each forwarding its arguments unchanged to
 * the same-named method on utils, plus a generic parse delegate type.
 */
using UnityEngine;
using BC_Json;

public class JsonUtils
{
	public delegate T JsonParseDelegate<T>(object data);

	public static string ParseString(object data) { return utils.ParseString(data); }
	public static int ParseInt(object data) { return utils.ParseInt(data); }
	public static bool ParseBool(object data) { return utils.ParseBool(data); }
	public static System.DateTime ParseTime(object data) { return utils.ParseTime(data); }
	public static Character ParseCharacter(object json, bool owned, bool updateStats) { return utils.ParseCharacter(json, owned, updateStats); }
}
