/*
 * Turns a left click into an animator trigger, a positional sound and the Event callbacks, and
 * shows an outline while the pointer hovers. Clicks depend on the parent Tile: a solved tile
 * ignores them, any other state but Scrambled raises the camera noise event instead, and an object
 * with no parent Tile always accepts them.
 */
using Shell;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Mirotra
{
    public class Clickable : SimpleBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        private string m_Trigger;
        /// <summary>
        /// Filled from m_Trigger in OnValidate, which runs in the editor, so the hash is saved with
        /// the object rather than worked out at run time.
        /// </summary>
        [SerializeField]
        private int    m_TriggerHash;

        Tile           _tile;
        /// <summary>
        /// Searches this object and its parents once and caches the result; while no Tile is found,
        /// the null cache fails the check and the search repeats on each access.
        /// </summary>
        public Tile    Tile    => _tile ? _tile : _tile = GetComponentInParent<Tile>();

        [Header("Sounds")]
        [SerializeField]
        private AudioClip m_Sound;

        [Header("Events")]
        public UnityEvent Event = new UnityEvent();

        OutlineBehaviour outline;
        void Awake()
        {
            outline = GetComponent<OutlineBehaviour>();
        }

        void OnEnable()
        {
            outline.enabled = false;
        }

        void OnValidate()
        {
            m_TriggerHash = Animator.StringToHash(m_Trigger);
        }

        public void Click()
        {
            // <<< SE TOCA
            var animator = this.animator;
            // The animator is optional; without one the click still plays the sound.
            if (animator)
            {
                animator.SetTrigger(m_TriggerHash);
            }

            Sonorize2D.Play3D(m_Sound, transform.position);
            // >>> SE TOCA
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            if (Tile)
            {
                if (Tile.State == MirotraState.Solved)
                {
                    return;
                }
                else if (Tile.State != MirotraState.Scrambled)
                {
                    CommonResources.Instance.CameraNopNoiseEvent.Raise();
                    return;
                }
            }

            Click();
            Event.Invoke();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            outline.enabled = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            outline.enabled = false;
        }
    }
}
