// Plain stand-in of Unity's Mesh, MeshFilter, colliders and Physics.Raycast (against box colliders), for running the game's scripts without Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    public class Mesh : Object
    {
        [SerializeField] Vector3[] m_Vertices = new Vector3[0];
        [SerializeField] Vector3[] m_Normals = new Vector3[0];
        [SerializeField] int[] m_Triangles = new int[0];
        [SerializeField] Bounds m_Bounds;

        public int vertexCount => m_Vertices.Length;
        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set => m_Vertices = (Vector3[])value.Clone(); }
        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        // Assigning triangles recalculates the bounds, as Unity does.
        public int[] triangles { get => (int[])m_Triangles.Clone(); set { m_Triangles = (int[])value.Clone(); RecalculateBounds(); } }
        public Bounds bounds { get => m_Bounds; set => m_Bounds = value; }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = new Bounds(); return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            m_Bounds = b;
        }

        // Joins the meshes into this one; with useMatrices each vertex goes through its instance's
        // matrix and each normal through that matrix's inverse transpose. Submeshes are not kept apart.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            var vs = new List<Vector3>();
            var ns = new List<Vector3>();
            var ts = new List<int>();
            bool anyNormals = combine.Any(c => c.mesh && c.mesh.m_Normals.Length > 0);
            foreach (CombineInstance c in combine)
            {
                if (!c.mesh) continue;
                Matrix4x4 m = useMatrices ? c.transform : Matrix4x4.identity, inv = m.inverse;
                int offset = vs.Count;
                vs.AddRange(c.mesh.m_Vertices.Select(v => m.MultiplyPoint3x4(v)));
                if (anyNormals)
                    for (int i = 0; i < c.mesh.m_Vertices.Length; i++)
                    {
                        Vector3 n = i < c.mesh.m_Normals.Length ? c.mesh.m_Normals[i] : Vector3.zero;
                        ns.Add(new Vector3(inv.m00 * n.x + inv.m10 * n.y + inv.m20 * n.z, inv.m01 * n.x + inv.m11 * n.y + inv.m21 * n.z, inv.m02 * n.x + inv.m12 * n.y + inv.m22 * n.z).normalized);
                    }
                ts.AddRange(c.mesh.m_Triangles.Select(t => t + offset));
            }
            m_Vertices = vs.ToArray();
            m_Normals = ns.ToArray();
            m_Triangles = ts.ToArray();
            RecalculateBounds();
        }

        internal Mesh Copy(string copyName) => new Mesh { m_Vertices = m_Vertices, m_Normals = m_Normals, m_Triangles = m_Triangles, m_Bounds = m_Bounds, name = copyName };
    }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        [NonSerialized] bool m_Own;

        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; m_Own = false; } }

        // The first read swaps a shared mesh for this filter's own copy, or makes a new one when none is set, as Unity does.
        public Mesh mesh
        {
            get
            {
                if (!m_Mesh) m_Mesh = new Mesh();
                else if (!m_Own) m_Mesh = m_Mesh.Copy(m_Mesh.name + " Instance");
                m_Own = true;
                return m_Mesh;
            }
            set { m_Mesh = value; m_Own = true; }
        }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        internal virtual Bounds localBounds => new Bounds();

        // The world axis-aligned box around the collider's local box.
        public Bounds bounds
        {
            get
            {
                Matrix4x4 m = transform.localToWorldMatrix;
                Bounds l = localBounds;
                Vector3 e = l.extents;
                var b = new Bounds(m.MultiplyPoint3x4(l.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(m.MultiplyPoint3x4(l.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                return b;
            }
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }
        internal override Bounds localBounds => new Bounds(m_Center, m_Size);
    }

    public class MeshCollider : Collider
    {
        [SerializeField] Mesh m_SharedMesh;

        public Mesh sharedMesh { get => m_SharedMesh; set => m_SharedMesh = value; }
        internal override Bounds localBounds => m_SharedMesh ? m_SharedMesh.bounds : new Bounds();
    }

    public class Rigidbody : Component { }
    public class Rigidbody2D : Component { }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Transform transform => collider ? collider.transform : null;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        // Nearest enabled BoxCollider on an active object that the ray enters (not one it starts inside).
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            float best = maxDistance;
            foreach (BoxCollider c in Object.FindObjectsOfType<BoxCollider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                // In the box's own space the ray is o + t * d with the same t as in world space.
                Matrix4x4 m = c.transform.worldToLocalMatrix;
                Vector3 o = m.MultiplyPoint3x4(ray.origin), d = m.MultiplyVector(ray.direction);
                Bounds b = c.localBounds;
                if (b.Contains(o) || !b.IntersectRay(o, d, out float t) || t > best) continue;
                best = t;
                hitInfo = new RaycastHit { collider = c, point = ray.GetPoint(t), distance = t };
            }
            return hitInfo.collider;
        }
    }
}
