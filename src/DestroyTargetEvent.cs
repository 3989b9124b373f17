/*
 * Destroys the assigned target GameObject whenever DestroyEvent is invoked.
 */
using UnityEngine;

public class DestroyTargetEvent : MonoBehaviour
{
    [SerializeField] private GameObject m_Target;

    public void DestroyEvent()
    {
        Destroy(m_Target);
    }
}
