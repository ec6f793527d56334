using UnityEngine;

namespace ZALVETIA.Essentials {
    public static class LayerMaskExtensions {
        /// <summary>
        /// True when the layer's bit is set in the mask.
        /// </summary>
        public static bool ContainsLayer(this LayerMask mask, int layer) {
            return (mask.value & (1 << layer)) != 0;
        }
    }
}
