// Plain stand-in of Unity's UnityEngine.EventSystems (EventSystem, pointer events) with the host's UI controls, for running the game's scripts without Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        // Enabled event systems, most recently enabled first.
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        static EventSystem() => UnityHost.OnReset += s_Systems.Clear;

        public static EventSystem current => s_Systems.Count > 0 ? s_Systems[0] : null;
        public GameObject currentSelectedGameObject { get; private set; }

        void OnEnable()
        {
            s_Systems.Remove(this);
            s_Systems.Insert(0, this);
        }

        void OnDisable() => s_Systems.Remove(this);

        // Nothing here handles OnSelect/OnDeselect, so selecting only records the object.
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }

    public class PointerEventData
    {
        public enum InputButton { Left, Right, Middle }
        public PointerEventData(EventSystem eventSystem) { }
        public InputButton button;
        public int pointerId;
        public RaycastResult pointerCurrentRaycast;
    }

    public struct RaycastResult { public Vector3 worldPosition; }

    // Only a RequireComponent type of the game's camera: the host delivers pointer events itself.
    public class PhysicsRaycaster : MonoBehaviour { }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}

namespace UnityEngine
{
    public static partial class UnityHost
    {
        // What LayoutRebuilder was asked to rebuild, in order (cleared by Reset).
        public static List<(RectTransform rect, bool immediate)> LayoutRebuilds { get; } = new List<(RectTransform rect, bool immediate)>();

        // Each delivers as ExecuteEvents.ExecuteHierarchy and returns the GameObject that handled it, or null.
        // Default data: left button, pointerId -1, a raycast hitting target's position.
        public static GameObject PointerClick(GameObject target, PointerEventData data = null) => Deliver<IPointerClickHandler>(target, data, (h, e) => h.OnPointerClick(e));
        public static GameObject PointerEnter(GameObject target, PointerEventData data = null) => Deliver<IPointerEnterHandler>(target, data, (h, e) => h.OnPointerEnter(e));
        public static GameObject PointerExit(GameObject target, PointerEventData data = null) => Deliver<IPointerExitHandler>(target, data, (h, e) => h.OnPointerExit(e));
        public static GameObject BeginDrag(GameObject target, PointerEventData data = null) => Deliver<IBeginDragHandler>(target, data, (h, e) => h.OnBeginDrag(e));
        public static GameObject Drag(GameObject target, PointerEventData data = null) => Deliver<IDragHandler>(target, data, (h, e) => h.OnDrag(e));
        public static GameObject EndDrag(GameObject target, PointerEventData data = null) => Deliver<IEndDragHandler>(target, data, (h, e) => h.OnEndDrag(e));

        // Adds a persistent call to evt, as the inspector does.
        public static void AddPersistentCall(UnityEventBase evt, Object target, string methodName) =>
            evt.m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = methodName });

        // The first object from target up its parents with active, enabled handlers gets the event; an exception is logged.
        static GameObject Deliver<T>(GameObject target, PointerEventData data, Action<T, PointerEventData> send)
        {
            data ??= new PointerEventData(EventSystem.current) { pointerId = -1, pointerCurrentRaycast = { worldPosition = target ? target.transform.position : Vector3.zero } };
            for (var t = target ? target.transform : null; t != null; t = t.parent)
            {
                var handlers = t.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
                foreach (var h in handlers)
                    try { send(h, data); } catch (Exception e) { Debug.LogException(e); }
                if (handlers.Count > 0)
                    return t.gameObject;
            }
            return null;
        }
    }
}
