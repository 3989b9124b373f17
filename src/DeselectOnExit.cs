/*
 * Clears the EventSystem selection when the pointer leaves this object, but only if this object is
 * the selected one.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DeselectOnExit : MonoBehaviour, IPointerExitHandler
{
    public void OnPointerExit(PointerEventData eventData)
    {
        var eventSystem = EventSystem.current;
        if (eventSystem.currentSelectedGameObject == this.gameObject)
            eventSystem.SetSelectedGameObject(null);
    }
}
