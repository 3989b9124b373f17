// Plain stand-in of Unity: the host's UI controls (pointer events it delivers, layout rebuilds it reads back, inspector-made listeners).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static partial class UnityHost
    {
        // What LayoutRebuilder was asked to rebuild, in order (cleared by Reset).
        public static List<(RectTransform rect, bool immediate)> LayoutRebuilds { get; } = new List<(RectTransform rect, bool immediate)>();

        // Each delivers like ExecuteEvents.ExecuteHierarchy and returns the GameObject that handled it, or null.
        // Default data: left button, pointerId -1, at Input.mousePosition, raycast hitting target.
        public static GameObject PointerClick(GameObject target, PointerEventData data = null) => Deliver<IPointerClickHandler>(target, data, (h, e) => h.OnPointerClick(e));
        public static GameObject PointerEnter(GameObject target, PointerEventData data = null) => Deliver<IPointerEnterHandler>(target, data, (h, e) => h.OnPointerEnter(e));
        public static GameObject PointerExit(GameObject target, PointerEventData data = null) => Deliver<IPointerExitHandler>(target, data, (h, e) => h.OnPointerExit(e));
        public static GameObject PointerDown(GameObject target, PointerEventData data = null) => Deliver<IPointerDownHandler>(target, data, (h, e) => h.OnPointerDown(e));
        public static GameObject PointerUp(GameObject target, PointerEventData data = null) => Deliver<IPointerUpHandler>(target, data, (h, e) => h.OnPointerUp(e));
        public static GameObject BeginDrag(GameObject target, PointerEventData data = null) => Deliver<IBeginDragHandler>(target, data, (h, e) => h.OnBeginDrag(e));
        public static GameObject Drag(GameObject target, PointerEventData data = null) => Deliver<IDragHandler>(target, data, (h, e) => h.OnDrag(e));
        public static GameObject EndDrag(GameObject target, PointerEventData data = null) => Deliver<IEndDragHandler>(target, data, (h, e) => h.OnEndDrag(e));

        // Adds a persistent call to evt, as the inspector does.
        public static void AddPersistentCall(UnityEventBase evt, Object target, string methodName, UnityEventCallState state = UnityEventCallState.RuntimeOnly)
        {
            evt.persistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = methodName, m_CallState = state });
        }

        static GameObject Deliver<T>(GameObject target, PointerEventData data, Action<T, PointerEventData> send) where T : IEventSystemHandler
        {
            if (data == null)
            {
                Vector2 position = Input.mousePosition;
                var hit = new RaycastResult { gameObject = target, screenPosition = position, worldPosition = target ? target.transform.position : Vector3.zero };
                data = new PointerEventData(EventSystem.current)
                {
                    button = PointerEventData.InputButton.Left, pointerId = -1, position = position,
                    clickCount = typeof(T) == typeof(IPointerClickHandler) ? 1 : 0, pointerEnter = target,
                    pointerCurrentRaycast = hit, pointerPressRaycast = hit,
                };
            }
            return ExecuteEvents.ExecuteHierarchy<T>(target, data, (h, e) => send(h, data));
        }
    }
}
