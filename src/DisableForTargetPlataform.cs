/*
 * At play start, activates one of two object lists and deactivates the other, depending on whether
 * the target counts as mobile. Awake works out that flag and hands it to Disable. In the editor
 * the simulation setting decides the flag; elsewhere Application.isMobilePlatform does. Null
 * arrays and null entries are skipped.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DisableForTargetPlataform : MonoBehaviour
{
    [SerializeField, Tooltip("Only works inside the editor, use for convinience")] private Simulate m_EditorSimulation;
    [SerializeField] private GameObject[] m_Mobile;
    [SerializeField] private GameObject[] m_Standalone;

    private enum Simulate { AcctualTarget, Mobile, Standalone }

    private void Awake()
    {
        // Cancel in editor
        if (!Application.isPlaying)
            return;

        // In the editor the simulation setting picks the target; elsewhere the real platform does.
        bool mobile = Application.isMobilePlatform;
        // The simulation value is ignored outside the editor. In the editor with Standalone
        // selected, mobile becomes false even though the editor runs on a desktop.
        if (Application.isEditor && m_EditorSimulation != Simulate.AcctualTarget)
            mobile = m_EditorSimulation == Simulate.Mobile;
        Disable(mobile);
    }

    /// <summary>
    /// Awake passes the mobile flag here. True deactivates every m_Standalone entry and activates
    /// every m_Mobile entry; false does the reverse.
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

                    // Within each branch, deactivation runs before activation, so an object listed
                    // in both arrays ends up active.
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
