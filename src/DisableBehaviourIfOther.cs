/*
 * Every frame, in edit mode as well as play mode, copies or inverts whether another behaviour or
 * object is enabled onto a target behaviour's enabled flag.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DisableBehaviourIfOther : MonoBehaviour 
{
    [SerializeField] private Behaviour m_Target;
    [SerializeField] private Behaviour m_OtherBehaviour;
    [SerializeField] private GameObject m_OtherGameObject;

    [SerializeField, Tooltip("Disable Target component if Other is also disabled, if false enables the Target if Other is disabled")] private bool m_IsDisabled = true;

    /// <summary>
    /// When both references are set, the behaviour wins over the game object. With neither set this
    /// returns false, but Update never calls it then.
    /// </summary>
    private bool FindIfOtherIsEnabled()
    {
        if (m_OtherBehaviour)
        {
            return m_OtherBehaviour.enabled;
        }

        if (m_OtherGameObject)
        {
            return m_OtherGameObject.activeInHierarchy;
        }

        return false;
    }

    private void Update()
    {
        if (m_Target)
        {
            if (m_OtherBehaviour || m_OtherGameObject)
            {
                // With m_IsDisabled true the target follows the other; with it false the target
                // gets the opposite state.
                if (m_IsDisabled)
                    m_Target.enabled = FindIfOtherIsEnabled();
                else
                    m_Target.enabled = !FindIfOtherIsEnabled();
            }
        }
    }
}
