/*
 * Coroutine that moves the object's local x and y to random offsets scaled by magnitude each
 * frame, then restores the starting local position.
 */
using System.Collections;
using UnityEngine;

public class CameraShake : MonoBehaviour {

    public IEnumerator Shake(float duration, float magnitude) {
        var originalPos = transform.localPosition;

        // Starting below zero makes the shake run about 0.15 seconds longer than duration.
        float elapsed = -0.15f;

        while(elapsed < duration) {
            var x = Random.Range(-0.7f, 0.7f) * magnitude;
            var y = Random.Range(-0.7f, 0.7f) * magnitude;

            transform.localPosition = new Vector3(x, y, originalPos.z);

            elapsed += Time.deltaTime;
            yield return null;
        }

        transform.localPosition = originalPos;
    }
}
