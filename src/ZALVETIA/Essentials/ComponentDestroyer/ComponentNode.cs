/*
 * One component type in ComponentDestroyer's graph. dependencies holds the types it requires and
 * dependents the types requiring it, and the two sets are kept as mirror images.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZALVETIA.Essentials.ComponentDestroyer
{
    public class ComponentNode
    {
        public readonly Type type;
        public HashSet<ComponentNode> dependencies = new HashSet<ComponentNode>();
        public HashSet<ComponentNode> dependents = new HashSet<ComponentNode>();

        public ComponentNode(Type type)
        {
            this.type = type;
        }

        public bool HasDependencies { get { return dependencies.Count > 0; } }
        public bool HasDependents { get { return dependents.Count > 0; } }
    }
}
