/*
 * Holds a Graph friend record: id, name, whether the app is installed, and a picture path that is
 * built from the id rather than read from the JSON. SortByRank orders friends by ascending score,
 * then by name.
 */
using System;
using System.Collections.Generic;
using BC_Json;

public class FbUserInfo : JsonParsable
{
	public string fbUserId;
	public string name;
	public string gymName;
    public FbPictureInfo picture;
	public bool hasApp;
	public int score;
	
	public bool inviteSent;
	public bool infoRetrieved;
	
	public FbUserInfo() {
		fbUserId = null;
		name = null;
        gymName = string.Empty;
		score = 0;
		// Until the record is parsed, the picture counts as a silhouette with no link.
		picture.silhouette = true;
		picture.link = null;
		hasApp = false;
		inviteSent = false;
		infoRetrieved = false;
	}

	public virtual void ParseFromJSON(object data) 
	{
		Dictionary<string, object> dic = data as Dictionary<string, object>;
		
		fbUserId = dic["id"].ToString();
		name = dic["name"] as string;
		
		if( dic.ContainsKey( "installed" ) ) {
			hasApp = utils.ParseBool( dic["installed"], false );
		}else{
			hasApp = false;
		}
		
		// Always requests a 160 by 160 square picture; FbPictureLoader adds the Graph host.
		picture.link = FBUtils.GetPictureURL(fbUserId, false, "square", 160, 160);
		picture.silhouette = false;
	}
	
	public static int SortByRank( FbUserInfo friendA, FbUserInfo friendB) {
		if( friendA.score < friendB.score ) {
			return -1;
		}else if( friendA.score > friendB.score ) {
			return 1;
		}
		return String.Compare(friendA.name, friendB.name);
	}
}
