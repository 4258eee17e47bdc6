/*
 * Keeps a score per category name, merged from a JSON object or set directly. Categories with no
 * entry read as 0, and 0 is also the parse default.
 */
using System.Collections.Generic;
using BC_Json;

public class UserScores : JsonParsable {
	Dictionary<string,int>	_scores;

	public UserScores(int capacity) {
		_scores = new Dictionary<string, int>(capacity);
	}

	public void ParseFromJSON(object data) {
		JsonObject obj = data as JsonObject;
		if (obj != null ) {
			foreach (KeyValuePair<string, object> pair in obj) {
				// Merges: keys absent from the JSON keep their previous scores.
				_scores[pair.Key] = utils.ParseInt( pair.Value, 0 );
			}
		}
	}

	public void	SetScore( string lvl, int value ) {
		_scores[lvl] = value;
	}

	public int GetScore( string lvl ) {
		int mlvl;
		if (_scores.TryGetValue(lvl, out mlvl))
			return mlvl;
		return 0;
	}

	/// <summary>
	/// Same result as GetScore("GLOBAL").
	/// </summary>
	public int GetGlobalScore() {
		int mlvl;
		if (_scores.TryGetValue("GLOBAL", out mlvl))
			return mlvl;
		return 0;
	}
	
	public void Clear() {
		_scores.Clear();
	}
}
