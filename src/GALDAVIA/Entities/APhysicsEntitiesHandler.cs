/*
 * Base for singleton consistent-physics services that act on the registered physics entities of
 * one type. After AwakeEx it holds the PhysicsEntitiesRegistry, and Entities queries that registry
 * on each access. While enabled it is registered with PhysicsStepper, and subclasses supply Order
 * and any callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZALVETIA.Essentials;
using ZALVETIA.GameSDK.ConsistentPhysics;
using ZALVETIA.Serializer;
using ZALVETIA.Snapshots;

namespace GALDAVIA.Entities
{
    public abstract class APhysicsEntitiesHandler<TSingleton, TAPhysicsEntityType> :
        SingletonInitializationBehaviour<TSingleton>, IConsistentPhysicsService, IEntityController
        where TSingleton : InitializationBehaviour
    {
        protected PhysicsEntitiesRegistry entitiesRegister;
        public abstract int Order { get; }
        public virtual Action InitializeSimulation { get; }
        public virtual Action BeforePhysics2D { get; }
        public virtual Action UpdateConsistent { get; }
        /// <summary>
        /// Filtered from the registry's current list whenever it is enumerated. It needs
        /// entitiesRegister, which AwakeEx sets.
        /// </summary>
        protected IEnumerable<TAPhysicsEntityType> Entities => entitiesRegister.GetPhysicsEntities<TAPhysicsEntityType>();

        protected override IEnumerable AwakeEx()
        {
            // The registry singleton is read only after the base awake has finished.
            yield return InitializationBehaviour.WaitAll(base.AwakeEx());
            entitiesRegister = SingletonInitializationBehaviour<PhysicsEntitiesRegistry>.instance;
        }

        protected override void OnEnableEx()
        {
            base.OnEnableEx();
            PhysicsStepper.RegisterConsistentService(this);
        }

        protected override void OnDisableEx()
        {
            base.OnDisableEx();
            PhysicsStepper.UnRegisterConsistentService(this);
        }
    }
}
