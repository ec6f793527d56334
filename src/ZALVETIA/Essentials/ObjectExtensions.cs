namespace ZALVETIA.Essentials {
    public static class ObjectExtensions {
        /// <summary>
        /// Destroys the object at once (UnityEngine.Object.DestroyImmediate).
        /// </summary>
        public static void DestroyImmediate(this UnityEngine.Object obj) {
            UnityEngine.Object.DestroyImmediate(obj);
        }

        /// <summary>
        /// Not null, where a destroyed engine object counts as null.
        /// </summary>
        public static bool IsNotNull(this object obj) {
            return obj is UnityEngine.Object unityObject ? unityObject != null : obj != null;
        }
    }
}
