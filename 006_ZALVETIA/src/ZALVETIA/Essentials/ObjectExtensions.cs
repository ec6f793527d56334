namespace ZALVETIA.Essentials {
    public static class ObjectExtensions {
        /// <summary>
        /// Destroys the object at once (UnityEngine.Object.DestroyImmediate).
        /// </summary>
        public static void DestroyImmediate(this UnityEngine.Object obj) {
            UnityEngine.Object.DestroyImmediate(obj);
        }
    }
}
