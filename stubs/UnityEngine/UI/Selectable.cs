// Plain stand-in of Unity's UnityEngine.UI selectables (Selectable, Navigation, Button, Dropdown), for running the game's scripts without Unity.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct Navigation
    {
        [Flags]
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

        [SerializeField] Mode m_Mode;
        [SerializeField] Selectable m_SelectOnUp;
        [SerializeField] Selectable m_SelectOnDown;
        [SerializeField] Selectable m_SelectOnLeft;
        [SerializeField] Selectable m_SelectOnRight;

        public Mode mode { get => m_Mode; set => m_Mode = value; }
        public Selectable selectOnUp { get => m_SelectOnUp; set => m_SelectOnUp = value; }
        public Selectable selectOnDown { get => m_SelectOnDown; set => m_SelectOnDown = value; }
        public Selectable selectOnLeft { get => m_SelectOnLeft; set => m_SelectOnLeft = value; }
        public Selectable selectOnRight { get => m_SelectOnRight; set => m_SelectOnRight = value; }

        public static Navigation defaultNavigation => new Navigation { m_Mode = Mode.Automatic };
    }

    public class Selectable : UIBehaviour, IPointerDownHandler
    {
        [SerializeField] Navigation m_Navigation = Navigation.defaultNavigation;
        [SerializeField] bool m_Interactable = true;

        public Navigation navigation { get => m_Navigation; set => m_Navigation = value; }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        // No CanvasGroup here: interactable alone decides.
        public virtual bool IsInteractable() => m_Interactable;

        public virtual void Select()
        {
            if (EventSystem.current)
                EventSystem.current.SetSelectedGameObject(gameObject);
        }

        // A left press selects it, as in Unity.
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            var eventSystem = EventSystem.current;
            if (eventData.button == PointerEventData.InputButton.Left && IsInteractable() && m_Navigation.mode != Navigation.Mode.None && eventSystem)
                eventSystem.SetSelectedGameObject(gameObject, eventData);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
                m_OnClick.Invoke();
        }
    }

    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            [SerializeField] Sprite m_Image;

            public OptionData() { }
            public OptionData(string text, Sprite image)
            {
                m_Text = text;
                m_Image = image;
            }

            public string text { get => m_Text; set => m_Text = value; }
            public Sprite image { get => m_Image; set => m_Image = value; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] RectTransform m_Template = null;
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();
        GameObject m_Dropdown;

        public List<OptionData> options { get => m_Options; set => m_Options = value; }
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public int value { get => m_Value; set => Set(value); }

        public void SetValueWithoutNotify(int input) => Set(input, false);

        // As Unity: nothing without options or when unchanged; else clamped and announced.
        void Set(int input, bool sendCallback = true)
        {
            if (input == m_Value || m_Options.Count == 0)
                return;
            m_Value = Mathf.Clamp(input, 0, m_Options.Count - 1);
            if (sendCallback)
                m_OnValueChanged.Invoke(m_Value);
        }

        public virtual void OnPointerClick(PointerEventData eventData) => Show();

        // Opens the list (a plain child "Dropdown List") unless it is open or the dropdown cannot be used.
        public void Show()
        {
            if (!IsActive() || !IsInteractable() || m_Dropdown)
                return;
            m_Dropdown = CreateDropdownList(m_Template ? m_Template.gameObject : null);
        }

        public void Hide()
        {
            if (!m_Dropdown)
                return;
            DestroyDropdownList(m_Dropdown);
            m_Dropdown = null;
        }

        protected virtual GameObject CreateDropdownList(GameObject template)
        {
            var list = new GameObject("Dropdown List");
            list.transform.SetParent(transform, false);
            return list;
        }

        protected virtual void DestroyDropdownList(GameObject dropdownList) => Destroy(dropdownList);
    }
}
