using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Hidden, persistent singleton that turns off the Windows press-and-hold gesture on the player
/// window while it exists.
/// </summary>
public class StandaloneTouchscreen : MonoBehaviour
{
    private static StandaloneTouchscreen instance = null;
    private static IntPtr window = IntPtr.Zero;
    [DllImport("user32.dll")]
    static extern IntPtr GetForegroundWindow();

    const string PRESS_AND_HOLD_ATOM = "MicrosoftTabletPenServiceProperty";

    private static ushort atomHold = 0;
    [DllImport("Kernel32.dll")]
    private static extern ushort GlobalAddAtom(string lpString);

    [DllImport("user32.dll")]
    static extern int SetProp(IntPtr hWnd, string lpString, int hData);

    [DllImport("user32.dll")]
    static extern int RemoveProp(IntPtr hWnd, string lpString);

    [DllImport("Kernel32.dll")]
    private static extern ushort GlobalDeleteAtom(ushort nAtom);


    /// <summary>
    /// Enables or disables the Press and Hold action. PNH is a standard Windows gesture for left-clicks.<br/>
    /// Disable PNH to prevent interruptions during runtime.
    /// </summary>
    public static void SetHoldActionEnabled(bool enabled)
    {
        if (FindInstance())
        {
            // A value of 1 disables press-and-hold on the window; 0 allows it.
            SetProp(window, PRESS_AND_HOLD_ATOM, enabled ? 0 : 1);
        }
    }

    /// <summary>
    /// Enables touch support. This stores the foreground window in <see cref="window"/> and deactivates the PNH gesture.
    /// </summary>
    public static void Enable()
    {
        FindInstance();
    }

    /// <summary>
    /// Attempts to destroy the Touch instance created by this class.
    /// </summary>
    public static void Disable()
    {
        if (FindInstance())
        {
            Destroy(instance.gameObject);
        }
    }

    /// <summary>
    /// Returns null in the Editor and on non-Windows players, so every public call does nothing
    /// there.
    /// </summary>
    public static StandaloneTouchscreen FindInstance()
    {
        if (Application.isEditor)
        {
            Debug.Log("StandaloneTouchscreen only supported on player");
            return null;
        }

        if (Application.platform != RuntimePlatform.WindowsPlayer)
        {
            Debug.LogWarning("StandaloneTouchscreen only supported on windows");
            return null;
        }


        if (!instance)
        {
            GameObject go = new GameObject("Touch");
            go.hideFlags = HideFlags.HideAndDontSave;
            DontDestroyOnLoad(go);
            instance = go.AddComponent<StandaloneTouchscreen>();
            // Call while the player window is in front; the handle comes from the foreground
            // window.
            window = GetForegroundWindow();
            atomHold = GlobalAddAtom(PRESS_AND_HOLD_ATOM);
            // Runs after instance is assigned, so the nested FindInstance returns it rather than
            // recursing.
            SetHoldActionEnabled(false);
        }

        return instance;
    }

    void OnDestroy()
    {
        if (instance)
        {
            // An atom of 0 means GlobalAddAtom failed, so the property is left alone.
            if (atomHold != 0)
            {
                RemoveProp(window, PRESS_AND_HOLD_ATOM);
                GlobalDeleteAtom(atomHold);
            }


            window = IntPtr.Zero;
        }
    }

}
