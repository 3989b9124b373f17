using UnityEngine;

namespace Mirotra
{
    /// <summary>
    /// While enabled, the object is registered with the camera's OutlinePostEffect and its renderers
    /// are on the effect's outline layer; disabling puts their layers back.
    /// </summary>
    public class OutlineBehaviour : MonoBehaviour
    {
        private OutlinePostEffect m_Effect;
        private Renderer[] m_Renderers;
        private int[] m_Layers;

        void OnEnable()
        {
            var effect = OutlinePostEffect.Instance;
            if (!effect)
            {
                return;
            }

            effect.AddOutline(this);
            // The effect's single-outline rule may have turned this one off instead of adding it.
            if (!enabled)
            {
                return;
            }

            m_Effect = effect;
            m_Renderers = GetComponentsInChildren<Renderer>();
            m_Layers = new int[m_Renderers.Length];
            for (int i = 0; i < m_Renderers.Length; i++)
            {
                var go = m_Renderers[i].gameObject;
                m_Layers[i] = go.layer;
                go.layer = effect.outlineLayer.LayerIndex;
            }
        }

        void OnDisable()
        {
            if (m_Renderers == null)
            {
                return;
            }

            if (m_Effect)
            {
                m_Effect.RemoveOutline(this);
            }

            // Backwards, so a renderer listed twice on one object ends on its first saved layer.
            for (int i = m_Renderers.Length - 1; i >= 0; i--)
            {
                if (m_Renderers[i])
                {
                    m_Renderers[i].gameObject.layer = m_Layers[i];
                }
            }

            m_Effect = null;
            m_Renderers = null;
        }
    }
}
