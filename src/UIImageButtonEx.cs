using UnityEngine;

/// <summary>
/// Image button: its sprite shows the normal, pressed or disabled image. isEnabled also switches
/// the collider, so a disabled button takes no taps, while SetNormal/SetDisabled only change the
/// look. With emulateDisableWithColor the disabled look is the normal image tinted with
/// disabledColor. A toggled-on button (SetToggleState) keeps its pressed image.
/// </summary>
public class UIImageButtonEx : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string pressedSprite;
	public string disabledSprite;
	public bool emulateDisableWithColor;
	public Color disabledColor = Color.gray;

	bool toggled;

	public bool isEnabled {
		get {
			Collider c = GetComponent<Collider>();
			return c == null || c.enabled;
		}
		set {
			Collider c = GetComponent<Collider>();
			if (c != null) {
				c.enabled = value;
			}
			if (value) {
				SetNormal();
			} else {
				SetDisabled();
			}
		}
	}

	void Awake()
	{
		if (target == null) {
			target = GetComponentInChildren<UISprite>();
		}
		if (target != null && string.IsNullOrEmpty(normalSprite)) {
			normalSprite = target.spriteName;
		}
	}

	public void SetNormal()
	{
		Show(toggled ? pressedSprite : normalSprite, Color.white);
	}

	public void SetDisabled()
	{
		if (emulateDisableWithColor) {
			Show(normalSprite, disabledColor);
		} else {
			Show(disabledSprite, Color.white);
		}
	}

	public void SetToggleState(bool state)
	{
		toggled = state;
		SetNormal();
	}

	void OnPress(bool pressed)
	{
		if (isEnabled) {
			Show(pressed || toggled ? pressedSprite : normalSprite, Color.white);
		}
	}

	/// <summary>An image name left empty keeps the sprite's current image.</summary>
	void Show(string sprite, Color color)
	{
		if (target == null) {
			return;
		}
		if (!string.IsNullOrEmpty(sprite)) {
			target.spriteName = sprite;
		}
		target.color = color;
	}
}
