/*
 * Reads a picture link and a silhouette flag from a JSON object's data entry; without that entry
 * both fields keep their prior values.
 */
using System.Collections.Generic;
using BC_Json;

public struct FbPictureInfo : JsonParsable
{
	public string link;
	public bool silhouette;

    public void ParseFromJSON(object data) {
		Dictionary<string, object> dic = data as Dictionary<string, object>;
		
		if( dic.ContainsKey("data")) {
			Dictionary<string, object> data_res = dic["data"] as Dictionary<string, object>;
			
			link = utils.ParseString(data_res["url"]);
			silhouette = utils.ParseBool(data_res["is_silhouette"],false);
		}
	}
}
