/*
 * Flips a boolean on left click, mirrors it into an animator bool and plays an on or off sound,
 * with an outline while hovered. All changes go through the State setter: sounds play only when
 * Assigns.Struct returns true, while the animator is written on every assignment. A parent Tile
 * that is neither Scrambled nor Solved turns the click into the camera noise event, so solved
 * tiles still toggle.
 */
using Shell;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Mirotra
{
    public class Togglable : SimpleBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        [NotEditable(NotEditableIn.PlayMode)]
        private bool m_State;
        public bool State
        {
            get => m_State;
            set
            {
                if (Assigns.Struct(ref m_State, value))
                {
                    // <<< SE TOCA
                    if (m_State)
                    {
                        Sonorize2D.Play3D(m_SoundOn, transform.position);
                    }
                    else
                    {
                        // m_SoundOff is optional; without it the on sound also plays when turning
                        // off.
                        Sonorize2D.Play3D(m_SoundOff ? m_SoundOff : m_SoundOn, transform.position);
                    }
                    // >>> SE TOCA
                }

                // Sits outside the change check, so even assigning the same value writes the
                // animator bool again.
                var animator = this.animator;
                if (animator)
                {
                    animator.SetBool(m_StateHash, m_State);
                }
            }
        }

        [SerializeField]
        private string m_StateKey = "State";
        [SerializeField]
        private int    m_StateHash;

        Tile           _tile;
        public Tile    Tile    => _tile ? _tile : _tile = GetComponentInParent<Tile>();

        [Header("Sounds")]
        [SerializeField]
        private AudioClip m_SoundOn;

        [SerializeField]
        [Tooltip("Not required")]
        private AudioClip m_SoundOff;

        [Header("Events")]
        public UnityEvent Event = new UnityEvent();

        OutlineBehaviour outline;
        void Awake()
        {
            // Assigns the serialized value to itself through the setter so the animator bool
            // matches it from the start.
            State = m_State;
            outline = GetComponent<OutlineBehaviour>();
        }

        void OnEnable()
        {
            outline.enabled = false;
        }

        void OnValidate()
        {
            // Recomputed whenever m_StateKey changes in the editor; the setter uses only this
            // saved hash.
            m_StateHash = Animator.StringToHash(m_StateKey);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            if (Tile && Tile.State != MirotraState.Scrambled && Tile.State != MirotraState.Solved)
            {
                CommonResources.Instance.CameraNopNoiseEvent.Raise();
                return;
            }

            State = !State;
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
