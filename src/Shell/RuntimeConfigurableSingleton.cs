using UnityEngine;

namespace Shell
{
    /// <summary>
    /// The asset named like the type in Resources, or a new default one when none is shipped.
    /// </summary>
    public abstract class RuntimeConfigurableSingleton<T> : ScriptableObject where T : RuntimeConfigurableSingleton<T>
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                // Unity's null check: an instance destroyed since (e.g. by a world reset) is loaded again.
                if (!_instance)
                {
                    _instance = Resources.Load<T>(typeof(T).Name);
                    if (!_instance)
                    {
                        _instance = CreateInstance<T>();
                    }
                    _instance.OnInstanceLoad();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Called once each time the instance is loaded or created.
        /// </summary>
        protected abstract void OnInstanceLoad();
    }
}
