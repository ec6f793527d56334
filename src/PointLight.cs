/*
 * Feeds a shader point light from this object: position, x scale as range, and color go into
 * globals named by prefixing parameterName. Values are set on Awake and afterwards every frame
 * only while animated is set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PointLight : MonoBehaviour
{
    public string parameterName = "PointLight1";

    [ColorUsage(false, true)]
    public Color color;

    public bool animated;

    void Awake()
    {
        SetValues();
    }

    // Update is called once per frame
    void Update()
    {
        if (animated)
        SetValues();
    }

    void SetValues() {
        // With the default prefix these are PointLight1Position, PointLight1Range and
        // PointLight1Color.
        Shader.SetGlobalVector(parameterName + "Position", transform.position);
        Shader.SetGlobalFloat(parameterName + "Range", transform.localScale.x);
        Shader.SetGlobalColor(parameterName + "Color", color);
    }

}
