using System;
using System.Collections.Generic;
using ZALVETIA.Essentials.Math;
using ZALVETIA.GameSDK.ConsistentPhysics;
using ZALVETIA.Snapshots;
using GALDAVIA.Directions;
using UnityEngine;

namespace GALDAVIA.Entities.Humanoid {
	/// <summary>
	/// The ragdoll that represents a humanoid.
	/// </summary>
	[Serializable]
	public class Ragdoll : APhysicsSetup,
		#region Debugging
		IDetailedPhysicsChecksumLog
		#endregion
	{
		/// <summary>
		/// Indicates how long the ragdoll has to stay active before it may turn idle again.
		/// </summary>
		[SerializeField]
		private float minimumRagdollDuration = 0.5f;

		/// <summary>
		/// Indicates how long the ragdoll has to stay huddling before it can switch to triangle.
		/// </summary>
		[SerializeField]
		private float minimumHuddlingDuration = 0.5f;

		/// <summary>
		/// Max. linear speed of parts (capsules) to be considered resting.
		/// </summary>
		[SerializeField]
		private float linearRestingSpeedThreshold = 1f;

		/// <summary>
		/// Max. angular speed (degrees/second) of parts to be considered resting.
		/// </summary>
		[SerializeField]
		private float angularRestingSpeedThreshold = 5f;

		/// <summary>
		/// Angle (in degrees) between rigidbodies (joints)  if exceeded humanoid is considered triangle.
		/// </summary>
		[SerializeField]
		private float angleThreshold = 25f;

		/// <summary>
		/// Defines a factor (lower than 1), until the slider joint of top and bottom expanding collider is allowed to be 
		/// shrunk during the huddling state.
		/// </summary>
		[SerializeField]
		private float shrinkFactorThreshold = 0.5f;

		/// <summary>
		/// Contains the capsule collider that is used to represent a static collider.
		/// </summary>
		[SerializeField]
		private Capsule capsule;

		#region Cached adjustments
		[SerializeField]
		private float bottomPelvisInertia = .13f;
		[SerializeField]
		private float topPelvisInertia = .13f;
		#endregion

		/// <summary>
		/// Controlls the top part that may expand and shrink.
		/// </summary>
		[SerializeField]
		private ExpandingCapsuleCollider topExpandingCapsule;

		/// <summary>
		/// Controlls the bottom part that may expand and shrink.
		/// </summary>
		[SerializeField]
		private ExpandingCapsuleCollider bottomExpandingCapsule;

		/// <summary>
		/// References the top rigidbody (probably head).
		/// </summary>
		[SerializeField]
		private Rigidbody2D _topRigidbody;

		/// <summary>
		/// References the top pelvis rigidbody (closer to knee).
		/// </summary>
		[SerializeField]
		private Rigidbody2D _topPelvisRigidbody;

		/// <summary>
		/// References the bottom pelvis rigidbody (closer to hip).
		/// </summary>
		[SerializeField]
		private Rigidbody2D _bottomPelvisRigidbody;

		/// <summary>
		/// References the bottom rigidbody (probably foot).
		/// </summary>
		[SerializeField]
		private Rigidbody2D _bottomRigidbody;

		/// <summary>
		/// References the capsule collider on the top body (probably head stuff).
		/// </summary>
		[SerializeField]
		private CapsuleCollider2D _topCapsuleCollider;

		/// <summary>
		/// References the capsule collider on the bottom (probably foot stuff).
		/// </summary>
		[SerializeField]
		private CapsuleCollider2D _bottomCapsuleCollider;

		/// <summary>
		/// References the top slider joint that connects top and top pelvis.
		/// </summary>
		[SerializeField]
		private SliderJoint2D topSliderJoint;

		/// <summary>
		/// References the bottom slider joint that connects bottom and bottom pelvis.
		/// </summary>
		[SerializeField]
		private SliderJoint2D bottomSliderJoint;

		/// <summary>
		/// References the hinge joint that connects top pelvis and bottom pelvis.
		/// </summary>
		[SerializeField]
		private HingeJoint2D hingeJoint;

		/// <summary>
		/// Lists the rigidbodies that are relevant for determining whether the humanoid is resting or not.
		/// </summary>
		[SerializeField]
		private List<Rigidbody2D> restingRigidbodies;

		/// <summary>
		/// Lists the angles that are relevant for determining wether the humanoid is triangle shaped.
		/// </summary>
		[SerializeField]
		private List<RigidbodiesAngle> angles;

		/// <summary>
		/// The curve that indicates the force for a slider joint with expandFactor = 0-1.
		/// </summary>
		[SerializeField]
		private AnimationCurve expandForceCurve;

		/// <summary>
		/// The curve that indicates the speed for a slider joint with expandFactor = 0-1.
		/// </summary>
		[SerializeField]
		private AnimationCurve expandSpeedCurve;

		/// <summary>
		/// Indicates the expand force for the severed intent.
		/// </summary>
		[SerializeField]
		private float severedExpandForce = 25.25f;

		/// <summary>
		/// Defines the duration how long the ragdoll is active.
		/// </summary>
		[ComponentSnapshot(false)]
		private float currentRagdollDuration;

		/// <summary>
		/// References the body parts mapping of this entity.
		/// </summary>
		private BodyPartsMapping_Ragdoll ragdollBodyPartsMapping;

		/// <summary>
		/// Indicates how long the ragdoll is huddling already.
		/// </summary>
		[ComponentSnapshot(false)]
		private float currentHuddlingDuration;

		/// <summary>
		/// Indicates the initial limit of the top slider joint.
		/// </summary>
		private float initialTopSliderJointLimit;

		/// <summary>
		/// Indicates the initial limit of the bottom slider joint.
		/// </summary>
		private float initialBottomSliderJointLimit;

		/// <summary>
		/// Indicates the initial motor speed of the hinge joint.
		/// </summary>
		private float initialHingeJointMotorSpeed;

		/// <summary>
		/// Indicates the initial lower limit of the hinge joint.
		/// </summary>
		private float initialHingeJointLowerAngleLimit;

		/// <summary>
		/// Indicates the initial top limit of the hinge joint.
		/// </summary>
		private float initialHingeJointUpperAngleLimit;

		/// <summary>
		/// Indicates the initial distance between top rigidbody and top pelvis.
		/// </summary>
		private float initialDistanceBetweenTopAndTopPelvis;

		/// <summary>
		/// Indicates the initial distance between bottom pelvis and bottom rigidbody.
		/// </summary>
		private float initialDistanceBetweenBottomAndBottomPelvis;

		/// <summary>
		/// Indicates the initial distance between humanoid body representation and bottom pelvis.
		/// </summary>
		private float initialDistanceBetweenHumanoidAndBottomPelvis;
		#region Initial center of mass and inertia
		private Vector2 initialBottomCenterOfMass;
		private Vector2 initialBottomPelvisCenterOfMass;
		private Vector2 initialTopCenterOfMass;
		private Vector2 initialTopPelvisCenterOfMass;
		private float initialBottomInertia;
		private float initialBottomPelvisInertia;
		private float initialTopInertia;
		private float initialTopPelvisInertia;
		#endregion

		/// <summary>
		/// References the initial physics material.
		/// </summary>
		private PhysicsMaterial2D initialPhysicsMaterial;

		/// <summary>
		/// Contains the physics material that is used twhile being severed.
		/// </summary>
		[SerializeField]
		private PhysicsMaterial2D severedPhysicsMaterial;

		/// <summary>
		/// Indicates that a pending top rigidbody velocity is available which needs to be processed 
		/// within config changed.
		/// </summary>
		[NonSerialized, ComponentSnapshot(false)]
		public bool hasPendingTopRigidbodyVelocity;

		/// <summary>
		/// Defines a pending top rigidbody velocity that needs to be applied within OnConfigChanged.
		/// </summary>
		[NonSerialized, ComponentSnapshot(false)]
		public Vector2 pendingTopRigidbodyVelocity = Vector2.zero;

		/// <summary>
		/// Indicates that an impulse is pending which needs to be processed within OnConfigChanged.
		/// </summary>
		[NonSerialized, ComponentSnapshot(false)]
		public bool hasPendingImpulse;

		/// <summary>
		/// Defines the step when a impulse with respective velocities got put onto the ragdoll.
		/// </summary>
		[NonSerialized, ComponentSnapshot(false)]
		public int pendingImpulseStep = -1;

		/// <summary>
		/// Defines a pending top velocity that shall be used to apply the pending impulse.
		/// </summary>
		[NonSerialized, ComponentSnapshot(false)]
		public Vector2 pendingImpulseTopVelocity = Vector2.zero;

		/// <summary>
		/// Defines a pending bottom velocity that shall be used to apply the pending impulse.
		/// </summary>
		[NonSerialized, ComponentSnapshot(false)]
		public Vector2 pendingImpulseBottomVelocity = Vector2.zero;

		/// <summary>
		/// Defines a pending impulse that needs to be added on ragdoll config change.
		/// </summary>
		[NonSerialized, ComponentSnapshot(false)]
		public Vector2 pendingImpulse;

		/// <summary>
		/// Defines a position where the impulse shall be added.
		/// </summary>
		[NonSerialized, ComponentSnapshot(false)]
		public Vector2 pendingImpulsePosition;

		/// <summary>
		/// Defines the force for the huddling expand motor. This affects maximum speed.
		/// </summary>
		[SerializeField]
		private float huddlingExpandForce = 50f;

		/// <summary>
		/// Defines the speed for the huddling expand motor.
		/// </summary>
		[SerializeField]
		private float huddlingExpandSpeed = 2f;

		#region Inherited methods
		/// <summary>
		/// The physics setup with physics settings used for this physics body.
		/// </summary>
		public override PhysicsSetup PhysicsSetup => PhysicsSetup.Ragdoll;

		/// <summary>
		/// References the velocity of this entity.
		/// </summary>
		public override Vector2 Velocity {
			// The getter reports only the bottom body, while the setter writes the same velocity
			// to all four bodies.
			get => BottomRigidbody.velocity;
			set {
				BottomRigidbody.velocity = value;
				TopRigidbody.velocity = value;
				BottomPelvisRigidbody.velocity = value;
				TopPelvisRigidbody.velocity = value;
			}
		}

		/// <summary>
		/// Defines the physics material all capsules are using.
		/// </summary>
		private PhysicsMaterial2D PhysicsMaterial {
			// Only the two end capsules receive the material.
			set {
				TopCapsuleCollider.sharedMaterial = value;
				BottomCapsuleCollider.sharedMaterial = value;
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// Defines the rigidbody on the top.
		/// </summary>
		public Rigidbody2D TopRigidbody => _topRigidbody;

		/// <summary>
		/// References the pelvis rigidbody on the top.
		/// </summary>
		public Rigidbody2D TopPelvisRigidbody => _topPelvisRigidbody;

		/// <summary>
		/// References the pelvis rigidbody on the bottom.
		/// </summary>
		public Rigidbody2D BottomPelvisRigidbody => _bottomPelvisRigidbody;

		/// <summary>
		/// Defines the rigidbody on the bottom.
		/// </summary>
		public Rigidbody2D BottomRigidbody => _bottomRigidbody;

		/// <summary>
		/// References the capsule collider on the top.
		/// </summary>
		public CapsuleCollider2D TopCapsuleCollider => _topCapsuleCollider;

		/// <summary>
		/// Defines the capsule collider on the bottom.
		/// </summary>
		public CapsuleCollider2D BottomCapsuleCollider => _bottomCapsuleCollider;

		/// <summary>
		/// Indicates which layer the colliders use.
		/// </summary>
		[ComponentSnapshot(false)]
		private int CollisionLayer {
			// The layer is read from the top collider, but it is written to both colliders.
			get => TopCapsuleCollider.gameObject.layer;
			set {
				TopCapsuleCollider.gameObject.layer = value;
				BottomCapsuleCollider.gameObject.layer = value;
			}
		}

		/// <summary>
		/// Indicates the expandable height of the top capsule.
		/// </summary>
		private float TopCapsuleHeight => topExpandingCapsule.CurrentMaxExpansion;

		/// <summary>
		/// Indicates the expandable height of the bottom capsule.
		/// </summary>
		private float BottomCapsuleHeight => bottomExpandingCapsule.CurrentMaxExpansion;

		/// <summary>
		/// Indicates wether this body is huddling or not.
		/// </summary>
		[ComponentSnapshot(false)]
		private bool Huddling {
			get => _huddling;
			set {
				// The early return keeps repeated sets from resetting the huddling timer or
				// reassigning the motors.
				if (_huddling == value) return;

				_huddling = value;
				if (value) currentHuddlingDuration = 0f;

				// The motor is switched off before it is set to the new value, so turning huddling
				// on always enables the motor from a disabled state.
				hingeJoint.useMotor = false;
				hingeJoint.useMotor = value;

				if (value) {
					// While huddling, both slider joints use the fixed huddling speed and force
					// instead of the expansion curves.
					PhysicsHelper.SetSliderJointMotor(topSliderJoint, huddlingExpandSpeed, huddlingExpandForce);
					PhysicsHelper.SetSliderJointMotor(bottomSliderJoint, huddlingExpandSpeed, huddlingExpandForce);
				} else {
					// Leaving huddling restores only the max limits that huddling shrank. The min
					// limits are not touched.
					var bottomTR = bottomSliderJoint.limits;
					bottomTR.max = initialBottomSliderJointLimit;
					bottomSliderJoint.limits = bottomTR;

					var topTR = topSliderJoint.limits;
					topTR.max = initialTopSliderJointLimit;
					topSliderJoint.limits = topTR;
				}
			}
		}
		#endregion

		#region Private methods
		private void Awake() {
			ragdollBodyPartsMapping = GetComponent<BodyPartsMapping_Ragdoll>();

			// Awake captures the joint limits, distances, centers of mass and inertias from the
			// authored pose. Huddling and Initialize restore from these values.
			initialTopSliderJointLimit = topSliderJoint.limits.max;
			initialBottomSliderJointLimit = bottomSliderJoint.limits.max;

			// Only the vertical difference is stored, so these distances assume an upright
			// authored pose.
			initialDistanceBetweenTopAndTopPelvis = Mathf.Abs(TopRigidbody.position.y - TopPelvisRigidbody.position.y);
			initialDistanceBetweenBottomAndBottomPelvis = Mathf.Abs(BottomPelvisRigidbody.position.y - BottomRigidbody.position.y);
			initialDistanceBetweenHumanoidAndBottomPelvis = Mathf.Abs(physicsEntity_Humanoid.transform.position.y - BottomPelvisRigidbody.position.y);
			initialHingeJointMotorSpeed = hingeJoint.motor.motorSpeed;
			initialHingeJointLowerAngleLimit = hingeJoint.limits.min;
			initialHingeJointUpperAngleLimit = hingeJoint.limits.max;

			initialPhysicsMaterial = BottomCapsuleCollider.sharedMaterial;

			var topCenterOfMass = TopRigidbody.centerOfMass;
			// Nudges the top center of mass by 0.001 on x before caching it. Initialize later
			// restores this nudged value, so the offset stays in effect on every reinitialization.
			topCenterOfMass.x += 0.001f; // Workaround to bugfix "1" of 05.02.2019: initial center of mass for top has a x offset of 1e-10 to the center of mass of its initial colliders. 
			TopRigidbody.centerOfMass = topCenterOfMass;
			initialTopCenterOfMass = topCenterOfMass;

			initialTopPelvisCenterOfMass = TopPelvisRigidbody.centerOfMass;
			initialBottomPelvisCenterOfMass = BottomPelvisRigidbody.centerOfMass;
			initialBottomCenterOfMass = BottomRigidbody.centerOfMass;

			// The pelvis inertias are assigned before they are cached, so the cached values are
			// the configured ones rather than the computed ones.
			TopPelvisRigidbody.inertia = topPelvisInertia;	// Update inertia which is static. 
			BottomPelvisRigidbody.inertia = bottomPelvisInertia;
			initialTopInertia = TopRigidbody.inertia;
			initialTopPelvisInertia = TopPelvisRigidbody.inertia;
			initialBottomPelvisInertia = bottomPelvisInertia;
			initialBottomInertia = BottomRigidbody.inertia;

			// The bottom and top capsules are registered in the inherited collider list.
			colliders.Add(BottomCapsuleCollider);
			colliders.Add(TopCapsuleCollider);
		}

		protected override void OnEnable() {
			base.OnEnable();
			
			// The timers restart each time the component is enabled. The subscription made here is
			// removed in OnDisable.
			ResetRagdoll();
			physicsEntity_Humanoid.StateChanged += PhysicsEntity_Humanoid_StateChanged;
			
		}

		private void OnDisable() {
			physicsEntity_Humanoid.StateChanged -= PhysicsEntity_Humanoid_StateChanged;
		}

		/// <summary>
		/// Performed when the state of the humanoid changed.
		/// </summary>
		/// <param name="fromState"></param>
		/// <param name="toState"></param>
		private void PhysicsEntity_Humanoid_StateChanged(HumanoidState fromState, HumanoidState toState) {
			// State changes that happen before the physics simulation has started are ignored.
			if (!PhysicsStepper.SimulationStarted) return;

			Huddling = toState.Intent == Intent.HuddlingRagdoll;

			// Setup rigidbodies when transitioning from capsule into ragdoll state.
			if (fromState.PhysicsSetup == PhysicsSetup.Capsule && toState.PhysicsSetup == PhysicsSetup.Ragdoll) {
				#region Get variables required.
				// Calculate pelvis transform avareage of stored physics entity. 
				var pelvisPosition = (capsule.TopRigidbody.position + capsule.BottomRigidbody.position) / 2;
				// Define positions for ragdoll rigidbodies.
				var topPosition = capsule.TopRigidbody.position;
				var bottomPosition = capsule.BottomRigidbody.position;
				// Get velocities.
				var topVelocity = capsule.TopRigidbody.velocity;
				var bottomVelocity = capsule.BottomRigidbody.velocity;
				// Check for pending velocities.
				if (hasPendingTopRigidbodyVelocity) { topVelocity = pendingTopRigidbodyVelocity; hasPendingTopRigidbodyVelocity = false; }
				// Get current step.
				var currentStep = PhysicsStepper.Step;
				// Check for pending velocities due to external impulse.
				if (hasPendingImpulse) {
					// A pending impulse is used only if it was recorded in this physics step or
					// the step before. Anything older is ignored here and discarded at the end of
					// this branch.
					if (pendingImpulseStep == currentStep || pendingImpulseStep == currentStep - 1) {
						topVelocity = pendingImpulseTopVelocity;
						bottomVelocity = pendingImpulseBottomVelocity;
					}
				}
				// Calculate mean velocity of top and bottom rigidbodies.
				var meanVelocity = (topVelocity + bottomVelocity) / 2;
				#endregion
				#region Update rigidbodies and joints.
				// Initialize joint directions.
				SetJointDirection(physicsEntity_Humanoid.LookDirection);

				// Move rigidbodies to current capsule position.
				TopRigidbody.position = topPosition;
				// The two pelvis bodies share one position and are joined by the hinge.
				TopPelvisRigidbody.position = pelvisPosition;
				BottomPelvisRigidbody.position = pelvisPosition;
				BottomRigidbody.position = bottomPosition;

				// Set rigidbody angles.
				TopRigidbody.rotation = 0;
				TopPelvisRigidbody.rotation = 0;
				BottomPelvisRigidbody.rotation = 0;
				BottomRigidbody.rotation = 0;

				// Set rigidbody velocities.
				TopRigidbody.velocity = topVelocity;
				// The pelvis bodies get the mean of the top and bottom velocities so that the
				// joints start without a velocity jump between the parts.
				TopPelvisRigidbody.velocity = meanVelocity;
				BottomPelvisRigidbody.velocity = meanVelocity;
				BottomRigidbody.velocity = bottomVelocity;
				
				// Set rigidbody angular velocities.
				TopRigidbody.angularVelocity = 0;
				TopPelvisRigidbody.angularVelocity = 0;
				BottomPelvisRigidbody.angularVelocity = 0;
				BottomRigidbody.angularVelocity = 0;
				
				// We need to update slider joints connected rigidbodies due to some strange joint behavior!!!
				// Without setting to null and reassigning the values to null, there will struggling slider joints!
				topSliderJoint.connectedBody = null;
				topSliderJoint.connectedBody = TopPelvisRigidbody;
				bottomSliderJoint.connectedBody = null;
				bottomSliderJoint.connectedBody = BottomPelvisRigidbody;

				// Check for pending impulse, apply only if both were added
				if (hasPendingImpulse) {
					if (pendingImpulseStep == currentStep || pendingImpulseStep == currentStep - 1) {
						// The impulse is added only after the positions and velocities are set, so
						// those assignments cannot overwrite it.
						ragdollBodyPartsMapping.GetMappedRigidbody(pendingImpulsePosition).AddForceAtPosition(pendingImpulse, pendingImpulsePosition, ForceMode2D.Impulse);
					}
				}
				// Apply top and bottom expansion to expanding capsules.
				UpdateExpandingCapsules();
				// The pending impulse is cleared whether or not it was applied. A stale impulse
				// therefore never carries over to a later transition. This only happens on the
				// capsule-to-ragdoll transition.
				hasPendingImpulse = false;
				#endregion
			}

			// Update physics material if humanoid is severed, update collider layer if required.
			if (fromState.Intent != Intent.Severed && toState.Intent == Intent.Severed) {
				// Only the transition into Severed swaps the material and layer. Staying severed
				// does not reapply them.
				PhysicsMaterial = severedPhysicsMaterial;
				if (physicsEntity_Humanoid.ReduceCollisionIfSevered) {
					// The layer is looked up by name each time the body becomes severed.
					var reducedCollisionLayer = LayerMask.NameToLayer(physicsEntity_Humanoid.ReducedCollisionLayer);
					CollisionLayer = reducedCollisionLayer;
				}
			}
		}

		/// <summary>
		/// Initializes the body with respective parameters.
		/// </summary>
		/// <param name="startConfiguration"></param>
		protected override void Initialize(PhysicsEntity_Humanoid_StartConfiguration startConfiguration) {
			var position = physicsEntity_Humanoid.transform.position;
			// The bottom pelvis is placed above the humanoid transform by the vertical offset
			// measured in Awake.
			var bottomPelvisPosition = new Vector2(position.x, position.y + initialDistanceBetweenHumanoidAndBottomPelvis);

			BottomPelvisRigidbody.position = bottomPelvisPosition;
			TopPelvisRigidbody.position = bottomPelvisPosition;

			// The bottom body hangs below the pelvis, rotated by the bottom pelvis rotation. The
			// top body sits above the pelvis, rotated by the top pelvis rotation.
			BottomRigidbody.position = bottomPelvisPosition + Vector2Helper.Rotate(new Vector2(0, -initialDistanceBetweenBottomAndBottomPelvis), startConfiguration.BottomPelvisRotation);
			TopRigidbody.position = bottomPelvisPosition + Vector2Helper.Rotate(new Vector2(0, initialDistanceBetweenTopAndTopPelvis), startConfiguration.TopPelvisRotation);


			// Each end body takes the rotation of its pelvis, so every half starts straight.
			TopRigidbody.rotation = startConfiguration.TopPelvisRotation;
			TopPelvisRigidbody.rotation = startConfiguration.TopPelvisRotation;
			BottomPelvisRigidbody.rotation = startConfiguration.BottomPelvisRotation;
			BottomRigidbody.rotation = startConfiguration.BottomPelvisRotation;

			TopRigidbody.velocity = startConfiguration.Velocity;
			TopPelvisRigidbody.velocity = startConfiguration.Velocity;
			BottomPelvisRigidbody.velocity = startConfiguration.Velocity;
			BottomRigidbody.velocity = startConfiguration.Velocity;

			TopRigidbody.angularVelocity = 0f;
			TopPelvisRigidbody.angularVelocity = 0f;
			BottomPelvisRigidbody.angularVelocity = 0f;
			BottomRigidbody.angularVelocity = 0f;
			
			TopRigidbody.centerOfMass = initialTopCenterOfMass;
			TopPelvisRigidbody.centerOfMass = initialTopPelvisCenterOfMass;
			BottomPelvisRigidbody.centerOfMass = initialBottomPelvisCenterOfMass;
			BottomRigidbody.centerOfMass = initialBottomCenterOfMass;

			TopRigidbody.inertia = initialTopInertia;
			TopPelvisRigidbody.inertia = initialTopPelvisInertia;
			BottomPelvisRigidbody.inertia = initialBottomPelvisInertia;
			BottomRigidbody.inertia = initialBottomInertia;

			// Flipped maps to Left, and otherwise the ragdoll looks Right.
			SetJointDirection(startConfiguration.Flipped ? Direction.Left : Direction.Right);
			// This restores the material in case an earlier severed state swapped it.
			PhysicsMaterial = initialPhysicsMaterial;
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Resets the ragdoll body.
		/// </summary>
		public void ResetRagdoll() {
			currentRagdollDuration = 0f;
			currentHuddlingDuration = 0f;
		}
		#endregion

		public override void ConsistentUpdate() {
			var state = physicsEntity_Humanoid.State;

			// Intents other than these three get no per-step update here.
			switch (state.Intent) {
				case Intent.Ragdoll:
					UpdateIdle();
					break;

				case Intent.HuddlingRagdoll:
					UpdateHuddling();
					break;

				case Intent.Severed:
					UpdateSevered();
					break;
			}
		}

		private void UpdateIdle() {
			// shrink or expand bottom and top parts regarding the current collider width.
			UpdateExpandMotors();
			// Update capsules only when expanding capsules are not at their resp. extents.
			UpdateExpandingCapsules();

			// increase current ragdoll duration
			currentRagdollDuration += PhysicsStepper.DeltaTime;
			// The resting check is skipped until the ragdoll has been active for at least
			// minimumRagdollDuration. This keeps a body that is momentarily slow right after the
			// switch from recovering at once.
			if (currentRagdollDuration < minimumRagdollDuration) return;

			if (IsResting() && !physicsEntity_Humanoid.Airborne) {
				physicsEntity_Humanoid.Fire(TransitionEvent.RestingAndGrounded);
			}
		}

		private void UpdateHuddling() {
			currentHuddlingDuration += PhysicsStepper.DeltaTime;
			// The progress is clamped to 0..1, so the limits stop changing after
			// minimumHuddlingDuration.
			var progress = Mathf.Clamp01(currentHuddlingDuration / minimumHuddlingDuration);
			var remainingProgress = 1f - progress;

			var topTR = topSliderJoint.limits;
			// As huddling progresses, the max limit moves from the initial limit towards
			// shrinkFactorThreshold, which is used directly as the limit value. For example, with
			// an initial limit of 1.2, a threshold of 0.5 and a duration of 0.5s, after 0.25s the
			// progress is 0.5 and the max is 0.85.
			topTR.max = Mathf.Lerp(shrinkFactorThreshold, initialTopSliderJointLimit, remainingProgress);
			topSliderJoint.limits = topTR;

			var bottomTR = bottomSliderJoint.limits;
			bottomTR.max = Mathf.Lerp(shrinkFactorThreshold, initialBottomSliderJointLimit, remainingProgress);
			bottomSliderJoint.limits = bottomTR;

			UpdateExpandingCapsules();

			if (physicsEntity_Humanoid.Airborne) {
				physicsEntity_Humanoid.Fire(TransitionEvent.BecameAirborne);
			} else if (RigidbodiesAngle.HasAngles(angles, angleThreshold) && progress >= 1f) {
				physicsEntity_Humanoid.Fire(TransitionEvent.TriangleShapeReached);
			}
		}

		/// <summary>
		/// Determines whether the ragdoll is resting or not.
		/// </summary>
		/// <returns></returns>
		public bool IsResting() {
			var maximumLinearSpeed = 0f;
			var maximumAngularSpeed = 0f;

			foreach (var rb in restingRigidbodies) {
				SetSpeedsIfLarger(ref maximumLinearSpeed, ref maximumAngularSpeed, rb);
			}

			// Both thresholds are inclusive. With an empty restingRigidbodies list, both maxima
			// stay 0, so the body counts as resting.
			return maximumLinearSpeed <= linearRestingSpeedThreshold && maximumAngularSpeed <= angularRestingSpeedThreshold;
		}

		private void SetSpeedsIfLarger(ref float maximumLinearSpeed, ref float maximumAngularSpeed, Rigidbody2D rigidbody) {
			var speed = rigidbody.velocity.magnitude;
			if (speed > maximumLinearSpeed) {
				maximumLinearSpeed = speed;
			}
			var angularSpeed = Mathf.Abs(rigidbody.angularVelocity);
			if (angularSpeed > maximumAngularSpeed) {
				maximumAngularSpeed = angularSpeed;
			}
		}

		/// <summary>
		/// Gets the current expand factor of the top capsule.
		/// </summary>
		/// <returns></returns>
		public float GetTopExpansion() {
			// This is the distance between the body and the pelvis as a fraction of the expandable
			// height, clamped to 0..1. For example, a distance of 0.6 with a height of 1.2 gives
			// 0.5.
			return Mathf.Clamp01(Vector3.Distance(TopRigidbody.position, TopPelvisRigidbody.position) / TopCapsuleHeight);
		}

		/// <summary>
		/// Gets the current expand factor of the bottom capsule.
		/// </summary>
		/// <returns></returns>
		public float GetBottomExpansion() {
			// This is the same ratio as GetTopExpansion, using the bottom pair and the bottom
			// capsule height.
			return Mathf.Clamp01(Vector3.Distance(BottomRigidbody.position, BottomPelvisRigidbody.position) / BottomCapsuleHeight);
		}

		/// <summary>
		/// Updates the capsules expand factor.
		/// </summary>
		private void UpdateExpandMotors() {
			// top
			var topExpansion = GetTopExpansion();
			// The motor speed and force are looked up from the curves by the current expansion, so
			// the drive changes as the part lengthens.
			PhysicsHelper.SetSliderJointMotor(topSliderJoint, expandSpeedCurve.Evaluate(topExpansion), expandForceCurve.Evaluate(topExpansion));

			// bottom
			var bottomExpansion = GetBottomExpansion();
			PhysicsHelper.SetSliderJointMotor(bottomSliderJoint, expandSpeedCurve.Evaluate(bottomExpansion), expandForceCurve.Evaluate(bottomExpansion));
		}

		private void UpdateSevered() {
			// top
			var topExpansion = GetTopExpansion();
			// The speed still follows the curve, but the force is a constant severedExpandForce
			// instead of expandForceCurve.
			PhysicsHelper.SetSliderJointMotor(topSliderJoint, expandSpeedCurve.Evaluate(topExpansion), severedExpandForce);

			// bottom
			var bottomExpansion = GetBottomExpansion();
			PhysicsHelper.SetSliderJointMotor(bottomSliderJoint, expandSpeedCurve.Evaluate(bottomExpansion), severedExpandForce);
			UpdateExpandingCapsules();
		}

		/// <summary>
		/// Sets the joint direction the ragdoll is looking to.
		/// </summary>
		/// <param name="direction"></param>
		public void SetJointDirection(Direction direction) {
			// The enable state is captured before the motor and limits structs are reassigned.
			var prevUseMotor = hingeJoint.useMotor;

			// Any direction other than Right mirrors the joint.
			var sign = (direction == Direction.Right) ? 1 : -1;

			var motor = hingeJoint.motor;
			motor.motorSpeed = initialHingeJointMotorSpeed * sign;
			hingeJoint.motor = motor;

			var limits = hingeJoint.limits;
			// The initial limits are negated for the mirrored side. For example, limits of -10..90
			// become 10..-90 when looking left.
			limits.min = initialHingeJointLowerAngleLimit * sign;
			limits.max = initialHingeJointUpperAngleLimit * sign;
			hingeJoint.limits = limits;

			// The previous motor enable state is restored, so changing direction does not change
			// whether huddling drives the hinge.
			hingeJoint.useMotor = prevUseMotor;
		}
		#region Snapshot required fields
		/// <summary>
		/// This backing field belongs to the Huddling property, and that property's setter keeps
		/// the hinge motor and slider limits in sync with it.
		/// </summary>
		private bool _huddling;
		/// <summary>
		/// This is the mean of the bottom, top and bottom pelvis positions. The top pelvis is left
		/// out because it shares the pelvis position when the ragdoll is set up from the capsule.
		/// </summary>
		public Vector2 TriangleCenter => (BottomRigidbody.position + TopRigidbody.position + BottomPelvisRigidbody.position) / 3;
		#endregion
	}

	/// <summary>
	/// Defines a transition consisting of soruce destination and state transition event.
	/// </summary>
	public struct ConsistentStateTransition {
		/// <summary>
		/// The fields are readonly, so a transition cannot change after it is constructed.
		/// </summary>
		public readonly HumanoidState source;
		public readonly HumanoidState destination;
		public readonly TransitionEvent transitionEvent;

		public ConsistentStateTransition(HumanoidState source, HumanoidState destination, TransitionEvent transitionEvent) {
			this.source = source;
			this.destination = destination;
			this.transitionEvent = transitionEvent;
		}
	}
}
