/*
 * Routes pointer enter, exit and click into one Set call. That call shows or hides a hint either
 * through an animator bool or by activating the target directly.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Shows the hint while the pointer is over this object; leaving or clicking hides it.
/// </summary>
public class DisplayHint : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    [SerializeField] GameObject m_Target;

    [SerializeField] Animator m_Animator;

    [SerializeField] string m_Key = "Hint";

    public void OnPointerClick(PointerEventData eventData)
    {
        Set(false);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Set(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Set(false);
    }

    void Set(bool state)
    {
        if (m_Animator)
        {
            // With an animator, the target is kept active in both states so that the bool named by
            // m_Key drives showing and hiding.
            if (m_Target)
                m_Target.SetActive(true);
            m_Animator.SetBool(m_Key, state);
        }
        else
        {
            // Without an animator, the target's active state follows the pointer directly.
            if (m_Target)
                m_Target.SetActive(state);
        }
    }
}
