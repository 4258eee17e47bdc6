using UnityEngine;

/// <summary>
/// UI root that keeps a fixed height of manualHeight virtual pixels and publishes, for the layout
/// scripts, how the UI camera's screen differs from the manualWidth x manualHeight design:
/// pixelSizeAdjustment (virtual pixels per screen pixel), deltaScreenSize (virtual size minus design
/// size) and aspectCorrection (virtual size over design size). Until it runs they describe the design.
/// </summary>
public class UIRootExtended : MonoBehaviour
{
	public static Vector2 aspectCorrection = Vector2.one;
	public static Vector2 deltaScreenSize = Vector2.zero;
	public static float pixelSizeAdjustment = 1f;

	public int manualWidth = 960;
	public int manualHeight = 640;

	void Start()
	{
		Update();
	}

	void Update()
	{
		Camera cam = UICamera.mainCamera;
		if (cam == null || cam.pixelRect.height <= 0f) {
			return;
		}
		pixelSizeAdjustment = manualHeight / cam.pixelRect.height;
		float width = cam.pixelRect.width * pixelSizeAdjustment;
		deltaScreenSize = new Vector2(width - manualWidth, 0f);
		aspectCorrection = new Vector2(width / manualWidth, 1f);
	}
}
