/*
 * Keeps a stack of ready copies of a prefab under a hidden child object. Awake creates the
 * inactive container, and Start then fills the stack with count copies. Request pops a copy and
 * reparents it out of the container. Free pushes the copy back and parents it under the container,
 * which hides it because the container is inactive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoolObject : MonoBehaviour
{
	const int defaultCount = 4;

	public GameObject prefab;

	[Obsolete]
	[HideInInspector]
	public bool forceLoad;

	private Stack<GameObject> avaliable = new Stack<GameObject>();

	private Transform container;

	public int count = defaultCount;

	void Awake()
	{
		GameObject containerObject = new GameObject("Container");
		containerObject.transform.SetParent(transform);
		containerObject.SetActive(false);
		container = containerObject.transform;
	}

	void Start()
	{
		for (int i = 0; i < count; i++)
		{
			Instantiate();
		}
	}

	const float forceLoadTimeout = 5f;

	IEnumerator ForcePrefabLoad()
	{
		var instance = Request();
		instance.transform.position = new Vector3(65536, 65536, 65536);
		float remain = forceLoadTimeout;

		while (remain > 0f)
		{
			remain -= Time.unscaledDeltaTime;
			if (!instance)
			{
				yield break;
			}
			if (avaliable.Contains(instance))
			{
				yield break;
			}

			yield return null;
		}

		Destroy(instance);
	}

	void Instantiate()
	{
		var instance = Instantiate(prefab, container);
		var collector = instance.AddComponent<PoolInstance>();
		collector.pool = this;
		avaliable.Push(instance);
	}

	public GameObject Request(Transform parent = null)
	{
		// An empty stack grows by four new copies, not by count.
		if (avaliable.Count == 0)
			for (int i = 0; i < defaultCount; i++)
				Instantiate();

		var instance = avaliable.Pop();
		// A null parent moves the copy to the scene root, where it shows again if its own active
		// flag is set.
		instance.transform.SetParent(parent);
		return instance;
	}

	public GameObject[] Request(int count)
	{
		var result = new GameObject[count];
		for (int i = 0; i < count; i++)
		{
			result[i] = Request();
		}
		return result;
	}

	public void Free(GameObject instance)
	{
		avaliable.Push(instance);
		// Passing false for worldPositionStays keeps the copy's local values unchanged.
		instance.transform.SetParent(container, false);
	}

	public void Free(GameObject[] instances)
	{
		for (int i = 0; i < instances.Length; i++)
		{
			Free(instances[i]);
		}
	}
}
