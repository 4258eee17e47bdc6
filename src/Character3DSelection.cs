/*
 * Drives a 3D character preview stage with a set of child cameras and a light. Character changes
 * are queued by ChangeCharacter and applied in Update, which hides the model for fadeTime seconds,
 * then rebuilds its customization, shows it and picks the idle or training animation. Zoom sets
 * the model's yaw, its height and the camera's orthographic size, either at once or by per-frame
 * lerping in Update. InitRenderStage must set mainCamera before Zoom or any smooth zoom runs, and
 * ResetRenderStage disables it and clears it.
 */
using UnityEngine;

public class Character3DSelection : MonoBehaviour 
{
	public Camera mainCamera;
	Camera uiMainCamera;
	float fadeDelta;
	
	public GameObject boxuer;
	/// <summary>
	/// These names must match clips on the Animation component under the boxer model.
	/// </summary>
	string idleAnim = "Boxer@bouncing boxing idle - loop";
	string trainAnim = "Boxer@boxing warm up exercise - loop";
	public float fadeTime = 0.5f;
	public float rotationSpeed = 0.5f;

	string requestedCategory;
	AbstractCharacter requestBoxeur;
	AbstractCharacter currentBoxeur;
	/// <summary>
	/// Set by ChangeCharacter and consumed on the next Update.
	/// </summary>
	bool changeBoxeur;
	/// <summary>
	/// True while the hide countdown in ShowCharacter is running.
	/// </summary>
	bool changingCharacter;
	float fadeTimer = 0.0f;

	/// <summary>
	/// When true, the idle clip plays even for a character that is training.
	/// </summary>
	bool onlyIdle = false;

	bool smootCameraChange = false;
	public float smoothingTime = 0.5f;
	public float fovSpeed = 0.1f;
	public float rotSpeed = 0.1f;
	public float posSpeed = 0.1f;
	/// <summary>
	/// Targets written by Zoom; wantedFov is applied to orthographicSize, not fieldOfView.
	/// </summary>
	public float wantedPos = 0f;
	public float wantedAngle = 0f;
	public float wantedFov = 0f;
	// Use this for initialization
	void Start () 
	{
	
	}

	public void ResetRenderStage()
	{
		if(mainCamera)
		{
			mainCamera.enabled = false;
			mainCamera = null;
		}

		if(boxuer != null)
		{
			boxuer.SetActive(false);
		}

		transform.FindChild("Light").GetComponent<Light>().enabled = false;
		boxuer.transform.localRotation = Quaternion.identity;
		boxuer.transform.localPosition = Vector3.zero; 
		requestBoxeur = null;
		currentBoxeur = null;
		changeBoxeur = false;
		changingCharacter = false;
		smootCameraChange = false;
		// A reset stage shows only the idle animation until InitRenderStage sets it otherwise.
		onlyIdle = true;
		fadeTimer = 0;
	}

	public void InitRenderStage(string mainCameraName, bool useOnlyIdle = true)
	{
		mainCamera = transform.FindChild(mainCameraName).GetComponent<Camera>();
		mainCamera.enabled = true;
		transform.FindChild("Light").GetComponent<Light>().enabled = true;
	
		requestBoxeur = null;
		currentBoxeur = null;
		changeBoxeur = false;
		changingCharacter = false;
		smootCameraChange = false;
		onlyIdle = useOnlyIdle;
		fadeTimer = 0;
	}
	
	public void ChangeCharacter(AbstractCharacter character)
	{
		// A character equal to the current one is ignored, and null queues hiding the model.
		if(character != currentBoxeur)
		{
			requestBoxeur = character;
			changeBoxeur = true;
		}
	}


	public void UpdateBoxerAnim()
	{
		// Animation is left alone while a change is pending or fading, because ShowCharacter calls
		// this again once the model is shown.
		if(currentBoxeur != null && !changeBoxeur && !changingCharacter)
		{
			if(!currentBoxeur.IsTraining() || onlyIdle)
			{
				if(!boxuer.GetComponentInChildren<Animation>().IsPlaying(idleAnim))
				{
					boxuer.GetComponentInChildren<Animation>().Play(idleAnim);
				}
			}
			else
			{
				if(!boxuer.GetComponentInChildren<Animation>().IsPlaying(trainAnim))
				{
					boxuer.GetComponentInChildren<Animation>().Play(trainAnim);
				}
			}
		}
	}



	public void HideCharacter(bool hide)
	{
		boxuer.SetActive(!hide);
	}

	public void ChangeBoots(string boots)
	{
		boxuer.GetComponent<CharacterCustomization>().OnChangeBoots(boots);
	}

	public void ChangeGloves(string boots)
	{
		boxuer.GetComponent<CharacterCustomization>().OnChangeGloves(boots);
	}

	public void ChangeShorts(string boots)
	{
		boxuer.GetComponent<CharacterCustomization>().OnChangePants(boots);
	}
	
	public void ChangeTattoo(string tattoo, ShopItemClass itemClass)
	{
		boxuer.GetComponent<CharacterCustomization>().OnChangeTattoo(tattoo, itemClass);
	}


	public void SetCustomization(string weight, string customCode, bool useTattoo)
	{
		HideCharacter(false);
		boxuer.GetComponent<CharacterCustomization>().BuildCustomization(weight, customCode, useTattoo);
	}
	
	public void SetVisualItem( ShopItemClass itemClass , VisualItem visualItem)
	{
		switch (itemClass)
		{
		case ShopItemClass.VisualShoes:
			ChangeBoots(visualItem.item.id);
			break;
			
		case ShopItemClass.VisualShorts:
			ChangeShorts(visualItem.item.id);
			break;
			
		case ShopItemClass.VisualGloves:
			ChangeGloves(visualItem.item.id);
			break;
			
		case ShopItemClass.VisualTattooArm:
		case ShopItemClass.VisualTattooChest:
		case ShopItemClass.VisualTattooBack:
			// Only tattoo classes accept a null item, and null removes the tattoo from that slot.
			if(visualItem != null)
			{
				ChangeTattoo(visualItem.item.id, itemClass);
			}
			else
			{
				ChangeTattoo(null, itemClass);
			}
			break;
		}
	}

	public Camera ActivateCamera(string cameraName, bool activate)
	{
		Camera cam = transform.FindChild(cameraName).GetComponent<Camera>();
		cam.enabled = activate;
		return cam;
	}

	/// <summary>
	/// rotY is a local Euler yaw in degrees, and fov is used as the orthographic size.
	/// </summary>
	public void Zoom(float rotY, float posY, float fov, bool smooth = false)
	{
		Vector3 curRot = boxuer.transform.localRotation.eulerAngles;
		Vector3 curPos = boxuer.transform.localPosition;
		curRot.y = rotY;
		curPos.y = posY;

		wantedPos = posY;
		wantedAngle = rotY;
		wantedFov = fov;

		if(smooth)
		{
			smootCameraChange = true;
		}
		else
		{
			mainCamera.orthographicSize = fov;
			boxuer.transform.localEulerAngles = curRot;
			boxuer.transform.localPosition = curPos;
		}
	}

	void Update()
	{
		if(smootCameraChange)
		{
			Vector3 curRot = boxuer.transform.localEulerAngles;
			Vector3 curPos = boxuer.transform.localPosition;

			// The factor is a fraction of the gap per frame: at 60 fps with rotSpeed 0.1, about
			// 0.17% of the gap is closed each frame. Euler y reads back in 0 to 360, so 350 lerps
			// toward 10 through 180.
			curRot.y = Mathf.Lerp ( curRot.y, wantedAngle, Time.deltaTime * rotSpeed);
			curPos.y = Mathf.Lerp ( curPos.y, wantedPos, Time.deltaTime * posSpeed);

			float fovCurSize = Mathf.Lerp (mainCamera.orthographicSize, wantedFov, Time.deltaTime * fovSpeed);

			// Within 1 degree, 0.01 units and 0.01 size, all values snap to their targets and
			// smoothing stops.
			if(Mathf.Abs(curRot.y - wantedAngle) < 1 && 
			   Mathf.Abs(curPos.y - wantedPos) < 0.01f && 
			   Mathf.Abs(fovCurSize-wantedFov)<0.01f)
			{
				curRot.y = wantedAngle;
				curPos.y = wantedPos;
				fovCurSize = wantedFov;
				smootCameraChange = false;
			}

			mainCamera.orthographicSize = fovCurSize;
			boxuer.transform.localEulerAngles = curRot;
			boxuer.transform.localPosition = curPos;
		}


		if(changeBoxeur)
		{
			// Only the latest request counts if several arrive in one frame.
			currentBoxeur = requestBoxeur;
			// A null character hides the model and cancels any running fade.
			if(currentBoxeur == null)
			{
				changingCharacter = false;
				HideCharacter(true);
			}
			else if(!changingCharacter)
			{
				changingCharacter = true;
				fadeTimer = fadeTime;
				HideCharacter(true);
			}
						
			changeBoxeur = false;
		}		
		
		if(changingCharacter)
		{
			ShowCharacter();
		}
	}
	
	void ShowCharacter()
	{
		// With fadeTime 0.5 the model stays hidden for about half a second of frames.
		fadeTimer -= Time.deltaTime;
		if(fadeTimer <= 0)
		{
			// Tattoos are always on for the rebuilt preview model.
			boxuer.GetComponent<CharacterCustomization>().BuildCustomization(currentBoxeur.Weight, currentBoxeur.customization, true);
			HideCharacter(false);
			changingCharacter = false;
			UpdateBoxerAnim();
		}
	}
}
