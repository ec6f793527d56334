/*
 * Marker attribute with no data, for classes and interfaces.
 */
using System;

[AttributeUsage( AttributeTargets.Class | AttributeTargets.Interface )]
public class SerializeWithSceneAttribute : Attribute
{
}
