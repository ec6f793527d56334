/*
 * Each frame writes this object's world position into a vector property on the renderer's
 * material, either directly or eased toward it with SmoothDamp on x and y.
 */
using UnityEngine;

public class PositionToShaderParameter : MonoBehaviour
{
    public string parameterName;

    public Renderer affectedRenderer;

    public bool smooth;
    public float smoothTime;


    private Vector3 oldPos;
    private Vector3 newPos;
    private float velocityX;
    private float velocityY;


    void Awake()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (!smooth) {
            // Reading Renderer.material gives this renderer its own material instance, so other
            // renderers sharing the material are not changed.
            affectedRenderer.material.SetVector(parameterName, transform.position);
            return;
        }

        // oldPos and the velocities carry over between frames; oldPos starts at the origin, so the
        // first frames ease in from there, and z stays zero.
        newPos.x = Mathf.SmoothDamp(oldPos.x, transform.position.x, ref velocityX, smoothTime);
        newPos.y = Mathf.SmoothDamp(oldPos.y, transform.position.y, ref velocityY, smoothTime);

        affectedRenderer.material.SetVector(parameterName, newPos);

        oldPos = newPos;


    }
}
