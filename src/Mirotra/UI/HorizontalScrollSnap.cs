using System;
using UnityEngine;
using UnityEngine.UI;

namespace Mirotra.UI
{
    /// <summary>
    /// The screens are the children of the ScrollRect's content. Each frame the one nearest the
    /// horizontal scroll position is current and the scroll eases onto it.
    /// </summary>
    public class HorizontalScrollSnap : MonoBehaviour
    {
        [SerializeField] private ScrollRect m_ScrollRect;
        [SerializeField] private float m_SnapSpeed = 10f;

        /// <summary>
        /// Raised with the new screen's index when the current screen changes.
        /// </summary>
        public event Action<int> onScreenChange;

        private int _currentScreen = -1;

        void Awake()
        {
            if (!m_ScrollRect)
            {
                m_ScrollRect = GetComponent<ScrollRect>();
            }
        }

        public GameObject GetScreen(int screen) => m_ScrollRect.content.GetChild(screen).gameObject;

        void Update()
        {
            var count = m_ScrollRect.content.childCount;
            if (count == 0)
            {
                return;
            }

            var last = Mathf.Max(count - 1, 1);
            var position = m_ScrollRect.normalizedPosition;
            var screen = Mathf.RoundToInt(Mathf.Clamp01(position.x) * (count - 1));

            if (screen != _currentScreen)
            {
                _currentScreen = screen;
                onScreenChange?.Invoke(screen);
            }

            position.x = Mathf.Lerp(position.x, (float)screen / last, Time.deltaTime * m_SnapSpeed);
            m_ScrollRect.normalizedPosition = position;
        }
    }
}
