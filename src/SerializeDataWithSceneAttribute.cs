/*
 * Marks a field or property with an id and an editor flag; order 100 sets its inspector drawer
 * order.
 */
using System;
using UnityEngine;


[AttributeUsage( AttributeTargets.Field | AttributeTargets.Property )]
public class SerializeDataWithSceneAttribute : PropertyAttribute
{
	public readonly int internalID;
	public readonly bool editorData;

	public SerializeDataWithSceneAttribute (int internalID, bool editorData = false) {
		this.internalID = internalID;
		this.editorData = editorData;
		order = 100;
	}
}
