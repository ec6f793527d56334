using UnityEngine;

namespace ZALVETIA.Essentials
{
    public static class GameObjectHelper
    {
        /// <summary>
        /// The name of an object the framework creates itself: "Initializer" becomes "[Initializer]".
        /// </summary>
        public static string GetInstanceName(this string name)
        {
            return "[" + name + "]";
        }

        /// <summary>
        /// An instance of the prefab under parent; placed at position (world space) when given, named
        /// and tagged when name or tag are given.
        /// </summary>
        public static GameObject Instantiate(this GameObject prefab, Transform parent, Vector3? position = null, string name = null, string tag = null)
        {
            var instance = Object.Instantiate(prefab, parent);
            if (position.HasValue)
                instance.transform.position = position.Value;
            if (name != null)
                instance.name = name;
            if (tag != null)
                instance.tag = tag;
            return instance;
        }

        /// <summary>
        /// Destroys the object at the end of the frame.
        /// </summary>
        public static void Destroy(GameObject gameObject)
        {
            Object.Destroy(gameObject);
        }

        /// <summary>
        /// Destroys every child at the end of the frame.
        /// </summary>
        public static void DestroyChildren(this Transform transform)
        {
            foreach (Transform child in transform)
                Object.Destroy(child.gameObject);
        }

        /// <summary>
        /// Destroys every child now, so the transform has none when this returns.
        /// </summary>
        public static void DestroyChildrenImmediate(this Transform transform)
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
                Object.DestroyImmediate(transform.GetChild(i).gameObject);
        }
    }
}
