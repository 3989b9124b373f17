using UnityEngine;

/// <summary>
/// Base of the components that show something different for joystick, keyboard or touch input.
/// </summary>
public abstract class InputContextSwapBase : MonoBehaviour
{
    /// <summary>
    /// Applies the current input type at once, then follows each change while enabled.
    /// </summary>
    protected virtual void OnEnable()
    {
        InputContext.OnInputChanged += OnInputChangedUpdate;
        OnInputChangedUpdate(InputContext.Current);
    }

    protected virtual void OnDisable()
    {
        InputContext.OnInputChanged -= OnInputChangedUpdate;
    }

    protected abstract void OnInputChangedUpdate(InputContext.InputType inputChoice);
}
