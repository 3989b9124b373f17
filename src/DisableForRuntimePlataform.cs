/*
 * Deactivates its own GameObject in Awake when the running platform is in a serialized list;
 * context-menu commands fill or empty that list in the inspector.
 */
using System.Collections.Generic;

using UnityEngine;

public class DisableForRuntimePlataform : MonoBehaviour
{
    [SerializeField] private List<RuntimePlatform> m_Plataforms = new List<RuntimePlatform>();

    private void Awake()
    {
        // The check runs once in Awake; later changes to the list have no effect on this object.
        if (m_Plataforms.Contains(Application.platform))
        {
            gameObject.SetActive(false);
        }
    }

    [ContextMenu("Clear")]
    public void Clear()
    {
        m_Plataforms.Clear();
    }

    [ContextMenu("Mobile")]
    public void MobileOnly()
    {
        // Entries are appended rather than replaced, so running a preset twice adds duplicates,
        // which do not change the Contains result.
        m_Plataforms.Add(RuntimePlatform.Android);
        m_Plataforms.Add(RuntimePlatform.IPhonePlayer);
    }

    [ContextMenu("Standalone")]
    public void StandaloneOnly()
    {
        m_Plataforms.Add(RuntimePlatform.WindowsPlayer);
        // Editor platforms are included, so this preset also disables the object in play mode
        // inside the editor on those desktop systems.
        m_Plataforms.Add(RuntimePlatform.WindowsEditor);
        m_Plataforms.Add(RuntimePlatform.OSXPlayer);
        m_Plataforms.Add(RuntimePlatform.OSXEditor);
        m_Plataforms.Add(RuntimePlatform.LinuxPlayer);
        m_Plataforms.Add(RuntimePlatform.LinuxEditor);
    }
}
