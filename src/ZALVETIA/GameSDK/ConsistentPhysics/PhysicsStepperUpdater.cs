using UnityEngine;

namespace ZALVETIA.GameSDK.ConsistentPhysics
{
    /// <summary>
    /// Runs one PhysicsStepper step in each of the engine's fixed updates while a level runs. The
    /// simulation starts once a level has been deserialized, and again for each new level; while
    /// none stands (the main menu, a level loading) no simulation runs. Disabling stops it.
    /// </summary>
    public class PhysicsStepperUpdater : MonoBehaviour
    {
        private bool waitingForLevel;

        private void Update()
        {
            if (SceneDeserializer.DeSerialized || waitingForLevel)
                return;

            waitingForLevel = true;
            PhysicsStepper.StopSimulation();
            SceneDeserializer.CallOnSceneDeserialized(StartLevel);
        }

        private void StartLevel()
        {
            waitingForLevel = false;
            PhysicsStepper.StartSimulation();
        }

        private void FixedUpdate()
        {
            if (PhysicsStepper.SimulationStarted)
                PhysicsStepper.Simulate();
        }

        private void OnDisable()
        {
            PhysicsStepper.StopSimulation();
        }
    }
}
