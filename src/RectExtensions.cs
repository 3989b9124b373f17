/*
 * Gives the midpoints of a rectangle's edges, with yMin as the top edge and yMax as the bottom.
 */
using UnityEngine;

public static class RectExtensions
{
	public static Vector2 GetTopCenter(this Rect r)
	{
		var result = r.center;
		result.y = r.yMin;
		return result;
	}

	public static Vector2 GetBottomCenter(this Rect r)
	{
		var result = r.center;
		result.y = r.yMax;
		return result;
	}

	public static Vector2 GetLeftCenter(this Rect r)
	{
		var result = r.center;
		result.x = r.xMin;
		return result;
	}

	public static Vector2 GetRightCenter(this Rect r)
	{
		var result = r.center;
		result.x = r.xMax;
		return result;
	}

	public static float Radius(this Rect rect)
	{
		// Returns the larger side, so a 4 by 10 rect gives 10.
		return Mathf.Max(rect.width, rect.height);
	}
}
