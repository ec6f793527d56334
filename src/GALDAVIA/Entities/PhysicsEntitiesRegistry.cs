/*
 * Singleton registry of enabled PhysicsEntity_Base components, kept both as a list in registration
 * order and as a dictionary keyed by instance ID. As a consistent-physics service with order 22,
 * it initializes every entity and then updates properties when the simulation starts. It then
 * updates properties on each consistent step. Any entity's Changed event, and each register or
 * unregister, is passed on through SetChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZALVETIA.Essentials;
using ZALVETIA.GameSDK.ConsistentPhysics;
using ZALVETIA.Serializer;
using ZALVETIA.Snapshots;
using UnityEngine;

namespace GALDAVIA.Entities
{
    public class PhysicsEntitiesRegistry : APhysicsComponentsHandler<PhysicsEntitiesRegistry, PhysicsEntity_Base>
    {
        private List<PhysicsEntity_Base> entities = new List<PhysicsEntity_Base>();
        private Dictionary<int, PhysicsEntity_Base> entitiesLookup = new Dictionary<int, PhysicsEntity_Base>();

        public override int Order => 22;
        public override Action InitializeSimulation => InitializeEntities;
        public override Action UpdateConsistent => UpdateEntities;

        private void InitializeEntities()
        {
            entities.ForEach(x => x.InitializeEntity());
            // Running the update right after initialization leaves properties current before the
            // first step.
            UpdateEntities();
        }

        private void UpdateEntities()
        {
            entities.ForEach(x => x.UpdateProperties());
        }

        public override void Register(PhysicsEntity_Base registrant)
        {
            entities.Add(registrant);

            // Dictionary.Add throws ArgumentException if the same instance ID is registered twice.
            entitiesLookup.Add(registrant.GetInstanceID(), registrant);

            registrant.Changed += Registrant_Changed;
            SetChanged();
        }

        public override void Unregister(PhysicsEntity_Base registrant)
        {
            entities.Remove(registrant);

            entitiesLookup.Remove(registrant.GetInstanceID());

            registrant.Changed -= Registrant_Changed;
            SetChanged();
        }

        private void Registrant_Changed(IDependencyObject registrant)
        {
            SetChanged();
        }

        public PhysicsEntity_Base FindByInstanceId(int instanceId)
        {
            // Unknown IDs give null.
            if(entitiesLookup.TryGetValue(instanceId, out PhysicsEntity_Base result))
            {
                return result;
            }

            return null;
        }

        public IEnumerable<T> GetPhysicsEntities<T>()
        {
            Type type = typeof(T);

            // Where and Cast are deferred, so the profiled scope covers only building the query.
            // Filtering happens on each enumeration, against the list as it is at that moment.
            using (TordeRelProfiling.Profile("Returning entities of type " + type.AssemblyQualifiedName))
            {
                // IsAssignableFrom matches subclasses and implemented interfaces as well as the
                // exact type.
                return entities.Where(x => type.IsAssignableFrom(x.GetType())).Cast<T>();
            }
        }
    }
}
