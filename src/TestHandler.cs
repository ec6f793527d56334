/*
 * Spawns testCount prefab copies at random points inside the spawnMin to spawnMax box as a
 * movement load test. Each copy moves right at a random 1.3 to 1.7 units per second. In Behaviour
 * mode each copy has its own TestWalkerBehaviour; in Job mode one Burst parallel job moves them
 * all. Restart applies NextStartTestMode, destroys every copy and respawns them through
 * PreserveObjectCount. Native arrays are freed in CleanUp, at the start of each
 * PreserveObjectCount and on destroy.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.Collections;
using Unity.Jobs;
using Unity.Burst;
using Unity.Mathematics;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.Math;
using System.Linq;

public class TestHandler : InitializationBehaviour
{
    #region inspector fields

    [SerializeField]
    private Vector3 spawnMin = Vector3.zero;

    [SerializeField]
    private Vector3 spawnMax = Vector3.zero;

    /// <summary>
    /// Public so buttons can change it; TestModeCountButton keeps it at zero or above.
    /// </summary>
    public int testCount = 100;

    #endregion

    #region private fields

    /// <summary>
    /// Kept parallel with rigidbody2Ds: index i in both refers to the same object, and both are
    /// trimmed from the end together.
    /// </summary>
    private List<Transform> instantiatedObjects = new List<Transform>();

    private List<Rigidbody2D> rigidbody2Ds = new List<Rigidbody2D>();

    /// <summary>
    /// Each entry holds a position in x and y, with z and w at zero; the arrays exist only in Job
    /// mode.
    /// </summary>
    private NativeArray<float4> walkerPositions;
    private NativeArray<float> walkerSpeeds;

    /// <summary>
    /// The active mode changes only in Restart; toggles write NextStartTestMode, so switching
    /// mid-run takes effect at the next Restart.
    /// </summary>
    private TestMode testMode;

    #endregion

    #region loka vars

    [SerializeField]
    private Transform instantiationParent = default;
    public GameObject prefab;

    #endregion

    public TestMode NextStartTestMode;

    #region enums

    public enum TestMode
    {
        Behaviour,
        Job
    }

    #endregion

    #region unity methods

    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();
        CleanUp();
    }

    #endregion

    #region public methods

    public void Restart()
    {
        testMode = NextStartTestMode;

        // Both lists are emptied so that PreserveObjectCount starts from zero and spawns the full
        // testCount in the new mode.
        instantiatedObjects.Clear();
        instantiationParent.DestroyChildrenImmediate();
        rigidbody2Ds.Clear();
        PreserveObjectCount();
    }

    private void CleanUp()
    {
        if (walkerPositions.IsCreated)
        {
            walkerPositions.Dispose();
        }

        if (walkerSpeeds.IsCreated)
        {
            walkerSpeeds.Dispose();
        }
    }

    public void PreserveObjectCount()
    {
        // Disposes first; in Behaviour mode the arrays stay unallocated, and Update returns before
        // touching them.
        CleanUp();

        // check if we don't have to do anything
        if (instantiatedObjects.Count == testCount)
        {
            // Nothing to spawn or delete; in Job mode the freed arrays are still rebuilt below.
        }
        else if (instantiatedObjects.Count < testCount)
        {
            // We need to spawn some!
            for (int i = instantiatedObjects.Count; i < testCount; i++)
            {
                var obj = GameObjectHelper.Instantiate
                (
                    prefab,
                    instantiationParent,
                    GetSpawnPosition(),
                    name: $"obj{i}"
                );

                instantiatedObjects.Add(obj.transform);
                var rb = obj.GetComponent<Rigidbody2D>();
                rigidbody2Ds.Add(rb);

                // In Job mode no walker component is added, because the job moves these bodies.
                if (testMode == TestMode.Behaviour)
                {
                    var walkerBehaviour = obj.AddComponent<TestWalkerBehaviour>();
                    walkerBehaviour.rigidbody2D = rb;
                }
            }
        }
        else
        {
            // We need to delete some!
            do
            {
                // Removes from the end: going from 100 to 50 destroys obj99 down to obj50. The
                // do-while is safe because this branch runs only when the count exceeds testCount.
                GameObjectHelper.Destroy(instantiatedObjects.Last().gameObject);
                instantiatedObjects.RemoveAt(instantiatedObjects.Count - 1);
                rigidbody2Ds.RemoveAt(rigidbody2Ds.Count - 1);
            } while (instantiatedObjects.Count > testCount);
        }

        if (testMode == TestMode.Job)
        {
            // Persistent allocations live until disposed, which CleanUp does; they are sized to
            // the object count after spawning or removal.
            walkerPositions = new NativeArray<float4>(instantiatedObjects.Count, Allocator.Persistent);
            walkerSpeeds = new NativeArray<float>(instantiatedObjects.Count, Allocator.Persistent);
            
            for(int i = 0; i < rigidbody2Ds.Count; i++)
            {
                var walkerObject = rigidbody2Ds[i];
                walkerPositions[i] = new float4(walkerObject.position, 0, 0);
                // Every call picks new speeds, including for objects that already existed.
                walkerSpeeds[i] = RandomHelper.Range(1.3f, 1.7f);
            }
        }
    }

    #endregion

    #region private methods

    private void Update()
    {
        if (testMode != TestMode.Job)
        {
            return;
        }

        var job = new WalkerJob()
        {
            deltaTime = Time.deltaTime,
            speeds = walkerSpeeds,
            positions = walkerPositions
        };
        // A batch size of 1 splits the work per element; Complete blocks until the job ends, so
        // the results are usable this frame. For example, with speed 1.5 and deltaTime 0.02, x
        // grows by 0.03.
        JobHandle handle = job.Schedule(walkerPositions.Length, 1);
        JobHandle.ScheduleBatchedJobs();
        handle.Complete();

        // Assign results back to behaviours
        for (int i = 0; i < rigidbody2Ds.Count; i++)
        {
            float4 jobTransform = walkerPositions[i];
            // Between frames the position lives in the array, not in the body, so anything else
            // that moves a body is overwritten on the next frame.
            rigidbody2Ds[i].position = new Vector2(jobTransform.x, jobTransform.y);
        }
    }

    /// <summary>
    /// Picks each axis on its own, giving a point inside the box spanned by spawnMin and spawnMax.
    /// </summary>
    private Vector3 GetSpawnPosition()
    {
        return new Vector3
        (
            RandomHelper.Range(spawnMin.x, spawnMax.x),
            RandomHelper.Range(spawnMin.y, spawnMax.y),
            RandomHelper.Range(spawnMin.z, spawnMax.z)
        );
    }

    #endregion

    #region nested types

    [BurstCompile]
    private struct WalkerJob : IJobParallelFor
    {
        public void Execute(int index)
        {
            // Direction is (1, 0, 0, 0), so only x changes; each index writes only its own
            // element, as IJobParallelFor requires.
            positions[index] = positions[index] + (Direction * speeds[index] * deltaTime);
        }

        private static readonly float4 Direction = new float4(1, 0, 0, 0);

        /// <summary>
        /// Marking the inputs ReadOnly lets the job safety system allow parallel reads of the
        /// speeds array.
        /// </summary>
        [ReadOnly]
        public float deltaTime;

        [ReadOnly]
        public NativeArray<float> speeds;

        public NativeArray<float4> positions;
    }

    #endregion
}
