using System;
using UnityEngine;

namespace Mirotra
{
    /// <summary>
    /// A level entry of a pack.
    /// </summary>
    [Serializable]
    public class UnityScene
    {
        [SerializeField] private string m_Name;

        public string Name => m_Name;

        // Set by UnityScenePackHelper at start; not saved with the pack.
        public UnityScenePack Pack { get; set; }
        public int PackIndex { get; set; }
        public int SceneNumber { get; set; }

        public void Load()
        {
            Transition.ChangeTo(Name);
        }
    }
}
