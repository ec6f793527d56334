/*
 * Base for singleton handlers that plug into PhysicsStepper as consistent-physics services while
 * enabled and keep their own registrants. Subclasses override Order and whichever callback
 * properties they need; each callback defaults to null. They also implement Register and
 * Unregister, and the three-parameter variant adds a second registrant type.
 */
using System;
using ZALVETIA.Essentials;
using ZALVETIA.GameSDK.ConsistentPhysics;
using ZALVETIA.Serializer;
using ZALVETIA.Snapshots;

namespace GALDAVIA.Entities
{
    public abstract class APhysicsComponentsHandler<TSingleton, TRegistrant1> :
        SingletonInitializationBehaviour<TSingleton>, IConsistentPhysicsService, ISnapshotComponent, IComplexComponentSnapshot
        where TSingleton : InitializationBehaviour
    {
        /// <summary>
        /// Subclasses here use 22 for the entity registry, 26 for timers and 90 for jiggle bars.
        /// </summary>
        public abstract int Order { get; }
        public virtual Action InitializeSimulation => null;
        public virtual Action BeforePhysics2D => null;
        public virtual Action UpdateConsistent => null;
        public virtual Action<int> BeforeCreateSnapshot => null;
        public virtual Action<int> AfterRestoreSnapshot => null;

        protected override void OnEnableEx()
        {
            base.OnEnableEx();
            // Enable and disable pair up, so the service is registered with the stepper only while
            // the handler is enabled.
            PhysicsStepper.RegisterConsistentService(this);
        }

        protected override void OnDisableEx()
        {
            base.OnDisableEx();
            PhysicsStepper.UnRegisterConsistentService(this);
        }

        public virtual void BeforeSnapshot()
        {
        }

        public abstract void Register(TRegistrant1 registrant);
        public abstract void Unregister(TRegistrant1 registrant);
    }

    public abstract class APhysicsComponentsHandler<TSingleton, TRegistrant1, TRegistrant2> :
        APhysicsComponentsHandler<TSingleton, TRegistrant1> where TSingleton : InitializationBehaviour
    {
        public abstract void Register(TRegistrant2 registrant);
        public abstract void Unregister(TRegistrant2 registrant);
    }
}
