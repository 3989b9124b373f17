/*
 * Handles an open request for a shape. OpenShape always raises the open event first, then reads
 * the shape state. If the state is Solved it plays the open trigger and sound, and otherwise it
 * plays the locked trigger and sound.
 */
using Shell;
using UnityEngine;
using UnityEngine.Serialization;

namespace Mirotra
{
    public class UIOpenShape : SimpleBehaviour
    {
        [Header("Properties")]
        [SerializeField] private IntegerReference m_ShapeState;
        [SerializeField] private GameEvent m_OpenEvent;
        
        [Header("Open")]
        [SerializeField] private string m_Open;
        [SerializeField] private int m_OpenHash;
        
        [Header("Locked")]
        [SerializeField] private string m_Locked;
        [SerializeField] private int m_LockedHash;
        
        [Header("Sound")]
        [SerializeField] private AudioClip m_SoundOpen;
        [SerializeField] private AudioClip m_SoundLocked;
        
        /// <summary>
        /// The hashes are recomputed from the names whenever they are edited in the inspector;
        /// OpenShape uses only the hashes, so these must be current.
        /// </summary>
        private void OnValidate()
        {
            m_OpenHash = Animator.StringToHash(m_Open);
            m_LockedHash = Animator.StringToHash(m_Locked);
        }

        public void OpenShape()
        {
            m_OpenEvent.Raise();
            
            // The integer is cast to MirotraState, and any value other than Solved takes the
            // locked branch.
            var state = (MirotraState) m_ShapeState.Value;
            
            if (state == MirotraState.Solved)
            {
                animator.SetTrigger(m_OpenHash);
                Sonorize2D.Play(m_SoundOpen, 1f);
            }
            else
            {
                animator.SetTrigger(m_LockedHash);
                Sonorize2D.Play(m_SoundLocked, 1f);
            }
        }
    }
}
