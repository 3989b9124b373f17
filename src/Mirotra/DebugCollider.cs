/*
 * Draws every Collider on this object in the Scene view as a green wire box with a
 * half-transparent fill, using each collider's world-space bounds.
 */
using UnityEngine;

namespace Mirotra
{
    public class DebugCollider : MonoBehaviour
    {
        void OnDrawGizmos()
        {
            foreach (var item in GetComponents<Collider>())
            {
                var b = item.bounds;
                Gizmos.color = Color.green;
                Gizmos.DrawWireCube(b.center, b.size);
                Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 0.5f);
                Gizmos.DrawCube(b.center, b.size);
            }
        }
    }
}
