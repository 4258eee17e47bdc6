/*
 * Relays NGUI press or click events as a named message sent up the hierarchy, with mode choosing
 * which event fires it.
 */
using UnityEngine;

public class ButtonSendMessageUpward : MonoBehaviour
{
    public string messageName;
    public SendMessageOptions options;
    public bool include_sender;
    public Mode mode;

    public enum Mode
    {
        OnClick,
        OnPress
    }

    private void OnPress(bool pressed)
    {
        // Reacts only to the press going down, not to the release.
        if (enabled && pressed && mode == Mode.OnPress)
        {
            // With include_sender, this GameObject is passed as the message argument so receivers
            // can tell which button fired.
            if (include_sender)
            {
                gameObject.SendMessageUpwards(messageName, gameObject, options);
            }
            else
            {
                gameObject.SendMessageUpwards(messageName, options);
            }
        }
    }

    private void OnClick()
    {
        if (enabled && mode == Mode.OnClick)
        {
            if (include_sender)
            {
                gameObject.SendMessageUpwards(messageName, gameObject, options);
            }
            else
            {
                gameObject.SendMessageUpwards(messageName, options);
            }
        }
    }
}
