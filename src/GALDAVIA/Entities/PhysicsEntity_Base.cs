/*
 * Base component for physics entities: while enabled, it is registered with
 * PhysicsEntitiesRegistry, which calls InitializeEntity at simulation start and UpdateProperties
 * each consistent step. It keeps active and flipped state for scenes and snapshots, ground-contact
 * data in GroundHit, and a list of child transforms to mirror. Changing Active raises SetChanged
 * for the registry. Flipped only stores the flag, and Update, which also runs in the editor,
 * rotates the children once the flag differs from the last applied one. UpdateProperties runs
 * ground checks only in play mode, then the subclass hook.
 */
using System;
using System.Collections.Generic;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.Math;
using ZALVETIA.GameSDK.ConsistentPhysics;
using ZALVETIA.Serializer;
using ZALVETIA.Snapshots;
using GALDAVIA.Directions;
using UnityEngine;
using UnityEngine.Serialization;

namespace GALDAVIA.Entities
{
    [SerializeWithScene]
    [ExecuteAlways]
    public class PhysicsEntity_Base : InitializationBehaviour, IPhysicsEntity, IFlippable, ISnapshotComponent, IComplexComponentSnapshot
    {
        [SerializeField, FormerlySerializedAs("_grounedCheckLayerMask")]
        private LayerMask _groundedCheckLayerMask;

        [SerializeField]
        private float _groundCheckRayLength = 0.1f;

        [SerializeField]
        private List<Transform> _flippableChilds = new List<Transform>();

        [ComponentSnapshot(false)]
        [SerializeField, SerializeDataWithScene(2)]
        protected bool _active = true;

        [ComponentSnapshot(false)]
        [SerializeField, SerializeDataWithScene(1)]
        private bool _flipped;

        /// <summary>
        /// Flip state last applied to the children. It starts false, so an entity saved as flipped
        /// mirrors its children on the first Update.
        /// </summary>
        private bool _lastFlipped;

        public virtual float IntersectionAreaPositionX => transform.position.x;

        [SerializeDataWithScene(99)]
        public int RefID { get; set; }

        /// <summary>
        /// Faces -right when flipped.
        /// </summary>
        public Vector2 Forward => Flipped ? -transform.right : transform.right;

        public float GroundCheckRayLength => _groundCheckRayLength;

        public LayerMask GroundedCheckLayerMask => _groundedCheckLayerMask;

        public RaycastHit2D GroundHit { get; set; }

        /// <summary>
        /// Grounded as long as the stored hit has a collider.
        /// </summary>
        public bool Grounded => GroundHit.collider != null;

        public Vector2 GroundTangent
        {
            get
            {
                if (!Grounded)
                    return new Vector2(0, 0);

                // The normal is rotated -90 degrees: normal (0, 1) gives (1, 0), and normal (0.6,
                // 0.8) gives (0.8, -0.6). When not grounded, the result is zero.
                return new Vector2(GroundHit.normal.y, -GroundHit.normal.x);
            }
        }

        public bool Flipped
        {
            get => _flipped;

            // Unlike Active, this raises no change notification; the children follow in Update.
            set
            {
                if (_flipped == value)
                    return;

                _flipped = value;
            }
        }

        public virtual bool Active
        {
            get => _active;

            set
            {
                if (_active == value)
                    return;

                _active = value;
                SetChanged();
            }
        }

        [ComponentSnapshot(false)]
        public bool Waiting { get; internal set; }

        public Action<int> BeforeCreateSnapshot => null;

        /// <summary>
        /// After a restore, ground data and derived properties are recomputed from the restored
        /// state.
        /// </summary>
        public Action<int> AfterRestoreSnapshot => (int step) => 
        {
            UpdateProperties();
        };

        public Direction LookDirection => Flipped ? Direction.Left : Direction.Right;

        private void FlipChilds()
        {
            for (int i = 0; i < _flippableChilds.Count; ++i)
            {
                var flippableChild = _flippableChilds[i];

                // Adds 180 to the world y Euler angle, so two flips return to the start.
                var euler = flippableChild.rotation.eulerAngles;
                flippableChild.rotation = Quaternion.Euler(euler.x, euler.y + 180, euler.z);
            }
        }

        protected override void OnEnableEx()
        {
            base.OnEnableEx();
            // Registers and then updates right away, so properties are valid before the first
            // step.
            SingletonInitializationBehaviour<PhysicsEntitiesRegistry>.instance.Register(this);
            UpdateProperties();
        }

        protected override void OnDisableEx()
        {
            base.OnDisableEx();

            // Skips unregistering when the registry singleton no longer exists.
            if (SingletonInitializationBehaviour<PhysicsEntitiesRegistry>.DoesSingletonInstanceExist())
            {
                SingletonInitializationBehaviour<PhysicsEntitiesRegistry>.instance.Unregister(this);
            }
        }

        private void Update()
        {
            if (_flipped != _lastFlipped)
            {
                FlipChilds();
                _lastFlipped = _flipped;
            }
        }

        internal virtual void InitializeEntity()
        {

        }

        internal void UpdateProperties()
        {
            // Ground checks run only in play mode, while the subclass hook runs in the editor too.
            if (Application.isPlaying)
            {
                using (TordeRelProfiling.Profile("[APhysicsEntity] Grounded checks"))
                {
                    UpdateGroundMeta();
                }
            }

            _UpdateProperties();
        }

        protected virtual void _UpdateProperties()
        {
        }

        protected virtual void UpdateGroundMeta()
        {
        }

        public virtual void BeforeSnapshot()
        {
            
        }
    }
}
