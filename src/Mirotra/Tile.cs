using UnityEngine;

namespace Mirotra
{
    /// <summary>
    /// One piece of a Shape, with its state. Its controls take pointer events only while it is
    /// interactive.
    /// </summary>
    public class Tile : StateMachineBehaviour<MirotraState>
    {
        /// <summary>
        /// Enables or disables the Clickable, Togglable and Turnable controls under it, inactive ones too.
        /// </summary>
        public bool Interactive
        {
            set
            {
                foreach (var control in GetComponentsInChildren<MonoBehaviour>(true))
                {
                    if (control is Clickable || control is Togglable || control is TurnableSimple)
                    {
                        control.enabled = value;
                    }
                }
            }
        }

        public void Scramble() => State = MirotraState.Scrambled;

        protected override void OnStateChanged(MirotraState current, MirotraState next)
        {
        }
    }
}
