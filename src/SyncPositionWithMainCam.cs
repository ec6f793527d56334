using UnityEngine;

/// <summary>
/// MonoBehaviour which keeps its position at a fixed offset to the main camera
/// Usecase: In order to move GameObjects we want to match our camera movement on a touchscreen
/// </summary>
public class SyncPositionWithMainCam : MonoBehaviour {

    private Camera _camera;
    private Camera Camera {
        get {
            // Re-resolve Camera.main whenever the cached camera is missing, disabled or inactive.
            if(_camera == null || !_camera.enabled || !_camera.gameObject.activeInHierarchy) {
                _camera = Camera.main;
            }
            // Still unusable after lookup means no camera this frame; callers skip the frame.
            if (_camera == null || !_camera.enabled || !_camera.gameObject.activeInHierarchy) {
                return null;
            }
            return _camera;
        }
    }


    private Vector3 offset;
    private bool offsetInitialized = false;


    //
    // Private Methods
    //
    void Initialize() {

        if (offsetInitialized) return;
        if (Camera == null) return;

        // Offset is taken from positions on the first frame a camera exists; any offset set in the
        // scene before that counts.
        offset = transform.position - Camera.transform.position;
        offsetInitialized = true;
    }


    //
    // Unity Callbacks
    //
    void LateUpdate() {

        Initialize();

        if (!offsetInitialized) return;
        if (Camera == null) return;

        // Runs in LateUpdate so the camera has already moved this frame.
        transform.position = Camera.transform.position + offset;
    }
}
