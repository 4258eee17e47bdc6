/*
 * Swaps a target UISprite between a normal and a pressed sprite name, either while it is held
 * (OnPressed) or toggled by each click (OnClick).
 */
using UnityEngine;

public class ChangeSpriteOnTouch : MonoBehaviour
{
    public enum TouchEvent
    {
        OnClick,
        OnPressed
    }

    public string pressedSprite;
    public string normalSprite;
    public TouchEvent touchEvent;
    public UISprite target;

    private bool pressedState;

    public void ResetState()
    {
        // Returns to the normal sprite in either mode.
        pressedState = false;
        target.spriteName = normalSprite;
    }

    void OnPress(bool pressed)
    {
        if (touchEvent == TouchEvent.OnPressed)
        {
            pressedState = pressed;
            ChangeSprite();
        }
    }

    void OnClick()
    {
        if (touchEvent == TouchEvent.OnClick)
        {
            pressedState = !pressedState;
            ChangeSprite();
        }
    }

    void ChangeSprite()
    {
        if (pressedState)
        {
            target.spriteName = pressedSprite;
        }
        else
        {
            target.spriteName = normalSprite;
        }
        // Resizes the sprite to its native pixel size after each swap.
        target.MakePixelPerfect();
    }
}
