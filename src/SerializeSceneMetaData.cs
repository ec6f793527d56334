/*
 * Marks a property; AllowAppend is true whenever an append string was given, that is, whenever it
 * is non-null.
 */
using System;
using UnityEngine;

[AttributeUsage (AttributeTargets.Property)]
public class SerializeSceneMetaData : PropertyAttribute
{
	public string appendString;

	public SerializeSceneMetaData(string appendString = null) {
		this.appendString = appendString;
	}

	public bool AllowAppend => appendString != null;
}
