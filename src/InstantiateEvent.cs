/*
 * Each time CreateEvent runs, spawns a prefab copy at this object's position plus an offset. When
 * pooling is on, the copy comes from a PoolObject that Start adds and configures.
 */
using UnityEngine;

public class InstantiateEvent : MonoBehaviour
{
    [Header("Behaviour")]
    [SerializeField] private GameObject m_Prefab;
    [SerializeField] private Vector3 m_Offset;

    [Header("Pool")]
    [SerializeField] private bool m_UsePool = true;
    [SerializeField] private int m_DefaultCount = 4;
    private PoolObject _pool;

    private void Start()
    {
        if (m_UsePool)
        {
            _pool = gameObject.AddComponent<PoolObject>();
            _pool.prefab = m_Prefab;
            _pool.count = m_DefaultCount;
        }
    }

    public void CreateEvent()
    {
        // Falls back to Instantiate when pooling is off or Start has not yet run.
        GameObject copy = _pool ? _pool.Request(null) : Instantiate(m_Prefab);

        Transform t = copy.transform;
        t.position = transform.position + m_Offset;
        t.localScale = Vector3.one;
        t.localRotation = Quaternion.identity;
    }
}
