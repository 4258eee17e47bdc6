/*
 * Helpers for Graph API data: building a profile picture path, and turning a friends query result
 * into FbUserInfo objects.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;

public class FBUtils
{
	public FBUtils()
	{
	}
	
	public static string GetPictureURL(string fbUserId, bool redirect, string type, int width = 0, int height = 0)
	{
		// Example: id 42 with type square and 160 by 160 gives
		// /42/picture?redirect=true&type=square&width=160&height=160.
		string url = "/" + fbUserId + "/picture?redirect=true";
		if( type != null ) {
			url += "&type="+type;
		}
		if( width > 0 ) {
			url += "&width="+width;
		}
		if( height > 0 ) {
			url += "&height="+height;
		}
		return url;
	}
	
	public static List<FbUserInfo> ParseFriendsResult( IGraphResult result ) {
		
		// Uses the top-level list when there is no dictionary, otherwise the list under data; an
		// empty or missing list yields null rather than an empty list.
		var jsonList = result.ResultDictionary == null ?
			result.ResultList : result.ResultDictionary["data"] as IList<object>;
	
		if( jsonList != null && jsonList.Count > 0) {
			List<FbUserInfo> friendList = new List<FbUserInfo>(jsonList.Count);
			foreach( object item in jsonList ) {
				FbUserInfo friend = new FbUserInfo();
				friend.ParseFromJSON(item);
				friendList.Add(friend);
			}
			return friendList;
		}else{
			return null;
		}
	}
}
