/*
 * Marks a field as not editable in editor mode, play mode or both; the flags combine, so All sets
 * both bits.
 */
using System;
using UnityEngine;

[System.Flags]
public enum NotEditableIn
{
	EditorMode		= 1 << 0,
	PlayMode		= 1 << 1,
	All				= EditorMode | PlayMode
}

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public class NotEditableAttribute : PropertyAttribute
{
	public NotEditableAttribute(NotEditableIn type = NotEditableIn.All)
	{
		this.type = type;
	}

	public NotEditableIn type { get; set; }
}
