using UnityEngine;

namespace Mirotra
{
    /// <summary>
    /// A pack of levels, an asset under Resources/Packs.
    /// </summary>
    [CreateAssetMenu(menuName = "Mirotra/Scene Pack")]
    public class UnityScenePack : ScriptableObject
    {
        [SerializeField] private UnityScene[] m_Levels = new UnityScene[0];
        [SerializeField] private int m_Order;
        [SerializeField] private Locate.LocalizedString m_Title;

        public UnityScene[] Levels => m_Levels;
        /// <summary>
        /// Packs are listed by ascending Order.
        /// </summary>
        public int Order => m_Order;
        public Locate.LocalizedString Title => m_Title;
    }
}
