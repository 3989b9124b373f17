/*
 * Sets the render queue of every material on this object's renderers and on its children's
 * renderers, at Start or whenever Set is called. Renderer.materials hands back per-renderer
 * material instances, so shared materials on other objects keep their own queue.
 */
using UnityEngine;

namespace Mirotra
{
    public class ZMaskable : MonoBehaviour
    {
        [SerializeField] private int m_RenderQueue = 3000;

        private void Start()
        {
            Set();
        }

        public void Set()
        {
            Set(gameObject, m_RenderQueue);
        } 
        
        public static void Set(GameObject gameObject, int renderQueue)
        {
            // The object's own renderer is handled here and visited again in the loop below,
            // because GetComponentsInChildren includes the object itself.
            var renderer = gameObject.GetComponent<Renderer>();
          
            if (renderer)
            {
                foreach (var mat in renderer.materials)
                {
                    mat.renderQueue = renderQueue;
                }
            }
                
            var renderers = gameObject.GetComponentsInChildren<Renderer>();
            
            foreach (var r in renderers)
            {
                foreach (var material in r.materials)
                {
                    material.renderQueue = renderQueue;
                }
                
                r.material.renderQueue = renderQueue;
            }
        }
    }
}
