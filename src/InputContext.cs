using UnityEngine;

/// <summary>
/// Tells which kind of input the player is using (joystick, keyboard and mouse, or touch), watched
/// every frame.
/// </summary>
public class InputContext
{
    /// <summary>
    /// In this order: InputContextObjects maps each value v to the flag 1 &lt;&lt; v.
    /// </summary>
    public enum InputType
    {
        Joystick,
        Keyboard,
        Touch,
    }

    /// <summary>
    /// The hidden persistent object that looks at the input each frame.
    /// </summary>
    public class InputContextWatcher : MonoBehaviour
    {
        void Update()
        {
            InputType type;
            if (Input.touchCount > 0)
                type = InputType.Touch;
            else if (JoystickButtonDown())
                type = InputType.Joystick;
            else if (Input.anyKeyDown || Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
                type = InputType.Keyboard;
            else
                return;

            if (type != Current)
            {
                current = type;
                OnInputChanged?.Invoke(type);
            }
        }

        static bool JoystickButtonDown()
        {
            // The pad's own buttons: Submit and Cancel also answer to Return, Enter, Space and Escape.
            for (var key = KeyCode.JoystickButton0; key <= KeyCode.JoystickButton19; key++)
                if (Input.GetKeyDown(key))
                    return true;
            return false;
        }
    }

    static InputContextWatcher watcher;

    static InputType? current;

    /// <summary>
    /// Until input comes: touch on mobile platforms, else keyboard.
    /// </summary>
    public static InputType Current => current ?? (Application.isMobilePlatform ? InputType.Touch : InputType.Keyboard);

    /// <summary>
    /// Raised with the new input type when it changes.
    /// </summary>
    public static event System.Action<InputType> OnInputChanged;

    [RuntimeInitializeOnLoadMethod]
    static void Init()
    {
        if (watcher)
            return;

        current = null;
        var go = new GameObject("InputContextWatcher");
        go.hideFlags = HideFlags.HideAndDontSave;
        watcher = go.AddComponent<InputContextWatcher>();
        Object.DontDestroyOnLoad(go);
    }
}
