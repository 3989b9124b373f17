/*
 * Merges the meshes of the listed renderers into one mesh on this object, hides the source
 * renderers, and hands the result to the MeshFilter and to any MeshCollider. Start combines only
 * if the filter has no shared mesh yet. Combine calls Clear before building, so only one generated
 * mesh exists at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Mirotra
{
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshRenderer))]
    public class SimpleMeshCombine : MonoBehaviour
    {
        [SerializeField] private List<MeshRenderer> m_Meshes;

        private MeshFilter filter;

        private Mesh mesh;

        #region Monobehaviour

        private void Start()
        {
            filter = GetComponent<MeshFilter>();
            // An existing mesh, for example one combined earlier in the editor, is kept as it is.
            if (filter.sharedMesh != null)
            {
                return;
            }

            Combine();
        }

        #endregion

        public void Combine()
        {
            // Renderers without a MeshFilter are dropped, so combine holds only real meshes.
            var information = m_Meshes.Select(x => new {render = x, filter = x.GetComponent<MeshFilter>()})
                .Where(x => x.filter != null).ToList();
            var combine = new CombineInstance[information.Count];
            for (var i = 0; i < information.Count; i++)
            {
                combine[i].mesh = information[i].filter.sharedMesh;
                // CombineMeshes bakes each child into world space; the vertex and normal lines
                // below bring the result back into this object's local space.
                combine[i].transform = information[i].filter.transform.localToWorldMatrix;
                // The source renderer is disabled so its geometry is not drawn twice.
                information[i].render.enabled = false;
            }

            Clear();
            mesh = new Mesh();
            // A GUID name makes each generated mesh distinguishable.
            mesh.name = Guid.NewGuid().ToString();
            mesh.CombineMeshes(combine);
            mesh.vertices = mesh.vertices.Select(x => transform.InverseTransformPoint(x)).ToArray();
            mesh.normals = mesh.normals.Select(x => transform.InverseTransformDirection(x)).ToArray();
            // The bounds must be recomputed after the vertices move into local space, or culling
            // would use the world-space box.
            mesh.RecalculateBounds();
            filter = GetComponent<MeshFilter>();
            filter.mesh = mesh;
            var collider = GetComponent<MeshCollider>();
            if (collider != null)
            {
                collider.sharedMesh = mesh;
            }
        }

        public void Clear()
        {
            if (mesh != null)
            {
                filter = GetComponent<MeshFilter>();
                // Destroy is not allowed outside play mode, so the editor path uses
                // DestroyImmediate.
                if (Application.isPlaying)
                {
                    Destroy(mesh);
                }
                else
                {
                    DestroyImmediate(mesh);
                }

                filter.mesh = null;
            }
        }
    }
}
