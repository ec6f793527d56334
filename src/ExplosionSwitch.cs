/*
 * Shows one child at a time as the selected explosion, cycling forward on E and backward on Q with
 * wraparound, and shakes the assigned camera on either key. Start activates the initial selection,
 * and Update toggles the children again only when the index changed.
 */
using UnityEngine;

public class ExplosionSwitch : MonoBehaviour
{
    public CameraShake cameraShake;
    public int selectedExplosion;

    // Start is called before the first frame update
    void Start()
    {
        SelectExplosion();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.E)) {
            StartCoroutine(cameraShake.Shake(.1f, .2f));
        }

        if (Input.GetKeyDown(KeyCode.Q)) {
            StartCoroutine(cameraShake.Shake(.1f, .2f));
        }

        // Remembered so children are toggled only on frames where a key actually changed the
        // selection.
        var lastSelected = selectedExplosion;

        if (Input.GetKeyDown(KeyCode.E)) {
            // Example: with three children at index 2, E wraps back to 0.
            if (selectedExplosion >= transform.childCount - 1) {
                selectedExplosion = 0;
            }
            else {
                selectedExplosion++;
            }

        }

        if (Input.GetKeyDown(KeyCode.Q)) {
            // At index 0, Q wraps to the last child.
            if (selectedExplosion <= 0) {
                selectedExplosion = transform.childCount - 1;
            }
            else {
                selectedExplosion--;
            }

        }

        if(lastSelected != selectedExplosion) {
            SelectExplosion();
        }
    }

    void SelectExplosion() {

        int iter = 0;

        // Enumerating a Transform visits its children in hierarchy order, so iter matches each
        // child's index.
        foreach(Transform exp in transform) {
            if(iter == selectedExplosion) {
                exp.gameObject.SetActive(true);
            }
            else {
                exp.gameObject.SetActive(false);
            }

            iter++;
        }
    }
}
