/*
 * Added to each pooled copy so the copy can return to its pool.
 */
using UnityEngine;

public class PoolInstance : MonoBehaviour
{
	public PoolObject pool { get; set; }

	public void FreeInstance()
	{
		pool.Free(gameObject);
	}
}
