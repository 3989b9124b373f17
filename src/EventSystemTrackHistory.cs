/*
 * Lazily creates a singleton that persists across scene loads and polls EventSystem.current each
 * frame to record the selected object and the one before it. The static accessors all go through
 * GetInstance, so reading any of them creates the tracker on first use. Awake removes any second
 * component, so only one instance updates the history.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Tracks the EventSystem's current and previous selection and raises an event when it changes.
/// </summary>
public class EventSystemTrackHistory : MonoBehaviour
{
    public static EventSystemTrackHistory GetInstance()
    {
        if (!m_Instance)
        {
            var go = new GameObject("EventSystemSelectHistory");
            m_Instance = go.AddComponent<EventSystemTrackHistory>();
            // Keeping the object across scene loads keeps the history and event listeners across
            // scene changes.
            DontDestroyOnLoad(go);
        }

        return m_Instance;
    }

    static EventSystemTrackHistory m_Instance;

    [NotEditable(NotEditableIn.All)]
    [SerializeField] GameObject m_CurrentSelected;

    [NotEditable(NotEditableIn.All)]
    [SerializeField] GameObject m_LastSelected;

    [Serializable]
    public class OnSelectHistoryUpdateEvent : UnityEvent<GameObject>
    {
    }

    [SerializeField] OnSelectHistoryUpdateEvent m_OnSelectEvent = new OnSelectHistoryUpdateEvent();

    public static GameObject currentSelected => GetInstance().m_CurrentSelected;

    public static GameObject lastSelected => GetInstance().m_LastSelected;

    public static OnSelectHistoryUpdateEvent onSelectEvent => GetInstance().m_OnSelectEvent;

    void Awake()
    {
        if (m_Instance && m_Instance != this)
        {
            Debug.LogWarning($"Multiple instances of EventSystemTrackHistory arent allowed");
            // Only this component is destroyed, not the GameObject it sits on.
            Destroy(this);
            return;
        }

        m_Instance = this;
    }

    void Update()
    {
        var eventSystem = EventSystem.current;
        // Without an event system, the history stays as it was and no event fires.
        if (!eventSystem)
            return;

        // Example: selecting A and then B leaves lastSelected as A and currentSelected as B, and
        // the event fires with B. Deselecting fires it with null.
        if (m_CurrentSelected != eventSystem.currentSelectedGameObject)
        {
            m_LastSelected = m_CurrentSelected;
            m_CurrentSelected = eventSystem.currentSelectedGameObject;
            m_OnSelectEvent.Invoke(m_CurrentSelected);
        }
    }
}
