/*
 * Marker attribute with no data, usable only on properties.
 */
using System;
using UnityEngine;


[AttributeUsage( AttributeTargets.Property )]
public class SerializeSceneTest : PropertyAttribute
{
}
