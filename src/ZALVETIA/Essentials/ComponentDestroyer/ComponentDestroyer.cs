/*
 * Removes a set of components in an order that respects their dependencies. Each distinct
 * component type becomes a node in a graph. Joint types depend on Rigidbody, and other types
 * depend on the types named in their RequireComponent attributes. Destroy then keeps destroying
 * every component whose type no remaining type depends on, and unlinks that node, so requirers go
 * before what they require. It returns false when every remaining node still has dependents, which
 * means a cycle blocks progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZALVETIA.Essentials.ComponentDestroyer
{
    public static class ComponentDestroyer
    {
        /// <summary>
        /// Mutates the list: destroyed components are removed, so on false it holds the ones left
        /// alive. An empty list returns true at once. Example with a FixedJoint and a Rigidbody:
        /// the first pass destroys the joint and drops it from the Rigidbody's dependents, and the
        /// second pass destroys the Rigidbody.
        /// </summary>
        public static bool Destroy(List<Component> componentsToDestroy)
        {
            Dictionary<Type, ComponentNode> nodes = new Dictionary<Type, ComponentNode>();

            List<Type> remainingTypesToCreateNodesFrom = componentsToDestroy.Select(c => c.GetType()).Distinct().ToList();

            // Joints are handled first and leave the type list, so PrepareNodes never reads their
            // attributes; the joint-to-Rigidbody link alone orders them.
            PrepareJointAndRigidbodyNodes(remainingTypesToCreateNodesFrom, nodes);
            PrepareNodes(remainingTypesToCreateNodesFrom, nodes);

            while (nodes.Count > 0)
            {
                // Checked before each pass: if no node is free of dependents, a pass would remove
                // nothing and the loop would never end.
                if (nodes.Values.All(n => n.HasDependents))
                {
                    return false;
                }

                DestroyComponentsThatHaveNoDependentComponents(componentsToDestroy, nodes);
            }

            return true;
        }

        private static void DestroyComponentsThatHaveNoDependentComponents(List<Component> componentsToRemove, Dictionary<Type, ComponentNode> nodes)
        {
            // ToList takes a snapshot because the loop removes from the dictionary it reads. Nodes
            // with no matching component, such as a Rigidbody added only as a joint's dependency,
            // are just unlinked.
            foreach (var nodeWithNoDependents in nodes.Values.Where(n => !n.HasDependents).ToList())
            {
                for (int i = componentsToRemove.Count - 1; i >= 0; i--)
                {
                    var component = componentsToRemove[i];

                    if (component.GetType() == nodeWithNoDependents.type)
                    {
                        // Destroyed immediately so the component is gone before a later pass
                        // destroys what it requires.
                        UnityEngine.Object.DestroyImmediate(component);
                        componentsToRemove.RemoveAt(i);
                    }
                }

                foreach (var dependency in nodeWithNoDependents.dependencies)
                {
                    dependency.dependents.Remove(nodeWithNoDependents);
                }

                nodes.Remove(nodeWithNoDependents.type);
            }
        }

        private static void PrepareJointAndRigidbodyNodes(List<Type> remainingTypesToCreateNodesFrom, Dictionary<Type, ComponentNode> nodes)
        {
            for (int i = remainingTypesToCreateNodesFrom.Count - 1; i >= 0; i--)
            {
                var type = remainingTypesToCreateNodesFrom[i];

                if (typeof(Joint).IsAssignableFrom(type))
                {
                    ComponentNode node = new ComponentNode(type);

                    ComponentNode rigidbodyNode = GetOrCreateNode(typeof(Rigidbody), nodes);

                    node.dependencies.Add(rigidbodyNode);
                    rigidbodyNode.dependents.Add(node);

                    nodes[type] = node;

                    remainingTypesToCreateNodesFrom.RemoveAt(i);
                }
            }
        }

        private static void PrepareNodes(List<Type> remainingTypesToCreateNodesFrom, Dictionary<Type, ComponentNode> nodes)
        {
            foreach (var type in remainingTypesToCreateNodesFrom)
            {
                // A node already made as an earlier type's requirement still gets its own
                // requirements linked here.
                ComponentNode node = GetOrCreateNode(type, nodes);

                var requireComponents = ((RequireComponent[])type.GetCustomAttributes(typeof(RequireComponent), true)).SelectMany(r => GetRequiredComponents(r)).Distinct();
                foreach (var requiredComponent in requireComponents)
                {
                    ComponentNode dependency = GetOrCreateNode(requiredComponent, nodes);

                    node.dependencies.Add(dependency);
                    dependency.dependents.Add(node);
                }
            }
        }

        private static ComponentNode GetOrCreateNode(Type type, Dictionary<Type, ComponentNode> nodes)
        {
            if (!nodes.TryGetValue(type, out ComponentNode node))
            {
                node = new ComponentNode(type);
                nodes[type] = node;
            }

            return node;
        }

        /// <summary>
        /// RequireComponent holds up to three types in these fields; unused ones are null and
        /// skipped.
        /// </summary>
        private static IEnumerable<Type> GetRequiredComponents(RequireComponent requireComponent)
        {
            if (requireComponent.m_Type0 != null)
            {
                yield return requireComponent.m_Type0;
            }

            if (requireComponent.m_Type1 != null)
            {
                yield return requireComponent.m_Type1;
            }

            if (requireComponent.m_Type2 != null)
            {
                yield return requireComponent.m_Type2;
            }
        }
    }
}
