/*
 * Every frame, fires a linked Button's onClick and a custom UnityEvent when the configured input
 * is pressed. Any-key mode replaces the lists. Otherwise the key list is checked before the named
 * input buttons, and the events fire at most once per frame.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class InvokeEventsOnInput : MonoBehaviour
{
    [SerializeField] private Button m_Button;
    [SerializeField] private bool m_AnyKey;

    [NotEditable(NotEditableIn.All)]
    [SerializeField, Tooltip("Obsolete")] private List<KeyCode> m_Keys = new List<KeyCode>();
    [SerializeField] private List<string> m_Buttons = new List<string>();
    [SerializeField] private UnityEvent m_CustomEvents = new UnityEvent();

    private void Awake()
    {
        if (m_Keys.Count > 0)
        {
            Debug.LogWarning("You are using the obsolete Keys property that will soon be removed, use instead Buttons");
        }
    }

    private void Update()
    {
        // With m_AnyKey set, the key and button lists are never consulted, even on frames with no
        // key press.
        if (m_AnyKey)
        {
            if (Input.anyKeyDown)
            {
                Invoke();
            }

            return;
        }

        foreach (var key in m_Keys)
        {
            if (Input.GetKeyDown(key))
            {
                Invoke();
                // Returning on the first match stops several inputs pressed in the same frame from
                // firing the events more than once.
                return;
            }
        }

        foreach (var button in m_Buttons)
        {
            if (Input.GetButtonDown(button))
            {
                Invoke();
                return;
            }
        }
    }

    private void Reset()
    {
        m_Button = GetComponent<Button>();
    }

    /// <summary>
    /// The button's click listeners run before the custom events.
    /// </summary>
    private void Invoke()
    {
        if (m_Button)
        {
            m_Button.onClick.Invoke();
        }

        m_CustomEvents.Invoke();
    }
}
