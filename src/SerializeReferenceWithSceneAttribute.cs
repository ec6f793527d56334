/*
 * Marks a field or property as a reference with an id and an editor flag; order 100 sets its
 * inspector drawer order.
 */
using System;
using UnityEngine;


[AttributeUsage( AttributeTargets.Field | AttributeTargets.Property )]
public class SerializeReferenceWithSceneAttribute : PropertyAttribute
{
	public readonly int internalID;
	public readonly bool editorData;

	public SerializeReferenceWithSceneAttribute (int internalID, bool editorData = false) {
		this.internalID = internalID;
		this.editorData = editorData;
		order = 100;
	}
}
