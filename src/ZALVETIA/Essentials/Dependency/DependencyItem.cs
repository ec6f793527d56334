/*
 * An action queued in DependencySynchronizer, together with its ordering keys.
 */
using System;

namespace ZALVETIA.Essentials.Dependency
{
    public struct DependencyItem : IComparable<DependencyItem>
    {
        public int Priority;
        public int HierarchyDepth;
        public int DependencyDepth;
        public DependencyAction action;

        /// <summary>
        /// Orders by Priority, then HierarchyDepth, then DependencyDepth, smaller first. For
        /// example, (1, 9, 9) comes before (2, 0, 0).
        /// </summary>
        public int CompareTo(DependencyItem other)
        {
            var compare = Priority - other.Priority;
            if (compare != 0)
                return compare;
            compare = HierarchyDepth - other.HierarchyDepth;
            if (compare != 0)
                return compare;
            compare = DependencyDepth - other.DependencyDepth;
            return compare;
        }
    }
}
