// Stands in for NGUI 2.x input: UIEventListener (forwards the OnClick/OnPress/OnSelect messages an
// object receives to its delegates) and UICamera (the event camera and the state of the current touch;
// headless nothing raycasts, so the state is what the code or a test sets).
using System.Collections.Generic;
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);

	public VoidDelegate onClick;
	public BoolDelegate onPress;
	public BoolDelegate onSelect;

	void OnClick() { if (onClick != null) onClick(gameObject); }
	void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
	void OnSelect(bool selected) { if (onSelect != null) onSelect(gameObject, selected); }

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		return listener != null ? listener : go.AddComponent<UIEventListener>();
	}
}

public class UICamera : MonoBehaviour
{
	public enum ClickNotification { None, Always }

	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 totalDelta;
		public GameObject pressed;
		public ClickNotification clickNotification = ClickNotification.Always;
	}

	static readonly List<UICamera> list = new List<UICamera>();
	static Camera mCurrentCamera;

	public static MouseOrTouch currentTouch = new MouseOrTouch();
	public static GameObject selectedObject;

	/// <summary>When set, only objects it accepts get events.</summary>
	public System.Func<GameObject, bool> eventFilter;

	/// <summary>The camera of the event being handled; the first UI camera when nothing set it.</summary>
	public static Camera currentCamera
	{
		get { return mCurrentCamera != null ? mCurrentCamera : mainCamera; }
		set { mCurrentCamera = value; }
	}

	public static Camera mainCamera { get { return list.Count > 0 ? list[0].GetComponent<Camera>() : null; } }

	void Awake() { list.Add(this); }
	void OnDestroy() { list.Remove(this); }

	/// <summary>The UI camera for that layer: headless cameras have no culling mask, so the one on that layer.</summary>
	public static UICamera FindCameraForLayer(int layer) { return list.Find(c => c.gameObject.layer == layer); }
}
