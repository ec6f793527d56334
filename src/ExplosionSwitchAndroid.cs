/*
 * Each press of the primary mouse button shakes the camera and activates the next child, wrapping
 * from the last child back to the first. Only the child at the selected index stays active.
 */
using UnityEngine;

public class ExplosionSwitchAndroid : MonoBehaviour {

    public CameraShake cameraShake;
    public int selectedExplosion;

    // Start is called before the first frame update
    void Start() {
        SelectExplosion();
    }

    // Update is called once per frame
    void Update() {
        if (Input.GetMouseButtonDown(0)) {
            StartCoroutine(cameraShake.Shake(.1f, .2f));
        }

        var lastSelected = selectedExplosion;

        if (Input.GetMouseButtonDown(0)) {
            // Using >= also wraps an index that is already past the last child.
            if (selectedExplosion >= transform.childCount - 1) {
                selectedExplosion = 0;
            } else {
                selectedExplosion++;
            }

        }

        if (lastSelected != selectedExplosion) {
            SelectExplosion();
        }
    }

    void SelectExplosion() {

        int iter = 0;

        // A child is enabled only when its hierarchy position equals the selected index, so an
        // out-of-range index disables them all.
        foreach (Transform exp in transform) {
            if (iter == selectedExplosion) {
                exp.gameObject.SetActive(true);
            } else {
                exp.gameObject.SetActive(false);
            }

            iter++;
        }
    }
}
