using UnityEngine;

/// <summary>
/// Convenience class used primarily in the tutorial to detect when a user presses on a
/// button or an object that has a collider. Adds more flexibility than NGUI's onClick
/// </summary>
public class NotifyOnPress : MonoBehaviour
{
    public System.Action onClosed;
    public float notifyAfterTimer;
    float timer;
    void OnEnable()
    {
        // The timer restarts on every enable, so each time the dialog opens it ignores presses for
        // notifyAfterTimer seconds.
        timer = notifyAfterTimer;
    }
    void Update()
    {
        if (timer > 0.0f)
            timer -= Time.deltaTime;
    }
    /// <summary>
    /// Fires only on press-down, not on release.
    /// </summary>
    void OnPress(bool pressed) { if (pressed && enabled == true && onClosed != null && timer <= 0.0f) onClosed(); }
}
