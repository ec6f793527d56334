/*
 * Every frame writes alpha to the _Alpha float of each material on the listed renderers, using
 * either their shared materials or per-renderer instances.
 */
using UnityEngine;

public class SetMaterialAlpha : MonoBehaviour {

    [Range(0, 1)]
    public float alpha;
    public bool sharedMaterial;
    public Renderer[] renderers;

    private void Update() {
        foreach(var renderer in renderers) {
            if (sharedMaterial) {
                // Changing shared materials affects every renderer that uses them.
                foreach(var material in renderer.sharedMaterials) {
                   material.SetFloat("_Alpha", alpha);
                }
            }else {  
                // Renderer.materials hands back per-renderer copies, created on first access.
                foreach(var material in renderer.materials) {
                    material.SetFloat("_Alpha", alpha);
                }
            }
        }
    }
}
