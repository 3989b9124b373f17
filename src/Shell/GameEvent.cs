using System;
using System.Collections.Generic;
using UnityEngine;

namespace Shell
{
    /// <summary>
    /// An event asset that objects raise and listen to.
    /// </summary>
    [CreateAssetMenu(menuName = "Shell/Game Event")]
    public class GameEvent : ScriptableObject
    {
        private readonly List<Action> m_Listeners = new List<Action>();

        public void RegisterListener(Action listener)
        {
            if (!m_Listeners.Contains(listener))
            {
                m_Listeners.Add(listener);
            }
        }

        public void UnregisterListener(Action listener)
        {
            m_Listeners.Remove(listener);
        }

        public void Raise()
        {
            // A copy, so a listener may register or unregister while the event is raised.
            foreach (var listener in m_Listeners.ToArray())
            {
                listener();
            }
        }
    }
}
