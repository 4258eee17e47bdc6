/*
 * Static helpers. One reads a leading status number from error text; the other two recursively
 * write nested Dictionary and List values into a StringBuilder as plain text.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

class ChallengeUtils
{
	/// <summary>
	/// The HTTP status that leads a WWW error text ("404 Not Found"), or -1 when it names none.
	/// </summary>
	public static int GetResultCode(string error)
	{
		int digits = 0;
		// Null input, or text not starting with a digit, gives -1; a digit run beyond int range
		// makes int.Parse throw.
		while (error != null && digits < error.Length && char.IsDigit(error[digits]))
			++digits;
		return digits > 0 ? int.Parse(error.Substring(0, digits)) : -1;
	}

	/// <summary>
	/// Example: a dictionary {"a": [1, 2]} becomes "a:1,2,\n". Each list ends with a newline even
	/// when it is null, while a null dictionary adds nothing.
	/// </summary>
	static void LogJsonDict( StringBuilder builder, Dictionary<string, object> jsonData )
	{
		if (jsonData != null) {
			foreach (KeyValuePair<string, object> p in jsonData) {
				if (p.Value is Dictionary<string, object>) {
					builder.AppendFormat ("{0}:", p.Key);
					LogJsonDict (builder, p.Value as Dictionary<string, object>);
				} else if (p.Value is List<object>) {
					builder.AppendFormat ("{0}:", p.Key);
					LogJsonArray (builder, p.Value as List<object>);
				} else {
					builder.AppendFormat ("{0}: {1}\n", p.Key, p.Value);
				}
			}
		}
	}

	static void LogJsonArray( StringBuilder builder, List<object> jsonData )
	{
		if (jsonData != null) {
			foreach (object o in jsonData) {
				if (o is Dictionary<string, object>) {
					LogJsonDict (builder, o as Dictionary<string, object>);
				} else if (o is List<object>) {
					LogJsonArray (builder, o as List<object>);
				} else {
					builder.Append (o);
					builder.Append (',');
				}
			}
		}
		builder.Append ('\n');
	}
}
