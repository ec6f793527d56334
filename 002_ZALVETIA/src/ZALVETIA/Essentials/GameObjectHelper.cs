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
        /// A copy of the prefab under parent, named name or, without one, as the prefab (no "(Clone)").
        /// </summary>
        public static GameObject Instantiate(GameObject prefab, Transform parent, string name = null)
        {
            GameObject instance = Object.Instantiate(prefab, parent);
            instance.name = name ?? prefab.name;
            return instance;
        }
    }
}
