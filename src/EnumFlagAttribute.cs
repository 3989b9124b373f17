/*
 * Property attribute carrying an optional enum name for a custom inspector drawer.
 */
using UnityEngine;

public class EnumFlagAttribute : PropertyAttribute {
	public string enumName;

	public EnumFlagAttribute() {
	}

	public EnumFlagAttribute(string name) {
		enumName = name;
	}
}
