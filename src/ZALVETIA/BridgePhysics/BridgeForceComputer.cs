/*
 * Computes, in one Burst-compiled job, the spring force of each unbroken link between 2D joints
 * and turns the sums into per-joint accelerations. The owner calls Initialize once with the
 * physics parameters. Before each schedule it calls SetInputOutputForJob, which rebinds the job to
 * the arrays the state and result objects currently hold, and then ScheduleJob with the time step.
 * The job reads positions, velocities, masses and the previous break state. It writes
 * accelerations and the new break state into the result object and adds each joint's total force
 * into the state's jointForces. A link whose smoothed load exceeds its break force is marked
 * broken and exerts no force after that.
 */
using System;
using System.Linq;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;

namespace ZALVETIA.BridgePhysics
{
    public class BridgeForceComputer : IDisposable
    {
        /// <summary>
        /// The job struct is kept as a field, so the parameters, array bindings and per-step
        /// scalars set by the methods below collect in one place before Schedule takes a copy of
        /// it.
        /// </summary>
        private BridgeForceComputerJob forceComputerJob;

        /// <summary>
        /// Only the parameters are stored here. Their linkTypes array is a NativeArray handle, so
        /// the job reads memory the caller owns, and that memory must stay alive while jobs run.
        /// </summary>
        public void Initialize(BridgePhysicsParameters physicsParams)
        {
            Dispose();

            forceComputerJob.physicsParams = physicsParams;
        }

        /// <summary>
        /// This must be called before every ScheduleJob. The solver swaps the position, velocity
        /// and break arrays between the state and its scratch objects after each step, so the
        /// arrays bound last time may now be the scratch ones.
        /// </summary>
        public void SetInputOutputForJob(BridgeState inout_bridgeState, BridgeForceComputationResult out_forces)
        {
            forceComputerJob.in_jointPositions = inout_bridgeState.jointPosAndVel.position;
            forceComputerJob.in_jointVelocities = inout_bridgeState.jointPosAndVel.velocity;
            forceComputerJob.in_links = inout_bridgeState.links;
            forceComputerJob.in_jointMasses = inout_bridgeState.jointMasses;
            forceComputerJob.in_jointProperties = inout_bridgeState.jointProperties;
            forceComputerJob.in_linkBreakFactor = inout_bridgeState.linkBreakFactor;
            forceComputerJob.in_linkBroken = inout_bridgeState.linkBroken;
            forceComputerJob.in_jointExternalForces = inout_bridgeState.jointExternalForces;
            forceComputerJob.inout_jointForces = inout_bridgeState.jointForces;
            forceComputerJob.out_linkBroken = out_forces.linkBroken;
            forceComputerJob.out_jointAccelerations = out_forces.jointAccelerations;
            forceComputerJob.out_linkBreakFactor = out_forces.linkBreakFactor;
        }

        /// <summary>
        /// A deltaTime of zero makes the job carry the break state through instead of smoothing it.
        /// jointForcesMultiplier scales how much this evaluation adds to the accumulated joint
        /// forces.
        /// </summary>
        public JobHandle ScheduleJob(float deltaTime, float jointForcesMultiplier)
        {
            forceComputerJob.jointForcesMultiplier = jointForcesMultiplier;
            forceComputerJob.deltaTime = deltaTime;
            return forceComputerJob.Schedule();
        }

        public void Dispose()
        {

        }

        [BurstCompile(CompileSynchronously = true)]
        private struct BridgeForceComputerJob : IJob
        {
            [ReadOnly] public BridgePhysicsParameters physicsParams;
            [ReadOnly] public float deltaTime;
            [ReadOnly] public float jointForcesMultiplier;

            [ReadOnly] public NativeArray<float> in_jointMasses;
            [ReadOnly] public NativeArray<BridgeJointProperties> in_jointProperties;
            [ReadOnly] public NativeArray<float2> in_jointPositions;
            [ReadOnly] public NativeArray<float2> in_jointVelocities;
            [ReadOnly] public NativeArray<float2> in_jointExternalForces;
            public NativeArray<float2> inout_jointForces;

            [ReadOnly] public NativeArray<BridgeLink> in_links;
            [ReadOnly] public NativeArray<float> in_linkBreakFactor;
            [ReadOnly] public NativeArray<bool> in_linkBroken;
            [WriteOnly] public NativeArray<bool> out_linkBroken;
            public NativeArray<float2> out_jointAccelerations;
            [WriteOnly] public NativeArray<float> out_linkBreakFactor;

            public int jointCount => in_jointPositions.Length;
            public int linkCount => in_links.Length;

            public void Execute()
            {
                // Clear result
                for (int jointIndex = 0; jointIndex < jointCount; jointIndex++)
                {
                    // The link loop first uses this array to accumulate forces, and the joint loop
                    // later converts them to accelerations, so it has to start at zero.
                    out_jointAccelerations[jointIndex] = 0f;
                }

                for (int linkIndex = 0; linkIndex < linkCount; linkIndex++)
                {
                    // A broken link stays broken, reports a break factor of zero and exerts no
                    // force.
                    if (in_linkBroken[linkIndex])
                    {
                        out_linkBroken[linkIndex] = true;
                        out_linkBreakFactor[linkIndex] = 0f;
                        continue;
                    }

                    var link = in_links[linkIndex];
                    var linkDirVec = in_jointPositions[link.jointTo] - in_jointPositions[link.jointFrom];
                    // Clamping the length to 0.01 keeps linkDir finite when both joints sit on the
                    // same point.
                    var linkLength = math.max(math.length(linkDirVec), 0.01f);
                    var linkDir = linkDirVec / linkLength;

                    var linkParams = physicsParams.linkTypes[link.linkType];

                    var deltaLength = linkLength - link.originalLength;
                    // Stiffness is divided by this length, which would make short links very
                    // stiff. For example, originalLength 0.5 with minimumLengthForSpringForce 1
                    // divides by 1 instead of 0.5.
                    var compareLength = math.max(link.originalLength, linkParams.minimumLengthForSpringForce);

                    // Compute force pulling jointA towards jointB
                    var sign = math.sign(deltaLength);
                    // sign is +1 when the link is stretched, -1 when it is compressed and 0 at
                    // rest length.
                    var absDeltaLength = math.abs(deltaLength);

                    var forceLinear = deltaLength > 0f ? linkParams.forceLinearStretching : linkParams.forceLinearCompressing;
                    // The stretching break force is negated because stretching gives a negative
                    // forceMagnitude below. With positive parameters the ratio then comes out
                    // positive for both stretching and compression.
                    var linkBreakForce = deltaLength > 0f ? -linkParams.breakForceStretching : linkParams.breakForceCompressing;

                    float forceMagnitude;
                    float breakFactor;
                    // Within deltaLengthThreshold of the rest length the link exerts no spring
                    // force and builds no break factor.
                    if (absDeltaLength > physicsParams.deltaLengthThreshold)
                    {
                        // The elongation is raised to forceIncreasePower before the sign is put
                        // back. For example, power 2 turns an absolute delta of 0.1 into 0.01.
                        var deltaLengthSigned = math.pow(absDeltaLength, physicsParams.forceIncreasePower) * sign;

                        // F =   k * x / l
                        forceMagnitude = -forceLinear * (deltaLengthSigned / compareLength);
                        // Take a stretch of 0.1 with power 1, forceLinearStretching 1000 and
                        // compareLength 2: forceMagnitude is -50, and with breakForceStretching
                        // 100 the factor is 0.5. If the raw factor is above 1 but the link
                        // survives smoothing, the force is later divided by that factor, which
                        // caps its magnitude at the break force.
                        breakFactor = forceMagnitude / linkBreakForce;
                    }
                    else
                    {
                        forceMagnitude = 0f;
                        breakFactor = 0f;
                    }


                    // Handle break
                    if (deltaTime > 0f)
                    {
                        // The stored factor is signed, so its magnitude is what gets smoothed. The
                        // old value keeps the weight exp(-deltaTime/breakForceSmoothing); for
                        // example, dt 0.01 and smoothing 0.1 keep about 90% of it, so a brief
                        // spike does not break a link at once.
                        var breakFactorAbs = SmoothedValue(math.abs(in_linkBreakFactor[linkIndex]), breakFactor, deltaTime,
                            physicsParams.breakForceSmoothing);
                        // The factor is stored with the sign of the length change, so it is
                        // negative for compression, while the break test uses only its magnitude.
                        out_linkBreakFactor[linkIndex] = breakFactorAbs * sign;

                        // A link that breaks in this step is skipped at once and applies no force.
                        if (breakFactorAbs > 1f)
                        {
                            out_linkBroken[linkIndex] = true;
                            continue;
                        }
                    }
                    else
                    {
                        // First step is skipped since deltaTime == 0
                        out_linkBreakFactor[linkIndex] = in_linkBreakFactor[linkIndex];
                        out_linkBroken[linkIndex] = in_linkBroken[linkIndex];
                        if (in_linkBroken[linkIndex])
                            continue;
                    }

                    // Project force on a falloff for better stability
                    if (breakFactor > 1f)
                        forceMagnitude /= breakFactor;


                    // Apply rebound force reduction
                    var relativeSpeedVec = in_jointVelocities[link.jointTo] - in_jointVelocities[link.jointFrom];
                    // This is the relative speed along the link: positive while the joints move
                    // apart, negative while they approach.
                    var relativeSpeedScalar = math.dot(linkDir, relativeSpeedVec);
                    if (linkParams.reboundForceReduction > 0f)
                    {
                        // A negative forceMagnitude pulls the joints together, so this product is
                        // positive when the joints already move the way the spring pushes them,
                        // back toward rest length.
                        var reboundSpeedScalar = relativeSpeedScalar * math.sign(forceMagnitude);
                        if (reboundSpeedScalar > 0f)
                        {
                            // This is the share of the relative velocity that lies along the link,
                            // between 0 and 1; the length is nonzero because the projection is
                            // positive. For example, a reduction of 0.5 with motion fully along
                            // the link halves the force.
                            var reboundSpeedModifier = reboundSpeedScalar / math.length(relativeSpeedVec);
                            forceMagnitude *= (1f - linkParams.reboundForceReduction * reboundSpeedModifier);
                        }
                    }

                    // Propagate velocity back along the link by applying a counter force
                    var linkMass = linkParams.massPerLength * link.originalLength;
                    // The damping coefficient scales with link mass and stiffness. velocityDamping
                    // is divided by one million, so it is given in millionths.
                    var counterForceMagnitude = (linkParams.velocityDamping / 1000000f) * linkMass * forceLinear;

                    // This makes the force pull harder while the joints separate and push harder
                    // while they approach, which opposes their relative motion along the link.
                    forceMagnitude -= relativeSpeedScalar * counterForceMagnitude;

                    // Compute force vector.
                    var force = -linkDir * forceMagnitude;
                    // With a negative forceMagnitude, the force on jointFrom points toward
                    // jointTo. jointTo gets the equal and opposite force, so link forces do not
                    // change the total momentum.
                    var reverseForce = -force;

                    // Apply force vector as acceleration to the two involved joints.
                    out_jointAccelerations[link.jointFrom] += force;
                    out_jointAccelerations[link.jointTo] += reverseForce;
                }

                // Compute whole nodes mechanical changes (accelerations, forces,...).
                for (int jointIndex = 0; jointIndex < jointCount; jointIndex++)
                {
                    var linkForces = out_jointAccelerations[jointIndex];
                    var mass = in_jointMasses[jointIndex];
                    // Masses must be nonzero, because a zero mass gives an infinite or NaN
                    // acceleration.
                    var acceleration = linkForces / mass; // Convert forces to acceleration
                    var inputForce = in_jointExternalForces[jointIndex];

                    acceleration += physicsParams.gravity;
                    if (!in_jointProperties[jointIndex].isStatic)
                    {
                        // For non-static joints, link force plus gravity is scaled down to
                        // maximumAcceleration. For example, a length of 200 against a maximum of
                        // 100 is halved.
                        var currentMaxAcceleration = math.length(acceleration) / physicsParams.maximumAcceleration;
                        if (currentMaxAcceleration > 1f)
                            acceleration /= currentMaxAcceleration;
                    }

                    // External forces are added after the clamp, so maximumAcceleration never
                    // limits them.
                    acceleration += inputForce / mass;

                    var velocity = in_jointVelocities[jointIndex];
                    var velocityMagnitude = math.length(velocity);
                    if (velocityMagnitude > 0f)
                    {
                        // Drag grows with the speed, first capped at dragMaxVelocity, raised to
                        // dragVelocityPower. For example, speed 4, cap 10, power 2 and drag 0.1
                        // give a deceleration of 1.6 against the velocity, applied the same way
                        // whatever the mass.
                        var effectiveVelocity = math.pow(math.min(velocityMagnitude, physicsParams.dragMaxVelocity), physicsParams.dragVelocityPower);
                        var drag = velocity * (physicsParams.drag * effectiveVelocity / velocityMagnitude);
                        acceleration -= drag;
                    }

                    // This is added for every joint, static ones included. It is scaled by the
                    // multiplier so that several evaluations per solve sum to an average force.
                    inout_jointForces[jointIndex] += acceleration * mass * jointForcesMultiplier;

                    if (in_jointProperties[jointIndex].isStatic)
                    {
                        // Setting this to 0f is not required but provides better reliability
                        // in case the data structures accidentally contains a velocity for a static joint.
                        out_jointAccelerations[jointIndex] = 0f;
                    }
                    else
                    {
                        out_jointAccelerations[jointIndex] = acceleration;
                    }
                }
            }

            /// <summary>
            /// Exponential smoothing from 'from' toward 'to'; a smoothingStrength of zero or less
            /// turns it off and returns the target.
            /// </summary>
            private float SmoothedValue(float from, float to, float deltaTime, float smoothingStrength)
            {
                if (smoothingStrength <= 0f)
                    return to;

                return math.lerp(to, from, math.exp(-deltaTime / smoothingStrength));
            }
        }
    }
}
