/*
 * Arranges transform hierarchies by reparenting with a reset, shifting sibling order, and resizing
 * a child list by cloning or destroying children. It also clones a RectTransform in place and
 * searches parents or direct children.
 */
using UnityEngine;

public static class TransformsExtensions
{
	public static void SetParentAndReset(this Transform transform, Transform parent)
	{
		// The resets that follow put the transform at the parent's origin with no rotation and
		// unit scale.
		transform.SetParent(parent, false);
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
	}

	public static void MoveBack(this Transform transform)
	{
		int i = transform.GetSiblingIndex();
		transform.SetSiblingIndex(i - 1);
	}

	public static void MoveFront(this Transform transform)
	{
		int i = transform.GetSiblingIndex();
		transform.SetSiblingIndex(i + 1);
	}

	public static void ResizeChildCount(this Transform list, int length)
	{
		while (length < list.childCount)
		{
			// DestroyImmediate lowers childCount at once, so the loop ends; the first child goes
			// each pass.
			UnityEngine.Object.DestroyImmediate(list.GetChild(0).gameObject);
		}
		while (length > list.childCount)
		{
			// New entries copy the first child, so at least one child must exist.
			Transform t = UnityEngine.Object.Instantiate(list.GetChild(0));
			t.SetParent(list, false);
		}
		UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(list as RectTransform);
	}

	public static void RemoveAllChildren(this Transform transform)
	{
		while (transform.childCount != 0)
		{
			Object.DestroyImmediate(transform.GetChild(0).gameObject);
		}
	}

	public static RectTransform CloneInPlace(this RectTransform original, Transform parent = null)
	{
		if (!parent)
			parent = original.parent;
		RectTransform clone = UnityEngine.Object.Instantiate(original);
		clone.SetParent(parent, false);
		clone.anchorMax = original.anchorMax;
		clone.anchorMin = original.anchorMin;
		clone.pivot = original.pivot;
		// World position is copied after the anchors and pivot, so the clone sits on the original
		// even under another parent.
		clone.position = original.position;
		clone.sizeDelta = original.sizeDelta;
		return clone;
	}

	public static RectTransform GetRectTransform(this Component compoment)
	{
		return (compoment.transform as RectTransform);
	}

	public static bool IsChild(this Transform self, Transform child)
	{
		Transform test = child.parent;
		// Starts at the child's parent, so a transform never counts as its own child.
		while (test)
		{
			if (test == self)
				return true;
			test = test.parent;
		}
		return false;
	}

	public static bool IsChild(this Transform self, GameObject child)
	{
		return self.IsChild(child.transform);
	}

	public static Transform FindChildEvenyDisabled(this Transform self, string childName)
	{
		// Checks only direct children, by exact name, and returns the first match.
		for (int i = 0; i < self.childCount; i++)
		{
			var child = self.GetChild(i);
			if (child.name.Equals(childName))
				return child;
		}
		return null;
	}
}
