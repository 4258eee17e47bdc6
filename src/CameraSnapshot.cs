/*
 * Renders a customized character into a caller-supplied RenderTexture through a dedicated camera,
 * whose light is switched on and off together with it.
 */
using UnityEngine;

public class CameraSnapshot : MonoBehaviour 
{
	public Camera snapCamera;
	public GameObject boxeur;
	public Light cameraLight;
	public float speed = 10.0f;
	public Vector3 targetOffset;
	public bool lookAtTarget;

	public bool IsEnabled
	{
		get
		{
			return snapCamera.enabled;
		}
	}

	public void ChangeCharacter(string customCode)
	{
		// A null code skips the rebuild, and the model already on stage is rendered as it is.
		if(customCode != null)
		{
			if(boxeur.activeSelf == false)
			{   
				boxeur.SetActive(true);
			}
			boxeur.GetComponent<CharacterCustomization>().BuildCustomization(null, customCode, false);
		}
	}

	public void EnableSnapCamera()
	{
		if(snapCamera != null)
		{
			if(!snapCamera.enabled)
			{
				snapCamera.enabled = true;
				cameraLight.enabled = true;
			}
		}
	}

	public void DisableSnapCamera()
	{
		if(snapCamera != null)
		{
			if(snapCamera.enabled)
			{
				snapCamera.enabled = false;
				cameraLight.enabled = false;
			}
		}
	}

	public void TakeSnapshot(string customCode, RenderTexture renderTexture)
	{
		ChangeCharacter(customCode);
		snapCamera.targetTexture = renderTexture;
		snapCamera.clearFlags = CameraClearFlags.SolidColor;
		// A 512x256 texture gives an aspect of 2.0, so the image fits the target without
		// stretching.
		snapCamera.aspect = (float)renderTexture.width/(float)renderTexture.height;
		// Render draws one frame at once, even while the camera component is disabled.
		snapCamera.Render();
	}

	public void EnableLights()
	{
		cameraLight.enabled = true;
	}

	public void DisableLights()
	{
		cameraLight.enabled = false;
	}
}
