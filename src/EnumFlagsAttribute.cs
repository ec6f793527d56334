/*
 * Marks a field with a PropertyAttribute that carries no settings.
 */
using UnityEngine;

public class EnumFlagsAttribute : PropertyAttribute {
	public EnumFlagsAttribute() { }
}
