/*
 * Parses a Graph app request into its id, sender id and creation time, plus a data field that
 * holds a JSON string with user and kind. That string is decoded by op.Deserialize and read into
 * BCRequestData.
 */
using System;
using System.Collections.Generic;
using BC_Json;

public struct BCRequestData : JsonParsable {
	public string userID;
	public string kind;
	public void ParseFromJSON(object json) 
	{
		// Both the user and the kind key must be present, because the dictionary indexer throws on
		// a missing key.
		Dictionary<string, object> data = json as Dictionary<string, object>;
		this.userID = utils.ParseString(data["user"]);
		this.kind = utils.ParseString( data["kind"] );
	}
}

public class FbAppRequest : JsonParsable
{
	public string reqId;
	public String from;
	public BCRequestData data;
	public DateTime created;
	
	public FbAppRequest() {
		
	}
	
	public void ParseFromJSON(object json) 
	{
		Dictionary<string, object> dic = json as Dictionary<string, object>;
		
		this.reqId = utils.ParseString(dic["id"]);
		
		if( dic.ContainsKey( "from" ) ) {
			Dictionary<string, object> fromDic = dic["from"] as Dictionary<string, object>;
			this.from = utils.ParseString(fromDic["id"]);	
		}
		
		created = DateTime.Parse(dic["created_time"] as string);
		
		if( dic.ContainsKey( "data" ) ) {
			// data arrives as serialized text, so it is parsed a second time.
			var data_text = dic["data"] as string;

			object request_data = op.Deserialize( data_text );
			// this.data is a struct field, so the call writes straight into it.
			this.data.ParseFromJSON( request_data );
		}
	}
}
