// Plain stand-in of Unity's UnityEngine.UI (graphics, selectables, layout, Canvas), for running the game's scripts without Unity.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        // Null until one is set: there is no renderer, so no default UI material is made.
        public Material material;
    }

    public abstract class MaskableGraphic : Graphic { }
    public class Image : MaskableGraphic { public Sprite sprite; }
    public class RawImage : MaskableGraphic { public Texture texture; }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public string text { get => m_Text; set => m_Text = value; }
    }

    [Serializable]
    public struct Navigation
    {
        public enum Mode { None, Horizontal, Vertical, Automatic, Explicit }
        public Mode mode;
        public Selectable selectOnUp, selectOnDown, selectOnLeft, selectOnRight;
    }

    public class Selectable : UIBehaviour
    {
        public Navigation navigation = new Navigation { mode = Navigation.Mode.Automatic };
        public bool interactable = true;

        // No CanvasGroup here: interactable alone decides.
        public bool IsInteractable() => interactable;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick => m_OnClick;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && isActiveAndEnabled && interactable)
                m_OnClick.Invoke();
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public Sprite image;
            public OptionData(string text, Sprite image) => (this.text, this.image) = (text, image);
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        [SerializeField] int m_Value;
        GameObject m_List;

        // As Unity: nothing without options or when unchanged; else clamped and announced.
        public int value
        {
            get => m_Value;
            set
            {
                if (value == m_Value || options.Count == 0)
                    return;
                m_Value = Mathf.Clamp(value, 0, options.Count - 1);
                onValueChanged.Invoke(m_Value);
            }
        }

        // Opens the list (a plain child "Dropdown List") unless it is open or the dropdown cannot be used.
        public void Show()
        {
            if (isActiveAndEnabled && interactable && !m_List)
                m_List = CreateDropdownList(null);
        }

        // As Unity: disabling destroys the shown list.
        void OnDisable() => Hide();

        public void Hide()
        {
            if (m_List)
                DestroyDropdownList(m_List);
            m_List = null;
        }

        protected virtual GameObject CreateDropdownList(GameObject template)
        {
            var list = new GameObject("Dropdown List");
            list.transform.SetParent(transform, false);
            return list;
        }

        protected virtual void DestroyDropdownList(GameObject dropdownList) => Destroy(dropdownList);
    }

    // No layout engine: the rebuilds asked for are recorded in UnityHost.LayoutRebuilds.
    public static class LayoutRebuilder
    {
        static LayoutRebuilder() => UnityHost.OnReset += UnityHost.LayoutRebuilds.Clear;
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) => UnityHost.LayoutRebuilds.Add((layoutRoot, true));
        public static void MarkLayoutForRebuild(RectTransform rect) => UnityHost.LayoutRebuilds.Add((rect, false));
    }

    // The scroll position is stored as is (0..1 per axis, y = 1 at the top); content is not moved.
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public Vector2 normalizedPosition = new Vector2(0f, 1f);
    }

    public class GridLayoutGroup : UIBehaviour { public Vector2 spacing; }

    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public ScaleMode uiScaleMode;
        public Vector2 referenceResolution = new Vector2(800f, 600f);
        public float matchWidthOrHeight;
    }
}
