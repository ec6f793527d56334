/*
 * Once on Awake, in edit mode too, copies this object's position and scale into global focus
 * shader vectors; later moves are not applied.
 */
using UnityEngine;

[ExecuteInEditMode]
public class OverlayGradient : MonoBehaviour
{
    void Awake()
    {
        SetValues();
    }


    private void SetValues() {
        Shader.SetGlobalVector("FocusPosition", transform.position);
        Shader.SetGlobalVector("FocusScale", transform.localScale);
    }
}
