/*
 * Stores the three QualitySettings shadow values that one preset mapping applies.
 */
using UnityEngine;

public class ShadowOption : ScriptableObject
{
	public ShadowQuality shadowQuality;
	public ShadowResolution shadowResolution;
	public ShadowProjection shadowProjection;
}
