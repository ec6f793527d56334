/*
 * Singleton per entity type that counts registered physics entities of that type and how many of
 * them are active. When its registry service changes, it reruns the registry query, recomputes
 * both counts and calls SetChanged. The ActiveCount setter also raises a change itself, but only
 * when the value differs.
 */
using System.Collections;
using System.Collections.Generic;
using ZALVETIA.Essentials;
using System.Linq;

namespace GALDAVIA.Entities
{
    public abstract class PhysicsEntitiesCounter<T> :
        SingletonInitializationBehaviour<PhysicsEntitiesCounter<T>>,
        IPhysicsEntitiesCounter where T : IPhysicsEntity
    {
        protected PhysicsEntitiesRegistry registry;

        protected IEnumerable<T> Entities { get; private set; }
        public int Count { get; private set; }

        private int _activeCount;

        public int ActiveCount
        {
            get { return _activeCount; }
            set
            {
                if (_activeCount == value)
                    return;

                _activeCount = value;
                SetChanged();
            }
        }

        protected override IEnumerable AwakeEx()
        {
            yield return InitializationBehaviour.WaitAll(
                base.AwakeEx(),
                this.GetService<PhysicsEntitiesRegistry>(out registry, null, false, true, true)
            );
        }

        protected override void OnServiceChanged()
        {
            base.OnServiceChanged();
            Entities = SingletonInitializationBehaviour<PhysicsEntitiesRegistry>.instance.GetPhysicsEntities<T>();
            // Count() enumerates the query, so each call walks the registry's list.
            Count = Entities.Count();
            ActiveCount = Entities.Count(x => x.Active);
            // Raised even when neither count changed.
            SetChanged();
        }
    }
}
