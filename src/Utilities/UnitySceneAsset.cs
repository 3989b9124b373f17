using UnityEngine;

namespace Utilities
{
    [System.Serializable]
    public class UnitySceneAsset : ISerializationCallbackReceiver
    {
        [SerializeField]
        public Object scene;

        public string name;

        public override string ToString()
        {
            return name;
        }

        public static implicit operator UnitySceneAsset(Object scene)
        {
            return new UnitySceneAsset()
            {
                scene = scene,
                name = scene.name
            };
        }

        public string GetEditorPath()
        {
#if !UNITY_EDITOR
            return null;
#else
            return UnityEditor.AssetDatabase.GetAssetPath(scene);
#endif
        }

        public void OnBeforeSerialize()
        {
            if (scene)
                name = scene.name;
        }

        public void OnAfterDeserialize()
        {
        }
    }
}
