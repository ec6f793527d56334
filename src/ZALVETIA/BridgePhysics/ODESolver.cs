/*
 * Integrates joint positions and velocities from the accelerations produced by the force job, as
 * parallel jobs with one index per body. The bridge solver fills ODESolverInput and
 * ODESolverOutput, then calls SetInputOutputForJob and ScheduleJob for each step from 0 to
 * stepCount - 1, recomputing accelerations in between. Both integrators update the velocity first
 * and then move the position with the new velocity. The midpoint variant first runs a half step to
 * reach a midpoint state, then redoes the full step from a saved copy of the start state using the
 * acceleration found at the midpoint.
 */
using System;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;

namespace ZALVETIA.BridgePhysics
{
    /// <summary>
    /// Inside data used in `BridgePhysicsSolver`. Gets passed as `Input` to `ODESolver.SetInputOutputForJob`.
    /// </summary>
    public class ODESolverInput
    {
        public NativeArray<float2> bodyPositions;
        public NativeArray<float2> bodyVelocities;
        public NativeArray<float2> bodyAcceleration;
    }

    public class ODESolverOutput
    {
        public NativeArray<float2> bodyPositions;
        public NativeArray<float2> bodyVelocities;
    }

    /// <summary>
    /// stepCount tells the caller how many force-then-integrate stages one time step takes, and
    /// step indexes those stages.
    /// </summary>
    public abstract class ODESolver : IDisposable
    {
        public abstract void SetInputOutputForJob(int step, ODESolverInput input, ODESolverOutput output);
        public abstract int stepCount { get; }
        public abstract JobHandle ScheduleJob(int step, float deltaTime);
        public abstract void Dispose();
    }

    public class ODESolver_ExplicitEuler : ODESolver
    {
        private SolverJob solverJob;

        public ODESolver_ExplicitEuler(int bodyCount)
        {
        }

        public override void Dispose()
        {
        }

        public override void SetInputOutputForJob(int step, ODESolverInput input, ODESolverOutput output)
        {
            // A new job is built on each call so that its arrays follow the buffers the caller
            // swaps between stages.
            solverJob = new SolverJob
            {
                in_bodyPositions = input.bodyPositions,
                in_bodyVelocities = input.bodyVelocities,
                in_bodyAcceleration = input.bodyAcceleration,

                out_bodyPositions = output.bodyPositions,
                out_bodyVelocities = output.bodyVelocities
            };
        }

        public override JobHandle ScheduleJob(int step, float deltaTime)
        {
            solverJob.deltaTime = deltaTime;
            // The body count comes from the input positions, so the other arrays must be at least
            // that long.
            return solverJob.Schedule(solverJob.bodyCount, 1);
        }

        public override int stepCount => 1;

        [BurstCompile(CompileSynchronously = true)]
        private struct SolverJob : IJobParallelFor
        {
            [ReadOnly] public NativeArray<float2> in_bodyPositions;
            [ReadOnly] public NativeArray<float2> in_bodyVelocities;
            [ReadOnly] public NativeArray<float2> in_bodyAcceleration;
            [ReadOnly] public float deltaTime;

            [WriteOnly] public NativeArray<float2> out_bodyPositions;
            [WriteOnly] public NativeArray<float2> out_bodyVelocities;

            public int bodyCount => in_bodyPositions.Length;

            /// <summary>
            /// The position moves with the updated velocity. For example, v 0, a 10 and dt 0.1 give
            /// v 1 and a position change of 0.1.
            /// </summary>
            public void Execute(int index)
            {
                var velocity = in_bodyVelocities[index] + in_bodyAcceleration[index] * deltaTime;
                out_bodyPositions[index] = in_bodyPositions[index] + velocity * deltaTime;
                out_bodyVelocities[index] = velocity;
            }
        }
    }

    public class ODESolver_Midpoint : ODESolver
    {
        private SolverJob solverJob0;
        private SolverJob solverJob1;

        /// <summary>
        /// Copy of the positions and velocities at the start of the time step, kept for the second
        /// stage.
        /// </summary>
        private NativeArray<float2> tmp_bodyPositions0;
        private NativeArray<float2> tmp_bodyVelocities0;

        public ODESolver_Midpoint(int bodyCount)
        {
            tmp_bodyPositions0 = new NativeArray<float2>(bodyCount, Allocator.Persistent);
            tmp_bodyVelocities0 = new NativeArray<float2>(bodyCount, Allocator.Persistent);
        }

        /// <summary>
        /// IsCreated skips arrays that were never allocated or were already disposed through these
        /// fields.
        /// </summary>
        public override void Dispose()
        {
            if(tmp_bodyPositions0.IsCreated)
                tmp_bodyPositions0.Dispose();
            if(tmp_bodyVelocities0.IsCreated)
                tmp_bodyVelocities0.Dispose();
        }

        public override void SetInputOutputForJob(int step, ODESolverInput input, ODESolverOutput output)
        {
            if (step == 0)
            {
                solverJob0 = new SolverJob
                {
                    in_bodyPositions = input.bodyPositions,
                    in_bodyVelocities = input.bodyVelocities,
                    in_bodyAcceleration = input.bodyAcceleration,

                    out_bodyPositions = output.bodyPositions,
                    out_bodyVelocities = output.bodyVelocities
                };
                // The snapshot has to be taken here, before the step-0 job runs. After the
                // caller's swap, the start-state buffers become the output of step 1.
                input.bodyPositions.CopyTo(tmp_bodyPositions0);
                input.bodyVelocities.CopyTo(tmp_bodyVelocities0);
            }

            if (step == 1)
            {
                // Step 1 starts from the saved start state but uses the acceleration the force job
                // computed at the midpoint state.
                solverJob1 = new SolverJob
                {
                    in_bodyPositions = tmp_bodyPositions0,
                    in_bodyVelocities = tmp_bodyVelocities0,
                    in_bodyAcceleration = input.bodyAcceleration,

                    out_bodyPositions = output.bodyPositions,
                    out_bodyVelocities = output.bodyVelocities
                };
            }
        }

        public override JobHandle ScheduleJob(int step, float deltaTime)
        {
            if (step == 0)
            {
                // Half the time step reaches the midpoint state; for example, dt 0.02 advances by
                // 0.01.
                solverJob0.deltaTime = deltaTime * 0.5f;
                return solverJob0.Schedule(solverJob0.bodyCount, 1);
            }

            if (step == 1)
            {
                // The full time step from the saved start state completes the update.
                solverJob1.deltaTime = deltaTime;
                return solverJob1.Schedule(solverJob1.bodyCount, 1);
            }

            // Only steps 0 and 1 exist; any other value throws.
            throw new Exception("Invalid ODE step " + step);
        }

        public override int stepCount => 2;

        [BurstCompile(CompileSynchronously = true)]
        private struct SolverJob : IJobParallelFor
        {
            [ReadOnly] public NativeArray<float2> in_bodyPositions;
            [ReadOnly] public NativeArray<float2> in_bodyVelocities;
            [ReadOnly] public NativeArray<float2> in_bodyAcceleration;
            [ReadOnly] public float deltaTime;

            [WriteOnly] public NativeArray<float2> out_bodyPositions;
            [WriteOnly] public NativeArray<float2> out_bodyVelocities;

            public int bodyCount => in_bodyPositions.Length;

            public void Execute(int index)
            {
                var velocity = in_bodyVelocities[index] + in_bodyAcceleration[index] * deltaTime;
                out_bodyPositions[index] = in_bodyPositions[index] + velocity * deltaTime;
                out_bodyVelocities[index] = velocity;
            }
        }
    }
}
