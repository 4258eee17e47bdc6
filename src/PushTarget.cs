/*
 * A single-tap target. Its overlap extent is half the sprite width on each side of its position. A
 * press while ACTIVATED switches to the pressed sprite, shows the check image and reports the
 * press position as both press and release.
 */
using UnityEngine;

public class PushTarget : AbstractTarget
{
	public GameObject pressButton;
	public GameObject imgCheck;
	public string normalState;
	public string pressedState;
	private Vector2 borders;

	public override float size {
		get { return pressButton.GetComponentInChildren<UISprite>().transform.localScale.x; }
	}
	
	public override float leftBorder {
		get { return borders.x; }
	}
	
	public override float rightBorder {
		get { return borders.y; }
	}

	public override void Initialize ()
	{
		base.Initialize();
		pressButton.GetComponentInChildren<UISprite>().spriteName = normalState;
		// The sprite width is split evenly so the overlap span is centered on the target's
		// position.
		borders.x = pressButton.GetComponentInChildren<UISprite>().transform.localScale.x * 0.5f;
		borders.y = pressButton.GetComponentInChildren<UISprite>().transform.localScale.x * 0.5f;
		imgCheck.SetActive(false);
	}

	protected override void OnPress(bool pressed)
	{
		if (pressed && state == State.ACTIVATED) {
			state = State.PRESSED;
			pressButton.GetComponentInChildren<UISprite>().spriteName = pressedState;
			imgCheck.SetActive(true);
			pressPosition = transform.localPosition.x;
			if(OnTargetEvent != null) {
				OnTargetEvent(gameObject, true, pressPosition, pressPosition);
			}
		}
	}
}
