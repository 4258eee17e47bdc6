/*
 * Supplies FbPictureLoader instances; FBPictureCache uses the URL-less ones as list sentinels.
 */
using UnityEngine;

public class FbPictureLoaderFactory : PictureLoaderFactory {
	
	public IPictureLoader create() {
		return new FbPictureLoader();
	}
	
	public IPictureLoader create(string imageURL) {
		return new FbPictureLoader(imageURL);
	}
}
