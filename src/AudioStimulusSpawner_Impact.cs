/*
 * Spawns an audio stimulus object at the first contact of any collision whose relative speed
 * reaches minImpactVelocityMag, with a higher volume multiplier for faster hits.
 */
using CS.AudioToolkit;
using ZALVETIA.Essentials;
using ZALVETIA.GameSDK.ConsistentPhysics;
using GALDAVIA.StimulusSystem;
using UnityEngine;
using Random = UnityEngine.Random;

public class AudioStimulusSpawner_Impact : MonoBehaviour
{
    [SerializeField]
    private GameObject audioSourcePrefab;
    [SerializeField]
    private float spawnedObjectAngularVelocity;
    [SerializeField]
    private float minImpactVelocityMag = 2;

    private void OnCollisionEnter2D(Collision2D collision)
    {
        float collisionMag = collision.relativeVelocity.magnitude;
        if (collisionMag < minImpactVelocityMag)
        {
            return;
        }
        var go = GlobalEntityInstantiator.InstantiateObject(audioSourcePrefab, "AudioSources", collision.contacts[0].point, null, null, null, ActivationType.Activate);
        // Mathf.Lerp clamps its factor, so a speed of 5 gives a multiplier of 1.5 and any speed of
        // 10 or more gives 2.
        go.GetComponent<AudioStimulus_Source>().ExternalVolumeMultiplicatorEvaluator += () =>
            Mathf.Lerp(1f, 2f, collisionMag / 10f);
        // Zero leaves the spawned Rigidbody2D's angular velocity untouched.
        if (spawnedObjectAngularVelocity != 0)
        {
            go.GetComponent<Rigidbody2D>().angularVelocity = spawnedObjectAngularVelocity;
        }
    }
}
