/*
 * Init renders the given camera into a new 1080x720 texture and shows it on the child UITexture.
 * Release destroys that texture and detaches both the camera and the UITexture, doing nothing if
 * no texture is held.
 */
using UnityEngine;

public class UIBoxerTexture : MonoBehaviour 
{
	private RenderTexture tempRenderTexture;
	private Camera currentRenderCamera;
	public int textureSize = 0;
	
	public void Init(Camera current)
	{
        tempRenderTexture = new RenderTexture(1080, 720, 16, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);
        tempRenderTexture.isPowerOfTwo = false;
		
		currentRenderCamera = current;

		if(tempRenderTexture != null)
		{
			currentRenderCamera.targetTexture = tempRenderTexture;
			
			currentRenderCamera.clearFlags = CameraClearFlags.SolidColor;
			// 1.5 matches the texture's 1080:720 shape.
			currentRenderCamera.aspect = 1.5f;
		}
		else
		{
			DbgUtil.Error("Cannot instantiate render texture");
		}
		
		this.GetComponentInChildren<UITexture>().mainTexture = tempRenderTexture;
	}
	
	public void Release()
	{
		if(tempRenderTexture != null)
		{
			Destroy(tempRenderTexture);
			tempRenderTexture = null;
			currentRenderCamera.targetTexture = null;
			this.GetComponentInChildren<UITexture>().mainTexture = null;
		}
	}
}
