using UnityEngine;

namespace ZALVETIA.GameSDK.ConsistentPhysics
{
    /// <summary>
    /// Runs one PhysicsStepper step in each of the engine's fixed updates while enabled; the first
    /// one starts the simulation, disabling stops it.
    /// </summary>
    public class PhysicsStepperUpdater : MonoBehaviour
    {
        private void FixedUpdate()
        {
            PhysicsStepper.Simulate();
        }

        private void OnDisable()
        {
            PhysicsStepper.StopSimulation();
        }
    }
}
