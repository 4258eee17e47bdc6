using System.Collections.Generic;
using BC_Json;
using UnityEngine;

/// <summary>
/// The signed-in account (PlayerData.Player): the server's user id and the nonce that logs it in
/// again, the gym name, the linked Facebook id, the friend who invited the player and the ad
/// segments. It is kept in PlayerPrefs, in the same keys as the account answers, so the next start
/// logs in as the same user.
/// </summary>
public class UserProfile
{
	const string PREFS_KEY = "UserProfile";

	public ulong userID;
	public string nonce;
	public string playerName;
	public string fbUserID;
	public string invitedByUser;
	public HashSet<string> segments = new HashSet<string>();

	/// <summary>
	/// A user the server has registered (a user id and its nonce).
	/// </summary>
	public bool IsValid {
		get { return userID != 0 && !string.IsNullOrEmpty(nonce); }
	}

	/// <summary>
	/// A new account: fields missing from the answer are cleared.
	/// </summary>
	public void ParseFromJSON(JsonObject json)
	{
		userID = 0;
		nonce = playerName = fbUserID = invitedByUser = null;
		segments.Clear();
		UpdateFromJSON(json);
	}

	/// <summary>
	/// The same account logged in again: only the fields in the answer change.
	/// </summary>
	public void UpdateFromJSON(JsonObject json)
	{
		userID = json.ParseULong("user_id", userID);
		nonce = json.ParseString("nonce", nonce);
		playerName = json.ParseString("name", playerName);
		fbUserID = json.ParseString("fbUserId", fbUserID);
		invitedByUser = json.ParseString("friend_id", invitedByUser);
		List<string> s = json.ParseStringList("segments");
		if (s != null)
			segments = new HashSet<string>(s);
	}

	/// <summary>
	/// Stores the profile under key (null: the profile's own key) and writes the prefs to disk.
	/// </summary>
	public void SaveToPrefs(string key)
	{
		JsonObject json = new JsonObject();
		json["user_id"] = userID;
		json["nonce"] = nonce;
		json["name"] = playerName;
		json["fbUserId"] = fbUserID;
		json["friend_id"] = invitedByUser;
		json["segments"] = new List<string>(segments);
		PlayerPrefs.SetString(key ?? PREFS_KEY, json.toJson());
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Reads the stored profile; without one the profile stays invalid (first run).
	/// </summary>
	public void LoadFromPrefs()
	{
		string stored = PlayerPrefs.GetString(PREFS_KEY, null);
		if (!string.IsNullOrEmpty(stored))
			ParseFromJSON(stored.ObjectFromJson());
	}
}
