/*
 * Swaps the sprite of one UI Image to match the active input type whenever the base class reports
 * a change.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputContextImage : InputContextSwapBase
{
    public Image targetGraphic;

    public Sprite touch, keyboard, joystick;

    protected override void OnInputChangedUpdate(InputContext.InputType inputChoice)
    {
        switch (inputChoice)
        {
            case InputContext.InputType.Joystick:
                targetGraphic.sprite = joystick;
                break;
            case InputContext.InputType.Keyboard:
                targetGraphic.sprite = keyboard;
                break;
            case InputContext.InputType.Touch:
                targetGraphic.sprite = touch;
                break;
            // Any other input value leaves the current sprite unchanged.
            default:
                break;
        }
    }

    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor; it picks the Image on
    /// this object and seeds all three sprites with that Image's current sprite.
    /// </summary>
    void Reset()
    {
        targetGraphic = GetComponent<Image>();

        if (targetGraphic)
        {
            Sprite sp = targetGraphic.sprite;
            touch = keyboard = joystick = sp;
        }
    }
}
