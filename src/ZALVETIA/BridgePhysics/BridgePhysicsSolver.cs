/*
 * Runs one bridge simulation update on the job system. Init allocates the state that the caller
 * fills in, a scratch result for the force job, a scratch position and velocity buffer, and the
 * chosen integrator. SolveAllInPlace splits the time step into iterations. For each integrator
 * stage it runs the force job, then the integrator job writing into the scratch buffers, then
 * swaps the scratch and state arrays so the state holds the new values without copying. Joint
 * forces are cleared once per solve and accumulate over all of its evaluations.
 */
using System;
using System.Collections.Generic;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;

namespace ZALVETIA.BridgePhysics
{
    /// <summary>
    /// Paired position and velocity arrays with one entry per joint; the solver keeps two instances
    /// and swaps them after each stage.
    /// </summary>
    public class BridgeJointPositionAndVelocity : IDisposable
    {
        public NativeArray<float2> position;
        public NativeArray<float2> velocity;

        internal BridgeJointPositionAndVelocity(int jointCount)
        {
            position = new NativeArray<float2>(jointCount, Allocator.Persistent);
            velocity = new NativeArray<float2>(jointCount, Allocator.Persistent);
        }

        public void Dispose()
        {
            position.Dispose();
            velocity.Dispose();
        }

        /// <summary>
        /// Copies into another instance, which must have the same joint count for
        /// NativeArray.CopyTo to succeed.
        /// </summary>
        public void CopyTo(BridgeJointPositionAndVelocity copyTo)
        {
            position.CopyTo(copyTo.position);
            velocity.CopyTo(copyTo.velocity);
        }
    }

    /// <summary>
    /// Contains all input data required to run the physics solver.
    /// </summary>
    public class BridgeState : IDisposable
    {
        public int linkCount { get; private set; }
        public int jointCount { get; private set; }
        public NativeArray<float> jointMasses;
        public NativeArray<BridgeJointProperties> jointProperties;
        public NativeArray<float2> jointExternalForces;
        public NativeArray<BridgeLink> links;
        public BridgeJointPositionAndVelocity jointPosAndVel;
        public NativeArray<bool> linkBroken;
        public NativeArray<float> linkBreakFactor;
        /// <summary>
        /// Note that jointForces are actual Forces, not accelerations caused by the forces. This array will be reset to 0 every physics simulation update frame.
        /// </summary>
        public NativeArray<float2> jointForces;

        /// <summary>
        /// Every array starts zeroed, so the caller must fill masses, properties, links and
        /// starting positions before solving.
        /// </summary>
        internal BridgeState(int jointCount, int linkCount)
        {
            this.linkCount = linkCount;
            this.jointCount = jointCount;
            jointPosAndVel = new BridgeJointPositionAndVelocity(jointCount);
            jointExternalForces = new NativeArray<float2>(jointCount, Allocator.Persistent);
            jointForces = new NativeArray<float2>(jointCount, Allocator.Persistent);
            jointProperties = new NativeArray<BridgeJointProperties>(jointCount, Allocator.Persistent);
            jointMasses = new NativeArray<float>(jointCount, Allocator.Persistent);
            links = new NativeArray<BridgeLink>(linkCount, Allocator.Persistent);
            linkBreakFactor = new NativeArray<float>(linkCount, Allocator.Persistent);
            linkBroken = new NativeArray<bool>(linkCount, Allocator.Persistent);
        }

        public void Dispose()
        {
            jointPosAndVel?.Dispose();
            jointExternalForces.Dispose();
            jointForces.Dispose();
            jointProperties.Dispose();
            jointMasses.Dispose();
            links.Dispose();
            linkBreakFactor.Dispose();
            linkBroken.Dispose();
        }

        /// <summary>
        /// Current distance between the link's two joints, read from whichever position buffer the
        /// state holds after the last swap.
        /// </summary>
        public float GetLinkLength(int linkIndex)
        {
            var link = links[linkIndex];
            var posFrom = jointPosAndVel.position[link.jointFrom];
            var posTo = jointPosAndVel.position[link.jointTo];
            return UnityEngine.Vector2.Distance(posFrom, posTo);
        }
    }

    /// <summary>
    ///  Result of the `BridgeForceComputer`. Contains the forces used in the `BridgePhysicsSolver`.
    /// </summary>
    public class BridgeForceComputationResult : IDisposable
    {
        public NativeArray<float2> jointAccelerations;
        public NativeArray<bool> linkBroken;
        public NativeArray<float> linkBreakFactor;

        internal BridgeForceComputationResult(int jointCount, int linkCount)
        {
            jointAccelerations = new NativeArray<float2>(jointCount, Allocator.Persistent);
            linkBroken = new NativeArray<bool>(linkCount, Allocator.Persistent);
            linkBreakFactor = new NativeArray<float>(linkCount, Allocator.Persistent);
        }

        public void Dispose()
        {
            jointAccelerations.Dispose();
            linkBroken.Dispose();
            linkBreakFactor.Dispose();
        }
    }

    public class BridgePhysicsSolver : IDisposable
    {
        public enum ODESolverAlgorithm
        {
            SemiExplicitEuler,
            Midpoint
        }
        
        private ODESolver odeSolver;
        private BridgeForceComputer forceComputer;

        
        /// <summary>
        /// Scratch objects that trade buffers with the state after each stage; their contents are
        /// overwritten before they are read.
        /// </summary>
        private BridgeForceComputationResult tmp_bridgeForceComputationResult;
        private BridgeJointPositionAndVelocity tmp_positionAndVelocity;
        private BridgePhysicsParameters physicsParams;
        public BridgeState BridgeState { get; private set; }

        /// <summary>
        /// Anything from an earlier Init is disposed first, so calling this again rebuilds
        /// everything for new counts. The returned object is the same one exposed as BridgeState.
        /// </summary>
        public BridgeState Init(BridgePhysicsParameters physicsParameters, int jointCount, int linkCount, ODESolverAlgorithm odeAlgorithm)
        {
            Dispose();
            CreateODESolver(odeAlgorithm, jointCount);

            forceComputer = new BridgeForceComputer();
            forceComputer.Initialize(physicsParameters);
            physicsParams = physicsParameters;

            tmp_bridgeForceComputationResult = new BridgeForceComputationResult(jointCount, linkCount);
            tmp_positionAndVelocity = new BridgeJointPositionAndVelocity(jointCount);
            BridgeState = new BridgeState(jointCount, linkCount);

            return BridgeState;
        }

        private void CreateODESolver(ODESolverAlgorithm odeAlgorithm, int jointCount)
        {
            switch (odeAlgorithm)
            {
                case ODESolverAlgorithm.SemiExplicitEuler:
                    odeSolver = new ODESolver_ExplicitEuler(jointCount);
                    break;
                case ODESolverAlgorithm.Midpoint:
                    odeSolver = new ODESolver_Midpoint(jointCount);
                    break;
            }
        }

        public void Dispose()
        {
            BridgeState?.Dispose();
            tmp_bridgeForceComputationResult?.Dispose();
            tmp_positionAndVelocity?.Dispose();
            odeSolver?.Dispose();
            forceComputer?.Dispose();
            // Cleared so a second Dispose, or the one inside Init, does not free them again.
            BridgeState = null;
            tmp_bridgeForceComputationResult = null;
            tmp_positionAndVelocity = null;
        }

        /// <summary>
        /// Set all Input and Output for the algorithm use in the initialized ODE Solver.
        /// </summary>
        private void SetODESolverInputOutputForJob(int step, BridgeState in_state, BridgeForceComputationResult in_forcesResult, BridgeJointPositionAndVelocity out_posAndVelocity)
        {
            var odeInput = new ODESolverInput
            {
                bodyPositions = in_state.jointPosAndVel.position,
                bodyVelocities = in_state.jointPosAndVel.velocity,
                bodyAcceleration = in_forcesResult.jointAccelerations
            };
            var odeOutput = new ODESolverOutput
            {
                bodyPositions = out_posAndVelocity.position,
                bodyVelocities = out_posAndVelocity.velocity
            };

            odeSolver.SetInputOutputForJob(step, odeInput, odeOutput);
        }


        /// <summary>
        /// The job is rebound on every call because MoveTempToOutput changes which arrays the state
        /// holds.
        /// </summary>
        public JobHandle ComputeForces(BridgeState in_state, BridgeForceComputationResult out_forcesResult, float deltaTime, float jointForcesMultiplier)
        {
            forceComputer.SetInputOutputForJob(in_state, out_forcesResult);
            return forceComputer.ScheduleJob(deltaTime, jointForcesMultiplier);
        }

        /// <summary>
        /// step selects the integrator stage; for the midpoint integrator, step 0 also takes a
        /// snapshot of the current positions and velocities.
        /// </summary>
        public JobHandle SolveMovement(BridgeState in_state, BridgeForceComputationResult in_forcesResult, BridgeJointPositionAndVelocity out_posAndVel, float deltaTime, int step)
        {
            SetODESolverInputOutputForJob(step, in_state, in_forcesResult, out_posAndVel);
            return odeSolver.ScheduleJob(step, deltaTime);
        }

        public JobHandle SolveAllInPlace(BridgeState inout_state, float deltaTime, int iterations = 1, bool waitForJobsFinish = false)
        {
            JobHandle lastJobHandle = default;

            // Each iteration covers an equal share of the time step; for example, 0.02 with 2
            // iterations runs two sub-steps of 0.01.
            deltaTime /= iterations;

            // Each force evaluation adds this share, so jointForces ends up as the average over
            // all of them. For example, 2 iterations with the two-stage midpoint integrator give 4
            // evaluations at 0.25 each.
            var jointForceMultiplier = (1f / (iterations * odeSolver.stepCount));
            
            // Cleared once per call, not per sub-step, so that the average covers the whole call.
            ResetJointForces(inout_state);
            
            for (int i = 0; i < iterations; i++)
            {
                for (int step = 0; step < odeSolver.stepCount; step++)
                {
                    var isFirstStep = (step == 0);
                    // Only the first stage of each iteration passes the real time step, so break
                    // smoothing advances once per iteration. Later stages pass zero and carry the
                    // break state through unchanged.
                    lastJobHandle = ComputeForces(inout_state, tmp_bridgeForceComputationResult, isFirstStep ? deltaTime : 0f, jointForceMultiplier);
                    // Each job is completed before the next is set up, so the integrator sees
                    // finished accelerations and the arrays can be swapped on the main thread.
                    lastJobHandle.Complete();
                    
                    lastJobHandle = SolveMovement(inout_state, tmp_bridgeForceComputationResult, tmp_positionAndVelocity, deltaTime, step);
                    lastJobHandle.Complete();
                    
                    // After the swap the state holds the new positions and break state, which the
                    // next stage's force job reads; this is how the midpoint integrator gets
                    // forces at the half step.
                    MoveTempToOutput(inout_state);
                }
            }
            

            if (waitForJobsFinish)
                lastJobHandle.Complete();

            return lastJobHandle;
        }
        
        private void ResetJointForces(BridgeState inout_state)
        {
            var jointForces = inout_state.jointForces;
            for (var i = 0; i < jointForces.Length; i++)
            {
                jointForces[i] = 0f;
            }
        }

        /// <summary>
        /// Swaps the two references. For NativeArray fields it swaps the handles, so the buffers
        /// trade roles without any data being copied.
        /// </summary>
        private void SwapClassReference<T>(ref T obj1, ref T obj2)
        {
            T tmp = obj1;
            obj1 = obj2;
            obj2 = tmp;
        }

        private void MoveTempToOutput(BridgeState inout_state)
        {
            // Any reference to the old jointPosAndVel, linkBreakFactor or linkBroken taken before
            // this now points at a scratch buffer that the next stage overwrites, so read them
            // from the state again.
            SwapClassReference(ref inout_state.jointPosAndVel, ref tmp_positionAndVelocity);
            SwapClassReference(ref inout_state.linkBreakFactor, ref tmp_bridgeForceComputationResult.linkBreakFactor);
            SwapClassReference(ref inout_state.linkBroken, ref tmp_bridgeForceComputationResult.linkBroken);
        }
    }
}
