/*
 * A copy carrying PoolInstance goes back to its pool; any other object is destroyed, at frame end
 * or at once.
 */
using System;
using UnityEngine;

public static class PoolObjectUtil
{
	public static void DestroyOrFree(this GameObject gameObject)
	{
		var collector = gameObject.GetComponent<PoolInstance>();
		if (collector)
		{
			collector.FreeInstance();
		}
		else
		{
			UnityEngine.Object.Destroy(gameObject);
		}
	}

	public static void DestroyImmediateOrFree(this GameObject gameObject)
	{
		var collector = gameObject.GetComponent<PoolInstance>();
		if (collector)
		{
			collector.FreeInstance();
		}
		else
		{
			UnityEngine.Object.DestroyImmediate(gameObject);
		}
	}
}
