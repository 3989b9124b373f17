using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Keeps an object selected for keyboard and pad navigation: at start, and when input comes with
/// nothing selected.
/// </summary>
public class HighlightOnInput : MonoBehaviour
{
    public GameObject highlight;

    public bool startSelected;

    /// <summary>
    /// Removes this component when disabled, so a panel can add a fresh one each time it opens.
    /// </summary>
    public bool destroyOnDisable;

    void OnEnable()
    {
        if (startSelected)
            Select();
    }

    void Start()
    {
        // Added by AddComponent, OnEnable has run before the fields were set.
        if (startSelected)
            Select();
    }

    void Update()
    {
        var eventSystem = EventSystem.current;
        if (!eventSystem || eventSystem.currentSelectedGameObject)
            return;

        if (Input.anyKeyDown || Input.GetButtonDown("Horizontal") || Input.GetButtonDown("Vertical") || Input.GetButtonDown("Submit"))
            Select();
    }

    void OnDisable()
    {
        if (destroyOnDisable)
            Destroy(this);
    }

    void Select()
    {
        var eventSystem = EventSystem.current;
        if (eventSystem && highlight && highlight.activeInHierarchy)
            eventSystem.SetSelectedGameObject(highlight);
    }
}
