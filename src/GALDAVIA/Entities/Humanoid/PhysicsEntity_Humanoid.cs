using System;
using System.Collections.Generic;
using ZALVETIA.GameSDK.ConsistentPhysics;
using GALDAVIA.TacticalMode;
using UnityEngine;

namespace GALDAVIA.Entities.Humanoid
{
    /// <summary>
    /// A humanoid: a state (intent and physics setup) moved only by Fire through
    /// ConsistentStateTransitions, and three bodies (capsule, ragdoll, gibbed) of which the one of the
    /// current setup is active and stepped after the registry each consistent step.
    /// </summary>
    public class PhysicsEntity_Humanoid : PhysicsEntity_Controlled, IConsistentPhysicsService, IWaypointUseableEntity
    {
        [SerializeField] private Capsule _capsule;
        [SerializeField] private Ragdoll _ragdoll;
        [SerializeField] private Gibbed _gibbed;
        [SerializeField] private MeleeAgent _meleeAgent;

        /// <summary>
        /// The state the humanoid is in when placed in the level.
        /// </summary>
        [SerializeField] private HumanoidState state = new HumanoidState(Intent.Upright, PhysicsSetup.Capsule);
        [SerializeField] private PhysicsEntity_Humanoid_StartConfiguration startConfiguration = new PhysicsEntity_Humanoid_StartConfiguration();

        [Header(" - Stumble -", order = 1)]
        [SerializeField] private float backwardStumbleSpeed = 3f;
        [SerializeField] private float forwardStumbleSpeed = 5f;

        [Header(" - Severed -", order = 1)]
        [SerializeField] private bool reduceCollisionIfSevered;
        [SerializeField] private string reducedCollisionLayer = string.Empty;

        public Capsule Capsule => _capsule;
        public Ragdoll Ragdoll => _ragdoll;
        public Gibbed Gibbed => _gibbed;
        public MeleeAgent MeleeAgent => _meleeAgent;

        public HumanoidState State => state;

        /// <summary>
        /// Raised with the old and the new state on every change Fire makes.
        /// </summary>
        public event Action<HumanoidState, HumanoidState> StateChanged;

        /// <summary>
        /// Wants to walk; the capsule then hands the humanoid to the linear mover.
        /// </summary>
        public bool Moving { get; set; }

        public bool Airborne => !Grounded;

        /// <summary>
        /// Simulation time spent airborne without a break, 0 while grounded.
        /// </summary>
        public float AirborneDuration { get; private set; }

        /// <summary>
        /// Speeds along the ground (against and with the look direction) from which an upright
        /// humanoid stumbles.
        /// </summary>
        public float BackwardStumbleSpeed => backwardStumbleSpeed;
        public float ForwardStumbleSpeed => forwardStumbleSpeed;

        /// <summary>
        /// Active and not dead yet.
        /// </summary>
        public bool CanBeAttacked => Active && state.Intent != Intent.Severed && state.Intent != Intent.Gibbed;

        public bool ReduceCollisionIfSevered => reduceCollisionIfSevered;
        public string ReducedCollisionLayer => reducedCollisionLayer;

        /// <summary>
        /// The setup of the current state.
        /// </summary>
        public APhysicsSetup ActiveSetup => GetSetup(state.PhysicsSetup);

        /// <summary>
        /// The velocity of the current setup's bodies.
        /// </summary>
        public Vector2 Velocity
        {
            get => ActiveSetup.Velocity;
            set => ActiveSetup.Velocity = value;
        }

        public int Order => 24;
        public Action InitializeSimulation => null;
        public Action BeforePhysics2D => null;
        public Action UpdateConsistent => ConsistentUpdate;

        /// <summary>
        /// Moves to the state the table gives for this event; an event the current state does not
        /// allow changes nothing. The new setup is switched on before StateChanged is raised and
        /// the old one off after, so that both see the change.
        /// </summary>
        public void Fire(TransitionEvent transitionEvent)
        {
            if (!ConsistentStateTransitions.TryGet(state, transitionEvent, out ConsistentStateTransition transition))
                return;

            HumanoidState fromState = state;
            state = transition.destination;
            GetSetup(state.PhysicsSetup)?.SetActive(true);
            StateChanged?.Invoke(fromState, state);
            ActivateSetups();
        }

        private IEnumerable<APhysicsSetup> Setups
        {
            get
            {
                if (_capsule != null) yield return _capsule;
                if (_ragdoll != null) yield return _ragdoll;
                if (_gibbed != null) yield return _gibbed;
            }
        }

        private APhysicsSetup GetSetup(PhysicsSetup physicsSetup)
        {
            foreach (var setup in Setups)
            {
                if (setup.PhysicsSetup == physicsSetup)
                    return setup;
            }

            return null;
        }

        private void ActivateSetups()
        {
            foreach (var setup in Setups)
                setup.SetActive(setup.PhysicsSetup == state.PhysicsSetup);
        }

        protected override void OnEnableEx()
        {
            ActivateSetups();
            base.OnEnableEx();
            PhysicsStepper.RegisterConsistentService(this);
        }

        protected override void OnDisableEx()
        {
            base.OnDisableEx();
            PhysicsStepper.UnRegisterConsistentService(this);
        }

        /// <summary>
        /// At the simulation's start every setup places its bodies at the humanoid.
        /// </summary>
        internal override void InitializeEntity()
        {
            base.InitializeEntity();
            startConfiguration.Flipped = Flipped;
            AirborneDuration = 0f;

            foreach (var setup in Setups)
                setup.InitializeSimulation(startConfiguration);

            ActivateSetups();
        }

        private void ConsistentUpdate()
        {
            AirborneDuration = Airborne ? AirborneDuration + PhysicsStepper.DeltaTime : 0f;
            ActiveSetup?.ConsistentUpdate();
        }

        /// <summary>
        /// Casts down from the bottom body of the current setup, its radius plus the ray length;
        /// the gibbed humanoid has no ground.
        /// </summary>
        protected override void UpdateGroundMeta()
        {
            Rigidbody2D bottom;
            float radius;

            switch (state.PhysicsSetup)
            {
                case PhysicsSetup.Capsule:
                    bottom = _capsule.BottomRigidbody;
                    radius = _capsule.BottomCapsuleCollider.size.x / 2f;
                    break;

                case PhysicsSetup.Ragdoll:
                    bottom = _ragdoll.BottomRigidbody;
                    radius = _ragdoll.BottomCapsuleCollider.size.x / 2f;
                    break;

                default:
                    GroundHit = default;
                    return;
            }

            GroundHit = Physics2D.Raycast(bottom.position, Vector2.down, radius + GroundCheckRayLength, GroundedCheckLayerMask.value);
        }
    }
}
