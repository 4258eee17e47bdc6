/*
 * Downloads one picture with Unity's WWW from graph.facebook.com, appending the relative path held
 * as its URL, and reports progress through the IPictureLoader polling hooks.
 */
using UnityEngine;

public class FbPictureLoader : IPictureLoader {
	WWW www;
	
	public FbPictureLoader()
		: base()
	{
		this.www = null;
	}
	
	public FbPictureLoader( string imageURL )
		: base(imageURL)
	{
		this.www = null;
	}
	
	public override bool isLoading {
		get {
			return www != null && !www.isDone;
		}
	}
	
	public override void Cancel()
	{
		if( www != null ) {
			www.Dispose();
			www = null;
		}
	}

	protected override bool BeginLoad()
	{
	 	// A second call while a request exists reuses that request.
	 	if( www == null ) {
			string imgURL = "https://graph.facebook.com" + myURL;
			www = new WWW(imgURL);
			if( www == null ) {
				Debug.LogError("cannot instantiate www class");
			}
		}
		
		return www != null;
	}
	
	/// <summary>
	/// Returns true while a download runs and false once it is done or none was started. The
	/// texture is kept only when the request had no error, and the request is disposed either way.
	/// </summary>
	public override bool UpdadeLoading()
	{
		if( www == null ) {
			return false;
		}else if( !www.isDone ) {
			return true;
		}else{
			if( www.error == null ) {
				this.myLoadedTexture = www.texture;
			}
			
			www.Dispose();
			www = null;
			return false;
		}
	}
}
