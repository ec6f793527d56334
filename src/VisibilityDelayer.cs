/*
 * Synchronized step that finishes once delay seconds have passed, checked once per frame. Time is
 * scaled game time, or with useRealtime, real time that ignores the time scale.
 */
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.Coroutines;
using System.Collections;
using UnityEngine;

public class VisibilityDelayer : SyncInitializationBehaviour
{
    public float delay = 1;

    [SerializeField]
    bool useRealtime = false;

    protected override IEnumerable Sync(CustomCoroutines.SyncMode mode)
    {
        float startTime;
        if (useRealtime)
        {
            startTime = Time.realtimeSinceStartup;
        }
        else
        {
            startTime = Time.time;
        }
        while (true)
        {
            float currentTime;
            if (useRealtime)
            {
                currentTime = Time.realtimeSinceStartup;
            }
            else
            {
                currentTime = Time.time;
            }
            // The comparison is strictly greater. With scaled time and a delay of 0, the first
            // check sees the same Time.time and so waits at least one frame. A time scale of 0
            // holds the step until time resumes.
            if (currentTime > startTime + delay)
            {
                break;
            }
            yield return null;
        }
    }

    protected override void OnDisableEx()
    {
        base.OnDisableEx();
    }
}
