/*
 * Renders from a child orthographic camera with a replacement shader into a square render texture
 * and hands that texture to this object's Projector material as _ShadowTex.
 */
using UnityEngine;

public class TestCharacterShadow : MonoBehaviour {
	public int textureSize;
	public RenderTexture mDepthTexture = null;
	public Material mShadowMaterial = null;
	
	private Camera	mDepthCamera;
	
	// Use this for initialization
	void Start () {
		mDepthCamera = GetComponentInChildren<Camera>();
		if(null == mDepthTexture)
		{
			// Created only when none is assigned, so textureSize must be set first; the texture
			// gets a 16-bit depth buffer.
			mDepthTexture = new RenderTexture(textureSize, textureSize, 16, RenderTextureFormat.ARGB32);
			mDepthTexture.filterMode = FilterMode.Bilinear;
			mDepthTexture.wrapMode = TextureWrapMode.Clamp;
		}
		
		mDepthCamera.clearFlags = CameraClearFlags.SolidColor;
		mDepthCamera.backgroundColor = Color.white;
		mDepthCamera.depth = -2;
		mDepthCamera.orthographic = true;
		mDepthCamera.aspect = 1f;
		mDepthCamera.SetReplacementShader(mShadowMaterial.shader, string.Empty);

		mDepthCamera.targetTexture = mDepthTexture;
	
		GetComponent<Projector>().material.SetTexture ("_ShadowTex", mDepthTexture);
	}
}
