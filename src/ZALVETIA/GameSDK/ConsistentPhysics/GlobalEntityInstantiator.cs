using System;
using UnityEngine;

namespace ZALVETIA.GameSDK.ConsistentPhysics
{
    /// <summary>
    /// How an instantiated object is activated.
    /// </summary>
    public enum ActivationType
    {
        /// <summary>
        /// Keeps the prefab's active state.
        /// </summary>
        Default,
        /// <summary>
        /// Activates the object after it is set up.
        /// </summary>
        Activate,
    }

    /// <summary>
    /// Instantiates objects spawned during play under a root object per group, so that they can be
    /// found and cleared together.
    /// </summary>
    public static class GlobalEntityInstantiator
    {
        /// <summary>
        /// Instantiates prefab at position (and rotation, if given) under parent, or else under the
        /// group's root object, made on first use. setup runs on the new object before it is
        /// activated.
        /// </summary>
        public static GameObject InstantiateObject(GameObject prefab, string groupName, Vector2 position, Transform parent, Quaternion? rotation, Action<GameObject> setup, ActivationType activationType)
        {
            if (parent == null)
            {
                var group = GameObject.Find(groupName);
                if (group == null)
                    group = new GameObject(groupName);
                parent = group.transform;
            }

            GameObject instance = UnityEngine.Object.Instantiate(prefab, parent, true);
            instance.transform.position = position;
            if (rotation.HasValue)
                instance.transform.rotation = rotation.Value;
            setup?.Invoke(instance);

            if (activationType == ActivationType.Activate)
                instance.SetActive(true);

            return instance;
        }
    }
}
