using UnityEngine;

/// <summary>
/// Switches between mobile-only and standalone-only objects when play starts.
/// </summary>
[ExecuteInEditMode]
public class DisableForTargetPlataform : MonoBehaviour
{
    /// <summary>
    /// The simulation setting is never read by the code here.
    /// </summary>
    [SerializeField, Tooltip("Only works inside the editor, use for convinience")] private Simulate m_EditorSimulation;
    [SerializeField] private GameObject[] m_Mobile;
    [SerializeField] private GameObject[] m_Standalone;

    private enum Simulate { AcctualTarget, Mobile, Standalone }

    /// <summary>
    /// Because the class runs in edit mode, this check keeps scene objects from being toggled while
    /// editing.
    /// </summary>
    private void Awake()
    {
        // Cancel in editor
        if (!Application.isPlaying)
            return;

        // Always takes the non-standalone branch, which hides the mobile objects and shows the
        // standalone ones.
        Disable(false);
    }

    /// <summary>
    /// Objects in the true branch are deactivated and objects in the other branch are activated.
    /// Null arrays and null entries are skipped.
    /// </summary>
    private void Disable(bool isStandalone)
    {
        if (isStandalone)
        {
            if (m_Standalone != null)
            {
                foreach (var standalone in m_Standalone)
                {
                    if (!standalone)
                    {
                        continue;
                    }

                    standalone.SetActive(false);
                }
            }

            if (m_Mobile != null)
            {
                foreach (var mobile in m_Mobile)
                {
                    if (!mobile)
                    {
                        continue;
                    }

                    mobile.SetActive(true);
                }
            }
        }
        else
        {
            if (m_Mobile != null)
            {
                foreach (var mobile in m_Mobile)
                {
                    if (!mobile)
                    {
                        continue;
                    }

                    mobile.SetActive(false);
                }
            }

            if (m_Standalone != null)
            {
                foreach (var standalone in m_Standalone)
                {
                    if (!standalone)
                    {
                        continue;
                    }

                    standalone.SetActive(true);
                }
            }
        }
    }
}
