using UnityEngine;

public class Rotator : MonoBehaviour
{
    public float rotationSpeed;
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Degrees per second about the downward axis, framerate independent.
        transform.Rotate(Vector3.down, rotationSpeed * Time.deltaTime);
    }
}
