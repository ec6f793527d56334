/*
 * Tuning values for the bridge simulation. BridgeLinkParameters is a serialized per-material block
 * that each link selects by its linkType index. BridgePhysicsParameters holds the global constants
 * and a native array of those blocks for use inside Burst jobs.
 */
using System;
using Unity.Collections;
using Unity.Mathematics;
using UnityEngine;

namespace ZALVETIA.BridgePhysics
{
    [Serializable]
    public struct BridgeLinkParameters
    {
        public float massPerLength;
        public float breakForceStretching;
        public float breakForceCompressing;
        /// <summary>
        /// Spring stiffness used when the link is longer, or shorter, than its original length.
        /// </summary>
        public float forceLinearStretching;
        public float forceLinearCompressing;

        [Tooltip("Spring force constant does not increase if the length of the link is smaller than this value (spring force constant is divided by link length)")]
        public float minimumLengthForSpringForce;

        public float reboundForceReduction;
        public float velocityDamping;
        
        [Header("JointSpringForce")]
        [Tooltip("Only meaningful for track elements: The strength of the spring force that pulles the Unity rigidbody on tracks towards their joint position. A higher value makes a bridge more stable when objects collide with them (The JointCollisionBreakDistance is not reached so easily)")]
        public float jointSpringForceMin;
        public float jointSpringForceMax;
        public float jointSpringForceIncreasePerLink;
        public float jointSpringForceDamping;
    }


    /// <summary>
    /// This is copied by value into the force job. linkTypes is a handle to native memory the
    /// caller owns, and it must stay alive while jobs run.
    /// </summary>
    public struct BridgePhysicsParameters
    {
        public float2 gravity;
        public NativeArray<BridgeLinkParameters> linkTypes;
        public float drag;
        public float dragVelocityPower;
        public float dragMaxVelocity;
        public float forceIncreasePower;
        public float maximumAcceleration;
        public float deltaLengthThreshold;
        public float breakForceSmoothing;
    }
}
