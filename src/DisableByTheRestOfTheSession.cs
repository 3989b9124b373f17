/*
 * Records tags in a static set that lasts for the session. The first object to wake with a tag
 * keeps the tag and stays active. Later objects with that tag deactivate themselves until Enable
 * removes it.
 */
using UnityEngine;
using System.Collections.Generic;

public class DisableByTheRestOfTheSession : MonoBehaviour
{
	[SerializeField]
	string disableTag = "*";

	/// <summary>
	/// Static, so every instance shares it, and it outlives scene loads.
	/// </summary>
	static HashSet<string> state = new HashSet<string>();

	void Awake()
	{
		CheckThenDisable(disableTag, gameObject);
	}

	public static void CheckThenDisable(string tag, GameObject target)
	{
		if (IsDisabled(tag))
		{
			target.SetActive(false);
		}
		else
		{
			Disable(tag);
		}
	}

	public static bool IsDisabled(string tag)
	{
		return state.Contains(tag);
	}

	public static void Enable(string tag)
	{
		if (!state.Remove(tag))
		{
			Debug.LogWarning(string.Format("Tag \"{0}\" already enabled.", tag));
		}
	}

	public static void Disable(string tag)
	{
		state.Add(tag);
	}
}
