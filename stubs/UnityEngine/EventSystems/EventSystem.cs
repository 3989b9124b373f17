// Plain stand-in of Unity's UnityEngine.EventSystems (EventSystem, event data, handler interfaces), for running the game's scripts without Unity.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        // Enabled event systems, most recently enabled first.
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        static EventSystem() => UnityHost.OnReset += () => s_Systems.Clear();

        public static EventSystem current => s_Systems.Count > 0 ? s_Systems[0] : null;

        [SerializeField] GameObject m_FirstSelected;
        GameObject m_CurrentSelected;

        public GameObject firstSelectedGameObject { get => m_FirstSelected; set => m_FirstSelected = value; }
        public GameObject currentSelectedGameObject => m_CurrentSelected;

        void OnEnable()
        {
            s_Systems.Remove(this);
            s_Systems.Insert(0, this);
        }

        void OnDisable() => s_Systems.Remove(this);

        void Start()
        {
            if (m_FirstSelected && !m_CurrentSelected)
                SetSelectedGameObject(m_FirstSelected);
        }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        // Sends OnDeselect to the old selection and OnSelect to the new one.
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (selected == m_CurrentSelected)
                return;
            ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
            m_CurrentSelected = selected;
            ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) => this.eventSystem = eventSystem;
        public EventSystem eventSystem { get; }
        public bool used { get; private set; }
        public void Use() => used = true;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public InputButton button { get; set; }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public int clickCount { get; set; }
        public GameObject pointerEnter { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public float distance;
        public Vector3 worldPosition;
        public Vector3 worldNormal;
        public Vector2 screenPosition;
        public bool isValid => gameObject != null;
    }

    // Needed by the game's camera only as a RequireComponent type: the host delivers pointer events itself.
    public class PhysicsRaycaster : MonoBehaviour { }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static readonly EventFunction<ISelectHandler> selectHandler = (h, e) => h.OnSelect(e);
        public static readonly EventFunction<IDeselectHandler> deselectHandler = (h, e) => h.OnDeselect(e);

        // Calls functor on every active and enabled component of target implementing T; an exception is logged.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (!target)
                return false;
            var handlers = new List<T>();
            foreach (var component in target.GetComponents<Component>())
                if (component is T handler && (!(component is Behaviour b) || b.isActiveAndEnabled))
                    handlers.Add(handler);
            foreach (var handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        // Executes on the first object from root up its parents that handles T; returns it, or null.
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            for (var t = root ? root.transform : null; t != null; t = t.parent)
                if (Execute(t.gameObject, eventData, functor))
                    return t.gameObject;
            return null;
        }
    }
}
