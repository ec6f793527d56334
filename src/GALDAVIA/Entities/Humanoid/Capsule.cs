/*
 * Drives a two-body humanoid capsule: a bottom capsule and a top circle joined by a slider joint
 * whose motor pushes them apart. Each physics step, ConsistentUpdate dispatches on the humanoid's
 * Intent to a per-state update, which fires transition events back to the humanoid or hands
 * control to a mover. When the humanoid's state changes, the private flag properties (Jumping,
 * Crouching, Climbing, Teleporting, Meleeing) are set from the new Intent, and their setters run
 * the enter and exit work. Awake records the initial spacing, joint limit and mass properties,
 * which Initialize, SetPosition, the crouch and GetExpansion all depend on.
 */
using System;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.Math;
using ZALVETIA.GameSDK.ConsistentPhysics;
using ZALVETIA.Snapshots;
using GALDAVIA.Directions;
using GALDAVIA.Entities.Damage;
using UnityEngine;

namespace GALDAVIA.Entities.Humanoid
{
    [Serializable]
    public class Capsule : APhysicsSetup, IDetailedPhysicsChecksumLog
    {
        [SerializeField] private Ragdoll   ragdoll;
        [SerializeField] private GapAgent  gapAgent;

        [SerializeField] private Rigidbody2D _topRigidbody;
        [SerializeField] private Rigidbody2D _bottomRigidbody;
        [SerializeField] private CircleCollider2D _topCircleCollider;
        [SerializeField] private CapsuleCollider2D _bottomCapsuleCollider;
        [SerializeField] private SliderJoint2D sliderJoint;
        [SerializeField] private AnimationCurve expandForceCurve, expandSpeedCurve;

        private         PhysicsMaterial2D initialPhysicsMaterial;
        /// <summary>
        /// Captured once in Awake and used as the rest lengths: the first scales GetExpansion and
        /// spaces the top body in SetPosition and Initialize, the second places the bottom body
        /// relative to the humanoid transform.
        /// </summary>
        private         float             initialDistanceBetweenBottomAndTop, initialDistanceBetweenHumanoidAndBottom;
        /// <summary>
        /// Restored in Initialize so each start begins from the mass setup the rigidbodies had in
        /// Awake.
        /// </summary>
        private         Vector2           initialBottomCenterOfMass, initialTopCenterOfMass;
        private         float             initialBottomInertia, initialTopInertia;

        /// <summary>
        /// Simulation time until which IsLandingLocked is true; set by UpdateFalling on landing.
        /// </summary>
        [ComponentSnapshot(false)] private float landingLockEndTime;
        [SerializeField] private float fallingStumbleSpeedThreshold   = 0.1f;
        [SerializeField] private float fallingStumbleDurationThreshold = 0.5f;
        [SerializeField] private float landingLockDuration             = 0.4f;

        [SerializeField] private PhysicsMaterial2D jumpPhysicsMaterial;
        [ComponentSnapshot(false)] private float   currentJumpDuration;
        private                            bool    _jumping;
        [ComponentSnapshot(false)] private float   currentCrouchDuration;
        [ComponentSnapshot(false)] private float   crouchSmoothVelocity;
        private                            bool    _crouching;
        private                            bool    _beganActualClimb;
        [ComponentSnapshot(true)]  private Collider2D _climbCollider;
        [ComponentSnapshot(false)] private float   currentClimbDuration;
        private                            bool    _climbing;
        [Header(" - Jump -", order = 1)]
        [SerializeField]
        private float jumpDuration          = 0.4f;
        [SerializeField]
        private Vector2 jumpForce             = new Vector2(35f, 23f);
        [Header(" - Crouch -", order = 1)]
        [SerializeField]
        private float crouchDuration        = 0.75f;
        [SerializeField]
        private float crouchLowLimit        = 0.45f;
        [SerializeField]
        private float crouchSmoothDuration  = 0.2f;
        [Header(" - Climb -", order = 1)]
        [SerializeField]
        private float preClimbDuration      = 0.4f;
        [SerializeField] 
        private float climbDuration         = 0.8f;
        [SerializeField] 
        private float climbSpringStiffness  = 190f;
        [SerializeField]
        [Tooltip("percentage of duration")]
        private float climbHorizontalForceDelay = 0.8f;
        [SerializeField]
        private float climbHorizontalForce  = 70f;
        private                            bool    _teleporting;

        [Header(" - Melee -", order = 1)]
        [SerializeField] private float           meleeOriginOffsetFromHead;
        private                  bool        meleeing;
        [SerializeField] private GameObject  meleeNoisePrefab;

        /// <summary>
        /// Climb target stored in the gap collider's local space, so the target follows the gap
        /// object if it moves during the climb.
        /// </summary>
        private Vector2 localClimbPoint = Vector2.zero;
        /// <summary>
        /// Slider joint max limit from Awake; crouching lowers the limit and un-crouching restores
        /// this value.
        /// </summary>
        private float initialSliderJointMaxLimit;

        public          override PhysicsSetup   PhysicsSetup      => PhysicsSetup.Capsule;
        /// <summary>
        /// Reads only the bottom body's velocity, but writes the value to both bodies so they move
        /// as one.
        /// </summary>
        public override Vector2               Velocity            { get => BottomRigidbody.velocity; set { BottomRigidbody.velocity = value; TopRigidbody.velocity = value; } }

        public Rigidbody2D              TopRigidbody            => _topRigidbody;
        public Rigidbody2D              BottomRigidbody         => _bottomRigidbody;
        public CircleCollider2D         TopCircleCollider       => _topCircleCollider;
        public CapsuleCollider2D        BottomCapsuleCollider   => _bottomCapsuleCollider;
        private PhysicsMaterial2D       BottomPhysicsMaterial   { set => BottomCapsuleCollider.sharedMaterial = value; }

        public bool                     IsLandingLocked         => PhysicsStepper.Time < landingLockEndTime;

        /// <summary>
        /// Entering a jump applies the launch impulse and jump material through BeginJump; leaving
        /// restores the bottom collider's original material.
        /// </summary>
        [ComponentSnapshot(false)] private bool Jumping
        {
            get => _jumping;
            
            set
            {
                if (_jumping == value) return;

                _jumping = value;

                if (value)
                    BeginJump();
                else
                    BottomPhysicsMaterial = initialPhysicsMaterial;
            }
        }

        /// <summary>
        /// Entering resets the crouch timer and the SmoothDamp velocity so each crouch eases from
        /// zero; leaving snaps the joint limit straight back to its Awake value.
        /// </summary>
        [ComponentSnapshot(false)] private bool Crouching
        {
            get => _crouching;
            
            set
            {
                if (_crouching == value) return;

                _crouching = value;

                if (value)
                {
                    crouchSmoothVelocity = 0f;
                    currentCrouchDuration = 0f;
                }
                else
                {
                    JointTranslationLimits2D limits = sliderJoint.limits;
                    limits.max = initialSliderJointMaxLimit;
                    sliderJoint.limits = limits;
                }
            }
        }
        
        /// <summary>
        /// When set true, latches the current gap collider and turns off collisions between both
        /// body colliders and it; setting false turns them back on for the same latched collider.
        /// </summary>
        [ComponentSnapshot(false)] private bool BeganActualClimb
        {
            get => _beganActualClimb;
            
            set
            {
                if (_beganActualClimb == value) return;

                _beganActualClimb = value;

                if (value) _climbCollider = gapAgent.GapCollider;

                if (_climbCollider != null)
                {
                    Physics2D.IgnoreCollision(TopCircleCollider, _climbCollider, value);
                    Physics2D.IgnoreCollision(BottomCapsuleCollider, _climbCollider, value);
                }
            }
        }
        
        /// <summary>
        /// Any change first clears BeganActualClimb, which re-enables collision with the last climb
        /// collider, and restarts the climb timer.
        /// </summary>
        [ComponentSnapshot(false)] private bool Climbing
        {
            get => _climbing;
            
            set
            {
                if (_climbing == value) return;

                BeganActualClimb = false;
                _climbing = value;
                currentClimbDuration = 0f;
            }
        }
        
        /// <summary>
        /// Entering zeroes both bodies' velocities before taking them out of the simulation;
        /// leaving only switches simulation back on.
        /// </summary>
        [ComponentSnapshot(false)] private bool Teleporting
        {
            get => _teleporting;

            set
            {
                if (_teleporting == value) return;

                _teleporting = value;

                if (value)
                {
                    TopRigidbody.ResetVelocities(); 
                    BottomRigidbody.ResetVelocities();
                }

                TopRigidbody.simulated = !value;
                BottomRigidbody.simulated = !value;
            }
        }

        /// <summary>
        /// Lifts the bottom body by half the capsule width (a width of 0.6 raises it by 0.3) and
        /// places the top body the rest distance above it, at the same x.
        /// </summary>
        public void SetPosition(Vector3 position)
        {
            position.y += BottomCapsuleCollider.size.x / 2f;
            BottomRigidbody.transform.position = position;
            TopRigidbody.transform.position = new Vector3(position.x, position.y + initialDistanceBetweenBottomAndTop, position.z);
        }

        /// <summary>
        /// On start, resets the melee agent's timer and damage flag and registers this humanoid as
        /// an attacker on the target's agent; on end, unregisters it and calls EndAttack.
        /// </summary>
        [ComponentSnapshot(false)] private bool Meleeing
        {
            get => meleeing;
            
            set
            {
                if (meleeing == value) return;

                meleeing = value;
                var attackerAgent = physicsEntity_Humanoid.MeleeAgent;
                var attackeeAgent = attackerAgent.Target.IsNotNull() ? attackerAgent.Target.MeleeAgent : null;
                
                if (value)
                {
                    attackerAgent.CurrentDuration = 0f;
                    attackerAgent.HasAppliedDamage = false;

                    if (attackeeAgent.IsNotNull()) 
                        attackeeAgent.Attackers.Add(physicsEntity_Humanoid);
                }
                else
                {
                    if (attackeeAgent.IsNotNull()) 
                        attackeeAgent.Attackers.Remove(physicsEntity_Humanoid);

                    attackerAgent.EndAttack();
                }
            }
        }

        /// <summary>
        /// The top body's up direction, rotated by its current rotation, scaled by
        /// meleeOriginOffsetFromHead from the head's centre.
        /// </summary>
        public Vector2 MeleeOrigin
        {
            get
            {
                Vector2 direction = Vector2Helper.Rotate(new Vector2(0f, 1f), TopRigidbody.rotation);
                return TopRigidbody.position + meleeOriginOffsetFromHead * direction;
            }
        }


        #region Unity

        /// <summary>
        /// Must run before anything that uses the initial values; distances are taken as absolute y
        /// differences from the scene layout.
        /// </summary>
        private void Awake()
        {
            initialPhysicsMaterial              = BottomCapsuleCollider.sharedMaterial;
            initialDistanceBetweenBottomAndTop  = Mathf.Abs(TopRigidbody.position.y - BottomRigidbody.position.y);
            initialDistanceBetweenHumanoidAndBottom = Mathf.Abs(physicsEntity_Humanoid.transform.position.y - BottomRigidbody.position.y);
            initialSliderJointMaxLimit          = sliderJoint.limits.max;
            initialBottomCenterOfMass           = BottomRigidbody.centerOfMass;
            initialTopCenterOfMass              = TopRigidbody.centerOfMass;
            initialBottomInertia                = BottomRigidbody.inertia;
            initialTopInertia                   = TopRigidbody.inertia;
            colliders.Add(BottomCapsuleCollider);
            colliders.Add(TopCircleCollider);
            
            // Contacts on the bottom body's sensor feed a pending velocity to the ragdoll.
            BottomRigidbody.GetComponentInChildren<Damage.CollisionSensor>(true).Collided += OnBottomCollision;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            physicsEntity_Humanoid.StateChanged += PhysicsEntity_Humanoid_StateChanged;
            ResetCapsule();
        }

        private void OnDisable()
        {
            physicsEntity_Humanoid.StateChanged -= PhysicsEntity_Humanoid_StateChanged;
        }

        /// <summary>
        /// Sets each flag from the new Intent, so at most one is true; the setters ignore values
        /// that do not change, and they turn off the flags that no longer apply.
        /// </summary>
        private void PhysicsEntity_Humanoid_StateChanged(HumanoidState fromState, HumanoidState toState)
        {
            // We want to override any current logic and force the state to whatever it was set to while recording/ playback.
            if (!PhysicsStepper.SimulationStarted) return;
            
            Jumping         = toState.Intent == Intent.Jumping;
            Crouching       = toState.Intent == Intent.Crouching;
            Teleporting     = toState.Intent == Intent.Teleporting;
            Climbing        = toState.Intent == Intent.Climbing;
            Meleeing        = toState.Intent == Intent.MeleeAttacking;
            
            // Going from ragdoll back to capsule stacks both bodies at the ragdoll's triangle
            // centre, leaving the slider motor to push them apart again.
            if (fromState.PhysicsSetup == PhysicsSetup.Ragdoll && toState.PhysicsSetup == PhysicsSetup.Capsule)
            {
                Vector2 center = ragdoll.TriangleCenter;
                TopRigidbody.position       = center;
                BottomRigidbody.position    = center;
                UpdateExpandingCapsules();
            }
        }

        #endregion

        protected override void Initialize(PhysicsEntity_Humanoid_StartConfiguration startConfiguration)
        {
            // The bottom body goes initialDistanceBetweenHumanoidAndBottom above the humanoid
            // transform and the top body goes the rest spacing above that; the start velocity is
            // given to both bodies and spin is cleared.
            Vector3 position = physicsEntity_Humanoid.transform.position;
            var bottomPosition = new Vector2(position.x, position.y + initialDistanceBetweenHumanoidAndBottom);
            BottomRigidbody.position    = bottomPosition;
            TopRigidbody.position       = new Vector2(bottomPosition.x, bottomPosition.y + initialDistanceBetweenBottomAndTop);
            BottomRigidbody.velocity    = startConfiguration.Velocity;
            TopRigidbody.velocity       = startConfiguration.Velocity;
            BottomRigidbody.angularVelocity = TopRigidbody.angularVelocity = 0f;
            BottomRigidbody.centerOfMass = initialBottomCenterOfMass;
            TopRigidbody.centerOfMass   = initialTopCenterOfMass;
            BottomRigidbody.inertia     = initialBottomInertia;
            TopRigidbody.inertia        = initialTopInertia;
        }

        /// <summary>
        /// Clears linear and angular motion and drops any pending ragdoll velocity left by an
        /// earlier bottom collision.
        /// </summary>
        public void ResetCapsule()
        {
            TopRigidbody.ResetVelocities();
            BottomRigidbody.ResetVelocities();
            ragdoll.hasPendingTopRigidbodyVelocity  = false;
        }

        public override void ConsistentUpdate()
        {
            UpdateExpandingCapsules();
            
            // Intents without a case get only UpdateExpandingCapsules this step.
            switch (physicsEntity_Humanoid.State.Intent)
            {
                case Intent.Upright:
                    UpdateIdle();
                    break;

                    case Intent.Jumping:
                        UpdateJump();
                        break;
                    
                    case Intent.Crouching:
                        UpdateCrouch();
                        break;
                    
                    case Intent.MeleeAttacking:
                        UpdateMeleeAttack();
                        break;
                    
                    case Intent.Climbing:
                        UpdateClimb();
                        break;
                    
                    case Intent.Falling:
                        UpdateFalling();
                        break;
                    
                    case Intent.Teleporting:
                        // Teleporting is handed entirely to the portal mover; this class only
                        // stops the bodies through the Teleporting setter.
                        physicsEntity_Humanoid.EntityController = PhysicsObjectMover_Portal.instance;
                        break;
            }
        }
        
        /// <summary>
        /// The checks run in priority order: becoming airborne wins over stumbling, and stumbling
        /// wins over handing control to the linear mover when moving.
        /// </summary>
        private void UpdateIdle()
        {
            UpdateExpandMotor();

            if (physicsEntity_Humanoid.Airborne)
            {
                physicsEntity_Humanoid.Fire(TransitionEvent.BecameAirborne);
                return;
            }

            if (ShouldStumble())
            {
                physicsEntity_Humanoid.Fire(TransitionEvent.Stumbled);
                return;
            }

            if (physicsEntity_Humanoid.Moving) physicsEntity_Humanoid.EntityController = PhysicsObjectMover_LinearHumanoid.instance;
        }

        /// <summary>
        /// Stumbles only on the ground when speed along the slope reaches the humanoid's threshold
        /// for that direction; for example, a signed speed of -3 against a BackwardStumbleSpeed of
        /// 2.5 stumbles backward.
        /// </summary>
        private bool ShouldStumble()
        {
            if (!physicsEntity_Humanoid.Grounded) return false;
            
            float signedSpeed = GetSignedSpeedAlongSlopedGround();
            float speed = Mathf.Abs(signedSpeed);
            bool isBackwardStumbling = signedSpeed < 0 && speed >= physicsEntity_Humanoid.BackwardStumbleSpeed;
            bool isForwardStumbling = signedSpeed > 0 && speed >= physicsEntity_Humanoid.ForwardStumbleSpeed;
            return isBackwardStumbling || isForwardStumbling;
        }

        public float GetSignedSpeedAlongSlopedGround()
        {
            // The forward axis is the ground tangent when grounded, otherwise world right, negated
            // when flipped; the velocity is taken relative to the ground hit, so riding a moving
            // platform does not count as speed.
            Vector2 forwardDirection = (physicsEntity_Humanoid.Grounded ? physicsEntity_Humanoid.GroundTangent : new Vector2(1f, 0f)) * (physicsEntity_Humanoid.Flipped ? -1 : 1);
            var relativeVelocity = PhysicsObjectMover_LinearHumanoid.GetRelativeVelocity(Velocity, physicsEntity_Humanoid.GroundHit);
            return Vector2.Dot(relativeVelocity, forwardDirection);
        }
        
        /// <summary>
        /// The vertical launch happened in BeginJump; each step now adds a horizontal force of
        /// jumpForce.x (35 by default) along the look direction until jumpDuration ends.
        /// </summary>
        private void UpdateJump()
        {
            UpdateExpandMotor();
            currentJumpDuration += PhysicsStepper.DeltaTime;
            Vector2 direction = physicsEntity_Humanoid.LookDirection.GetDirectionVector() * jumpForce.x;
            BottomRigidbody.AddForce(direction);

            if (currentJumpDuration >= jumpDuration)
            {
                physicsEntity_Humanoid.Fire(TransitionEvent.Done);
                return;
            }
        }
        
        private void UpdateCrouch()
        {
            UpdateExpandMotor();
            // SmoothDamp eases the joint's max limit toward crouchLowLimit over roughly
            // crouchSmoothDuration, carrying crouchSmoothVelocity between steps.
            JointTranslationLimits2D limits = sliderJoint.limits;
            limits.max = Mathf.SmoothDamp(limits.max, crouchLowLimit, ref crouchSmoothVelocity, crouchSmoothDuration);
            sliderJoint.limits = limits;
            currentCrouchDuration += PhysicsStepper.DeltaTime;

            // After crouchDuration the crouch finishes even if airborne or moving, since that
            // check comes first.
            if (currentCrouchDuration >= crouchDuration)
                physicsEntity_Humanoid.Fire(TransitionEvent.Done);
            else if (physicsEntity_Humanoid.Airborne)
                physicsEntity_Humanoid.Fire(TransitionEvent.BecameAirborne);
            else if (physicsEntity_Humanoid.Moving) 
                physicsEntity_Humanoid.EntityController = PhysicsObjectMover_LinearHumanoid.instance;
        }

        private void UpdateMeleeAttack()
        {
            var meleeAgent = physicsEntity_Humanoid.MeleeAgent;
            var target = meleeAgent.Target;
            
            // A missing target, or one that can no longer be attacked, ends the attack at once.
            if (target == null || !target.CanBeAttacked)
            {
                physicsEntity_Humanoid.Fire(TransitionEvent.Done);
                return;
            }
            
            meleeAgent.CurrentDuration += PhysicsStepper.DeltaTime;

            // Apply some damage on occurrence
            if (!meleeAgent.HasAppliedDamage && meleeAgent.CurrentDuration >= meleeAgent.DurationUntilDamage)
            {
                Vector2 myPosition = TopRigidbody.position;
                Vector2 impactPosition = meleeAgent.TargetCollider.ClosestPoint(myPosition);
                // The reach is half the capsule width plus the agent's lookahead; for example, a
                // width 0.6 and lookahead 0.5 give 0.8, so a closest point 0.9 away ends the
                // attack without damage.
                float range = BottomCapsuleCollider.size.x / 2f + meleeAgent.Lookahead;
                Vector2 difference = impactPosition - myPosition;
                
                if (difference.magnitude > range)
                {
                    Debug.DrawLine(myPosition, impactPosition, Color.yellow, 0.5f);
                    physicsEntity_Humanoid.Fire(TransitionEvent.Done);
                    return;
                }
                
                Debug.DrawLine(myPosition, impactPosition, Color.red, 0.5f);
                
                var damageZone = meleeAgent.TargetCollider.GetComponentInParent<Damage.ADamageZone>(true);
                // Pushes the target with impulse 2 along the line from this head to the impact
                // point, then applies the agent's damage with no direction.
                damageZone.ApplyImpulse(new ImpulseImpact
                {
                    position        = meleeAgent.ClosestPoint,
                    direction       = difference.normalized,
                    impulse         = 2f,
                    origin          = ADamageZone.Origin.Manually,
                    sourceType      = ADamageZone.Type.Direct,
                    collider        = null
                });
                damageZone.ApplyDamage(new DamageImpact
                {
                    position        = meleeAgent.ClosestPoint,
                    direction       = new Vector2(0, 0),
                    damage          = meleeAgent.Damage,
                    origin          = ADamageZone.Origin.Manually,
                    sourceType      = ADamageZone.Type.Direct
                });
                
                meleeAgent.HasAppliedDamage = true;
                GlobalEntityInstantiator.InstantiateObject(meleeNoisePrefab, "MeleeNoise", impactPosition, null, null, null, ActivationType.Default);
            }
            
            // Runs after the hit check, so the hit can land and the attack end in the same step.
            if (meleeAgent.CurrentDuration >= meleeAgent.Duration)
            {
                physicsEntity_Humanoid.Fire(TransitionEvent.Done);
                return;
            }
        }

        /// <summary>
        /// The first preClimbDuration seconds only run the motor; the climb point is fixed once, on
        /// the first step past that delay, forces are applied until climbDuration, and then Done
        /// fires.
        /// </summary>
        private void UpdateClimb()
        {
            UpdateExpandMotor();
            currentClimbDuration += PhysicsStepper.DeltaTime;
            Collider2D gapCollider = gapAgent.GapCollider;

            if (!BeganActualClimb && currentClimbDuration > preClimbDuration)
            {
                BeganActualClimb = true;
                float bodyEdge = BottomCapsuleCollider.size.x / 2f;
                // The target sits half a body width ahead in the look direction (offset scaled by
                // LookDirection cast to int) and half a width plus 0.05 above the gap minimum, so
                // the capsule clears the edge.
                Vector2 climbPoint = new Vector2(BottomRigidbody.position.x + (int)physicsEntity_Humanoid.LookDirection * bodyEdge, gapAgent.GapMinimum + 0.05f + bodyEdge);
                localClimbPoint = gapCollider.transform.InverseTransformPoint(climbPoint);
                ApplyClimbForces();
            }
            else if (BeganActualClimb && currentClimbDuration < climbDuration)
            {
                ApplyClimbForces();
            }
            else if (currentClimbDuration > climbDuration)
            {
                physicsEntity_Humanoid.Fire(TransitionEvent.Done);
            }
        }
        
        private void ApplyClimbForces()
        {
            Collider2D gapCollider = gapAgent.GapCollider;
            
            Vector3 worldClimbPoint = gapCollider.transform.TransformPoint(localClimbPoint);
            Vector2 climbPoint = Vector3Helper.XY(worldClimbPoint);
            Vector2 myPosition = BottomRigidbody.position;
            Vector2 distance = climbPoint - myPosition;
            // Only the vertical gap is sprung; for example, 0.3 below the target gives 0.3 × 190 =
            // 57 upward force, and any horizontal motion comes from the delayed push.
            distance.x = 0f;
            Vector2 springForce = distance * climbSpringStiffness;

            // Add horizontal force after a while (i.e. immediately after climbing and going towards the gap's edge)
            if (currentClimbDuration / climbDuration > climbHorizontalForceDelay)
                springForce += physicsEntity_Humanoid.LookDirection.GetDirectionVector() * climbHorizontalForce;
            
            BottomRigidbody.AddForce(springForce);
            Debug.DrawLine(myPosition,  myPosition  + springForce * 0.05f, Color.blue, 0f);
            
            Rigidbody2D rigidbody = gapCollider.attachedRigidbody;
            // Only a dynamic body behind the gap takes the opposite force, at the climb point.
            if (rigidbody == null || rigidbody.bodyType != RigidbodyType2D.Dynamic) return;

            Debug.DrawLine(climbPoint, climbPoint + -springForce * 0.05f, Color.blue, 0f);
            rigidbody.AddForceAtPosition(-springForce, climbPoint);
        }

        private void UpdateFalling()
        {
            UpdateExpandMotor();

            // Landing starts the landing lock; for example, at time 10.0 with the default 0.4
            // duration, IsLandingLocked holds until 10.4.
            if (physicsEntity_Humanoid.Grounded)
            {
                physicsEntity_Humanoid.Fire(TransitionEvent.Landed);
                landingLockEndTime = PhysicsStepper.Time + landingLockDuration;
                return;
            }

            // Nearly stationary yet still not grounded after the airborne threshold counts as
            // stuck, and stumbles.
            if (BottomRigidbody.velocity.magnitude <= fallingStumbleSpeedThreshold &&
                physicsEntity_Humanoid.AirborneDuration >= fallingStumbleDurationThreshold)
            {
                physicsEntity_Humanoid.Fire(TransitionEvent.Stumbled);
                return;
            }
        }

        /// <summary>
        /// The current body spacing as a fraction of the rest spacing, clamped to 0–1; for example,
        /// 0.5 apart with a rest of 1.0 gives 0.5, and 1.2 apart gives 1.
        /// </summary>
        public float GetExpansion() => Mathf.Clamp01(Vector3.Distance(BottomRigidbody.position, TopRigidbody.position) / initialDistanceBetweenBottomAndTop);

        /// <summary>
        /// The speed and force curves are read at the current expansion, so the slider motor's
        /// drive can differ as the bodies separate.
        /// </summary>
        public void UpdateExpandMotor()
        {
            float expansion = GetExpansion();
            float speed = expandSpeedCurve.Evaluate(expansion);
            float force = expandForceCurve.Evaluate(expansion);
            PhysicsHelper.SetSliderJointMotor(sliderJoint, speed, force);
        }

        /// <summary>
        /// Launches the bottom body up by an impulse of jumpForce.y, pushes any ground rigidbody
        /// down by the same amount at the hit point, and switches to the jump material until
        /// Jumping turns off.
        /// </summary>
        private void BeginJump()
        {
            currentJumpDuration = 0f;
            BottomRigidbody.AddForce(Vector2.up * jumpForce.y, ForceMode2D.Impulse);
            RaycastHit2D groundHit = physicsEntity_Humanoid.GroundHit;
            if (groundHit.rigidbody != null) groundHit.rigidbody.AddForceAtPosition(-Vector2.up * jumpForce.y, groundHit.point, ForceMode2D.Impulse);
            BottomPhysicsMaterial = jumpPhysicsMaterial;
        }

        /// <summary>
        /// The negated average of the contact relative velocities is left on the ragdoll as a
        /// pending top-body velocity, with its flag set; ResetCapsule clears it.
        /// </summary>
        private void OnBottomCollision(Collision2D collision)
        {
            var average = Vector2.zero;
            int count = collision.contactCount;
            for (int i = 0; i < count; i++) average += collision.GetContact(i).relativeVelocity;
            average /= count;
            ragdoll.pendingTopRigidbodyVelocity = -average;
            ragdoll.hasPendingTopRigidbodyVelocity = true;
        }
    }
}
