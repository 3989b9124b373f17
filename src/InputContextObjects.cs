/*
 * Turns a set of GameObjects on or off together, depending on whether the current input type is
 * among the flags chosen in activeWhen.
 */
using UnityEngine;

public class InputContextObjects : InputContextSwapBase
{
    [System.Flags]
    public enum InputType
    {
        Joystick = 1,
        Keyboard = 2,
        Touch = 4,
        JoystickKeyboard = Joystick | Keyboard,
        All = Joystick | Keyboard | Touch,
    }
    public InputType activeWhen;
    public GameObject[] tartgeObjects;
    protected override void OnInputChangedUpdate(InputContext.InputType inputChoice)
    {
        // Maps input value n to flag 1 << n; e.g. n = 2 gives 4, which is Touch, so the objects
        // show when activeWhen includes Touch and hide otherwise.
        InputType currentInput = (InputType)(1 << (int)inputChoice);

        bool active = (currentInput & activeWhen) != 0;
        for (int i = 0; i < tartgeObjects.Length; ++i)
        {
            tartgeObjects[i].SetActive(active);
        }
    }
}
